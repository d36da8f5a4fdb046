// Stand-in for System.Windows.Interactivity (Blend SDK): behaviors and triggers that attach to a
// DependencyObject, with the Interaction.Behaviors/Triggers attached collections that XAML uses.
using System;
using System.Collections.ObjectModel;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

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

        protected DependencyObject AssociatedObject => AssociatedObjectBase;
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T)) { }

        protected new T AssociatedObject => (T)AssociatedObjectBase;
    }

    /// <summary>
    /// A trigger attached to an element; subclasses decide when it fires.
    /// </summary>
    public abstract class TriggerBase : AttachableBase
    {
        protected TriggerBase(Type associatedType) : base(associatedType) { }

        protected DependencyObject AssociatedObject => AssociatedObjectBase;
    }

    /// <summary>
    /// A collection whose items are attached to the owner as soon as both are known.
    /// </summary>
    public class AttachableCollection<T> : Collection<T> where T : AttachableBase
    {
        private DependencyObject _owner;

        internal void Attach(DependencyObject owner)
        {
            _owner = owner;
            foreach (T item in this)
                item.Attach(owner);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            if (_owner != null) item.Attach(_owner);
        }

        protected override void SetItem(int index, T item)
        {
            this[index].Detach();
            base.SetItem(index, item);
            if (_owner != null) item.Attach(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (T item in this)
                item.Detach();
            base.ClearItems();
        }
    }

    public sealed class BehaviorCollection : AttachableCollection<Behavior> { }

    public sealed class TriggerCollection : AttachableCollection<TriggerBase> { }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached(
            "ShadowTriggers", typeof(TriggerCollection), typeof(Interaction), new PropertyMetadata(null));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
                behaviors.Attach(obj);
            }
            return behaviors;
        }

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
                triggers.Attach(obj);
            }
            return triggers;
        }
    }
}
