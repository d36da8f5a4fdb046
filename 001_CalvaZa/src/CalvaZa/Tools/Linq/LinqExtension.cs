using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace CalvaZa.Tools.Linq {

    public static class LinqExtension {

        /// <summary>
        /// аналог System.Linq.Enumerable.ForEach
        /// </summary>
        /// <typeparam name="TSource">любой тип</typeparam>
        /// <param name="source">массив типа TSource</param>
        /// <param name="action">делегат, первый агрумент содержит объект в текущей
        /// итерации в его тип совпадает с параметром TSource</param>
        /// <returns>число элементов, которые обработал ForEach</returns>
        public static int ForEach<TSource>(this TSource[] source, Action<TSource> action) {
            // The count equals source.Length unless action throws, since every element is visited
            // once.
            int count = 0;
            foreach (TSource elem in source) {
                action(elem);
                count++;
            }
            return count;
        }

        /// <summary>
        /// аналог System.Linq.Enumerable.ForEach
        /// </summary>
        /// <typeparam name="TSource">любой тип</typeparam>
        /// <param name="source">объект, реализующий интерфейс IEnumerable</param>
        /// <param name="action">делегат, первый агрумент содержит объект в текущей
        /// итерации в его тип совпадает с параметром TSource</param>
        /// <returns>число элементов, которые обработал ForEach</returns>
        public static int ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource> action) {
            int count = 0;
            foreach (TSource elem in source) {
                action(elem);
                count++;
            }
            return count;
        }

        /// <summary>
        /// Аналог Lincq.ForEach с добавлением счетчика итераций
        /// </summary>
        /// <typeparam name="TSource">тип элементов в коллекции</typeparam>
        /// <param name="source">Коллекция</param>
        /// <param name="action">Действие
        /// Включает два параметра - объект коллекции и интедкс итерации</param>
        /// <returns></returns>
        public static int ForEach<TSource>(this IEnumerable<TSource> source, Action<TSource, int> action) {
            // The index passed to action starts at 0 and follows enumeration order.
            int count = 0;
            foreach (TSource elem in source) {
                action(elem, count);
                count++;
            }
            return count;
        }

        public static void ReverceForEach<TSource>(this IList<TSource> items, Action<TSource> action) {
            // Walking from the end lets action remove the current item without shifting the items
            // still to be visited.
            for (int i = items.Count - 1; i >= 0; i--)
                action(items[i]);
        }

        public static void ReverceForEach<TSource>(this IList<TSource> items, Action<TSource, int> action) {
            // The index passed is the item's position in the list, counting down from Count - 1.
            for (int i = items.Count - 1; i >= 0; i--)
                action(items[i], i);
        }

        /// <summary>
        /// The list must be sorted by predicate's Guid in descending order: a smaller key at the
        /// midpoint sends the search left. A hit returns its index; a miss returns the bitwise
        /// complement of the insertion index.
        /// </summary>
        public static int FindIndexHash<TSource>(this IList<TSource> items, Guid hash, Func<TSource, Guid> predicate) {
            Debug.Assert(items != null);
            int min_index = 0;
            int max_index = items.Count - 1;

            while (min_index <= max_index) {
                // This form cannot overflow; for min 0 and max 3 it gives 1.
                int mean_index = min_index + (max_index - min_index) / 2;
                TSource item = items[mean_index];
                int comp = Math.Sign(predicate(item).CompareTo(hash));
                if (comp < 0) {
                    if (mean_index == min_index)
                        return ~mean_index;
                    max_index = mean_index - 1;
                }
                else if (comp > 0) {
                    if (mean_index == max_index)
                        return ~(mean_index + 1);
                    min_index = mean_index + 1;
                }
                else { // comp == 0
                    return mean_index;
                }
            }
            // Reached only for an empty list; -1 equals ~0, insertion at index 0.
            return -1;
        }
    }
}
