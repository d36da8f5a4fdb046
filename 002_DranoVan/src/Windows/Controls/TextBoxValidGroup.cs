using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CalvaZa.NotifyPropertyChanged;

namespace DranoVan.Windows.Controls
{
    /// <summary>
    /// Группа контролов с процедурой валидации <see cref="TextBoxValid"/>
    /// Используется для показа состояния ошибки у контрола, вместо показа его у других, которые не имеют ошибок
    /// </summary>
    public class TextBoxValidGroup : PropertyChangedBase
    {
        /// <summary>
        /// Static, so groups are shared by every instance across the process.
        /// </summary>
        static readonly ObservableCollection<stGroups> listGroups = new ObservableCollection<stGroups>();
        static readonly List<WeakReference<TextBoxValidGroup>> listThis = new List<WeakReference<TextBoxValidGroup>>();

        class stGroups
        {
            public TextBoxValid list = null;
            public string strName = null;
        }

        /// <summary>
        /// Создает ссылку на группу TextBoxValid
        /// </summary>
        public TextBoxValidGroup()
        {
            lock (listThis)
                listThis.Add(new WeakReference<TextBoxValidGroup>(this));
        }

        private static List<TextBoxValidGroup> LiveGroups()
        {
            var result = new List<TextBoxValidGroup>();
            lock (listThis)
            {
                foreach (var reference in listThis)
                {
                    TextBoxValidGroup target;
                    if (reference.TryGetTarget(out target))
                        result.Add(target);
                }
            }
            return result;
        }

        ~TextBoxValidGroup()
        {
            // listThis holds only weak references; the finalizer drops entries whose instance is gone.
            lock (listThis)
                listThis.RemoveAll(x => { TextBoxValidGroup t; return !x.TryGetTarget(out t); });
        }

        /// <summary>
        /// Пометка последнего сфокусированного арамента в группе указанного группы, для конкретной группы
        /// <para>
        /// Замечания: Только 1 прибор в группе - становится текущим
        /// </para>
        /// </summary>
        /// <param name="groupName">Имя группы. Если null или пусто - ничего не делается</param>
        /// <param name="item"><see cref="TextBoxValid"/> - элемент для установки</param>
        public static void SetSelected(string groupName, TextBoxValid item)
        {
            // An empty or null name never creates a group, so such items are never tracked.
            if (String.IsNullOrEmpty(groupName)) return;

            stGroups tmpgroups = null;
            foreach (var item2 in listGroups)
            {
                if (item2.strName == groupName)
                {
                    tmpgroups = item2;
                    break;
                }
            }

            if (tmpgroups == null)
            {
                tmpgroups = new stGroups();
                listGroups.Add(tmpgroups);
            }
            else
            {
                // Setting the item that is already current only re-notifies listeners; focus and
                // the previous item's Selected flag are left as they are.
                if (tmpgroups.list == item)
                {
                    foreach (var textBoxValidGroup in LiveGroups())
                        textBoxValidGroup?.RaisePropertyChanged(groupName);
                    return;
                }
                // Only one item per group stays Selected: the previous one is cleared before the
                // new one is stored.
                if (tmpgroups.list != null)
                    tmpgroups.list.Selected = false;
            }
            tmpgroups.list = item;
            tmpgroups.strName = groupName;
            item.Focus();

            // The group name is used as the property name, so bindings on that name re-read the
            // selection.
            foreach (var textBoxValidGroup in LiveGroups())
            {
                textBoxValidGroup?.RaisePropertyChanged(groupName);
            }
        }

        /// <summary>
        /// Удаляется указанный элемент из группы, если был <see cref="SetSelected(string, TextBoxValid)"/>
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="item"></param>
        public static void RemoveSelected(string groupName, TextBoxValid item)
        {
            var group = listGroups.FirstOrDefault(x => x.strName == groupName);
            // Only clears the slot if this item is the current one; the group itself stays
            // registered under its name.
            if (group != null && group.list == item)
            {
                group.list = null;
            }
        }

        /// <summary>
        /// Получение указанного или первого элемента с группы для конкретной группы
        /// </summary>
        /// <param name="groupName">Имя группы, если не указано - берет из по умолчанию</param>
        /// <returns><see cref="TextBoxValid"/> - отмеченного элемента или первого введенного</returns>
        public static TextBoxValid GetSelected(string groupName)
        {
            if (listGroups.Count == 0) return null;
            // With a null name this returns the first group ever registered.
            var group = listGroups.FirstOrDefault(x => x.strName == groupName || groupName == null);

            return group == null ? null : group.list;
        }

        /// <summary>
        /// Удаление отмеченных элементов
        /// </summary>
        public static void Reset()
        {
            listGroups.Clear();
            listGroups.Clear();
        }
    }
}
