/*
 * A selectable item that wraps arbitrary content. IsSelected and Content notify only when their
 * value changes, and IsSelected also raises its own event for listeners that don't use property
 * binding.
 */
using System;
using CalvaZa.NotifyPropertyChanged;

namespace DranoVan.Windows.Controls
{
    public class MultiSelectComboBoxNode : PropertyChangedBase
    {
        public event EventHandler IsSelectedChange = null;
        bool _isSelected = false;

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    // The plain event fires before the property notification, and neither fires
                    // when the same value is set again.
                    IsSelectedChange?.Invoke(this, new EventArgs());
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        object _content = null;
        public object Content
        {
            get { return _content; }
            set
            {
                // For object content `!=` compares references, so a distinct but equal instance
                // still counts as a change.
                if (_content != value)
                {
                    _content = value;
                    RaisePropertyChanged("Content");
                }
            }
        }

        bool _isAdded = false;

        /// <summary>
        /// Показ состояние Добавленности - указывает что комбобокс добавлен.
        /// Добавлен в комбобокс и правильно стоит в индексе
        /// </summary>
        [NoMagic]
        public bool IsAdded
        {
            get { return _isAdded; }
            set
            {
                // Unlike the other setters, this one has no equality check: Raise is called on
                // every assignment, even with an unchanged value.
                _isAdded = value;
                Raise();
            }
        }
    }
}
