// Stand-in for System.Windows.Interactivity (Blend SDK): behaviors and triggers that attach to a
// DependencyObject.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Something that is attached to one DependencyObject at a time.
    /// </summary>
    public abstract class AttachableBase : Freezable
    {
        private readonly Type _associatedType;
        private DependencyObject _associatedObject;

        internal AttachableBase(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObjectBase => _associatedObject;

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == _associatedObject)
                return;
            if (_associatedObject != null)
                throw new InvalidOperationException(GetType().Name + " is already attached.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException(GetType().Name + " cannot be attached to " + dependencyObject.GetType().Name + ".");
            _associatedObject = dependencyObject;
            if (dependencyObject != null)
                OnAttached();
        }

        public void Detach()
        {
            if (_associatedObject == null)
                return;
            OnDetaching();
            _associatedObject = null;
        }

        protected virtual void OnAttached() { }

        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }

    public abstract class Behavior : AttachableBase
    {
        protected Behavior(Type associatedType) : base(associatedType) { }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected T AssociatedObject => (T)AssociatedObjectBase;
    }

    /// <summary>
    /// A trigger attached to an element; subclasses decide when it fires.
    /// </summary>
    public abstract class TriggerBase : AttachableBase
    {
        /// <summary>
        /// Holds no actions and has no way to fire in this stub, unlike the Blend SDK's
        /// TriggerBase, which keeps an Actions collection and runs it when a subclass calls
        /// InvokeActions.
        /// </summary>
        protected TriggerBase(Type associatedType) : base(associatedType) { }
    }
}
