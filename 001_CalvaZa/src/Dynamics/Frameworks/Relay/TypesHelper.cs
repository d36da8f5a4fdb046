using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Dynamics.Frameworks.Relay
{
    public static class TypesHelper
    {
        private static readonly Dictionary<Type, string> typeInlineNameDic = new Dictionary<Type, string>();

        /// <summary>
        ///     Определяет, что тип реализует заданный тип или унаследован от него.
        /// </summary>
        /// <typeparam name="T">Заданный тип</typeparam>
        /// <param name="type"></param>
        /// <returns>Возвращает, что тип в иерархии соответствует типу <typeparamref name="T" /></returns>
        public static bool Is<T>(this Type type)
        {
            return typeof(T).IsAssignableFrom(type);
        }

        /// <summary>
        ///     Определяет, можно ли присвоить типу значения null
        /// </summary>
        /// <param name="type">Заначение соответствующее типу</param>
        /// <returns>Возвращает, что значение равно null</returns>
        /// <remarks>
        ///     Так как тип String не является Value-типом, то такие типы, как String можно рассматривать как Unsafe-типы,
        ///     т.е те в которых значение может быть равно null.
        /// </remarks>
        public static bool IsNullable(this Type type)
        {
            // True for reference types and Nullable<>, false for other value types.
            return !type.IsValueType ||
                   Nullable.GetUnderlyingType(type) != null;
        }

        /// <summary>
        ///     Возвращает значение по умолчанию для заданного типа
        /// </summary>
        /// <param name="type">Заначение, указывающее на тип</param>
        /// <returns></returns>
        public static object GetDefault(this Type type)
        {
            // Activator gives the zeroed value for a value type and null for a Nullable<> type.
            return type.IsValueType
                       ? Activator.CreateInstance(type)
                       : null;
        }

        public static Type GetType(string typeName)
        {
            // попытка разобрать тип зарегестрированного рантайма
            var type = Type.GetType(typeName);
            // Without an assembly-qualified name, Type.GetType searches only the calling assembly
            // and mscorlib, so the loaded assemblies are scanned next. The first match in load
            // order wins, and unloaded assemblies are never searched.
            if (type != null)
                return type;

            // ищем тип во всех загруженных сборках
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                    return type;
            }

            // не нашли :(
            return null;
        }

        public static Type[] GetAssignableTypes(Type type)
        {
            var assignableTypes = new List<Type>();

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                try
                {
                    // The result includes the type itself, interfaces and abstract types, not just
                    // instantiable classes.
                    foreach (var assemblyType in assembly.GetTypes().Where(assemblyType => type.IsAssignableFrom(assemblyType)))
                    {
                        assignableTypes.Add(assemblyType);
                    }
                }
                catch
                    // Если исключение произошло при загрузке типов в сборке, то пропускаем сборку.
                    // Так как далее assignableTypes не требуется корректировка, то можно оставить пустое исключение.
                { }
            }

            var result = assignableTypes.ToArray();
            return result;
        }

        public static string GetInlineName(Type type)
        {
            string result;

            var isTypeDictionaryContainsKey = typeInlineNameDic.TryGetValue(type, out result);

            if (isTypeDictionaryContainsKey)
            {
                return result;
            }

            result = type.Name;
            // Generic names drop the arity suffix and append the argument names:
            // Dictionary<string, int> gives "Dictionary_String_Int32".
            if (type.IsGenericType) result = result.Remove(result.IndexOf('`')) + "_" + string.Join("_", type.GetGenericArguments().Select(x => x.Name));

            // Cached for good, so a later call for the same type returns this result.
            typeInlineNameDic.Add(type, result);

            return result;
        }

        /// <summary>
        /// Yields the type first, then its base classes up to object. An interface yields only
        /// itself.
        /// </summary>
        public static IEnumerable<Type> GetClassHierarchy(this Type type)
        {
            if (type == null)
                yield break;

            Type typeInHierarchy = type;
            do
            {
                yield return typeInHierarchy;
                typeInHierarchy = typeInHierarchy.BaseType;
            } while (typeInHierarchy != null);
        }

        public static Type GetIntersectionType(IEnumerable<Type> types)
        {
            if (!types.Any())
                return typeof(object);

            // Intersect keeps the order of the first hierarchy, so the first remaining element is
            // the most derived common base class; Button and ToggleButton give ButtonBase.
            // Interfaces are not considered.
            IEnumerable<Type> intersectionHierarchy = GetClassHierarchy(types.First());
            foreach (var type2 in types.Skip(1))
            {
                intersectionHierarchy = intersectionHierarchy.Intersect(GetClassHierarchy(type2));
            }

            // Types with no shared class give object, as does an empty sequence.
            return intersectionHierarchy.FirstOrDefault() ?? typeof(object);
        }

        public static IEnumerable<Type> GetLoadableTypes(Assembly assembly)
        {
            IEnumerable<Type> result;
            try
            {
                result = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Unlike GetAssignableTypes, an assembly with some unloadable types still
                // contributes the types that did load.
                result = e.Types.Where(t => t != null);
            }
            return result;
        }
    }
}
