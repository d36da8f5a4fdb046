using System;
using System.Windows;

namespace DranoVan.Windows.Base
{
    /// <summary>
    /// Deriving from Freezable lets a Binding on BindingTarget resolve against the element tree
    /// when this is declared in Resources. Plain resource objects have no data context there.
    /// </summary>
    public class DataResource : Freezable
    {
        /// <summary>
        /// Constructor - simply calls the base class constructor
        /// </summary>
        public DataResource()
        {
        }

        /// <summary>
        /// The binding target - this is contains the data object you want to get into your templates
        /// </summary>
        public Object BindingTarget
        {
            get
            {
                return (Object)GetValue(BindingTargetProperty);
            }
            set
            {
                SetValue(BindingTargetProperty, value);
            }
        }

        /// <summary>
        /// Dependency property for binding target
        /// </summary>
        public static readonly DependencyProperty BindingTargetProperty =
         DependencyProperty.Register("BindingTarget", typeof(Object),
          typeof(DataResource),
          new UIPropertyMetadata(null));

        /// <summary>
        /// This member overrides Freezable.
        /// </summary>
        /// <returns>
        /// The new instance.
        /// </returns>
        protected override Freezable CreateInstanceCore()
        {
            // Uses GetType, so clones of a subclass keep the derived type instead of becoming a
            // plain DataResource.
            return (Freezable)Activator.CreateInstance(GetType());
        }

        /// <summary>
        /// This member overrides Freezable.
        /// </summary>
        /// <param name="sourceFreezable">
        /// The instance to clone.
        /// </param>
        protected sealed override void CloneCore(Freezable sourceFreezable)
        {
            // Sealed, so subclasses cannot change cloning. The base class copies the dependency
            // property values.
            base.CloneCore(sourceFreezable);
        }
    }
}
