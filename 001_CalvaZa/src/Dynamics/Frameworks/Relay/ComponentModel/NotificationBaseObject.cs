/*
 * Gives objects two ways to report property changes: the standard PropertyChanged event and one
 * optional callback slot, PropertyChangedAction. Derived setters call SetPropertyValue or
 * SetProperty. These update the backing field and notify through OnPropertyChanged, and both
 * OnPropertyChanged overloads raise the event before invoking the callback.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dynamics.Frameworks.Relay.ComponentModel
{
    public abstract class NotificationBaseObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private Action<object, PropertyChangedEventArgs> _PropertyChangedAction;
        public Action<object, PropertyChangedEventArgs> PropertyChangedAction
        {
            get => _PropertyChangedAction;
            // The slot holds at most one callback. It can be filled when empty or cleared with
            // null, but replacing one callback with another throws InvalidOperationException, so a
            // second owner must clear it first.
            set
            {
                if (_PropertyChangedAction == null || value == null)
                {
                    _PropertyChangedAction = value;
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, args);
            if (_PropertyChangedAction != null)
                _PropertyChangedAction(this, args);
        }

        /// <summary>
        /// Builds a separate argument object for the event and for the callback, and none when
        /// neither has a listener.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                PropertyChanged(this, args);
            }

            if (_PropertyChangedAction != null)
            {
                var args = new PropertyChangedEventArgs(propertyName);
                _PropertyChangedAction(this, args);
            }
        }

        protected bool SetPropertyValue<T>(string propertyExpression, T value, ref T field)
        {
            if (!Equals(value, field))
            {
                field = value;
                OnPropertyChanged(propertyExpression);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With no listener the field is written without the equality check and nothing is raised.
        /// With listeners it behaves like SetPropertyValue but does not report whether the value
        /// changed.
        /// </summary>
        protected void SetProperty<T>(string propertyExpression, T value, ref T field)
        {
            if ((this.PropertyChanged != null || this.PropertyChangedAction != null))
            {
                if (!Equals(value, field))
                {
                    field = value;
                    this.OnPropertyChanged(propertyExpression);
                }
            }
            else
                field = value;
        }

        protected bool HasListeners()
        {
            return PropertyChanged != null || _PropertyChangedAction != null;
        }
    }
}
