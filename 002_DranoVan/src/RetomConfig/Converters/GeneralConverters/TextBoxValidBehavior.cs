/*
 * Keeps a TextBoxValid's value in step with a nullable Value that is capped by Maximum. A null
 * Value means "use the maximum": the box shows Maximum while Value stays null. Changes typed into
 * the box are written back through AssociatedObject_ValueChanged. _lock and _change_flag stop the
 * behavior's own writes to the box from being copied back.
 */
using CalvaZa.Tools;
using DranoVan.Windows.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    public class TextBoxValidBehavior : Behavior<TextBoxValid>
    {
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(TextBoxValidBehavior), new PropertyMetadata(double.NaN, OnMaximumPropertyChanged));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
            typeof(double?), typeof(TextBoxValidBehavior), new PropertyMetadata(null, OnValuePropertyChanged));


        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double? Value
        {
            get => (double?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        protected static void OnMaximumPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is TextBoxValidBehavior behavior)
            {
                if (behavior.AssociatedObject == null)
                    return;
                lock (behavior._lock)
                {
                    // Example: Maximum becomes 5 while Value is 8, so MaxValue is 5 and the box
                    // shows Min(8, 5) = 5. If the box then raises ValueChanged, the handler writes
                    // 5 back to Value.
                    double newMaximum = (double)e.NewValue;
                    behavior.AssociatedObject.MaxValue = newMaximum;
                    if (newMaximum < behavior.AssociatedObject.Value)
                        behavior.AssociatedObject.Value = newMaximum;
                    if (behavior.Value.HasValue)
                        behavior.AssociatedObject.Value = Math.Min(behavior.Value.Value, newMaximum);
                    else
                    {
                        // The flag makes the handler ignore this write, so a null Value is not
                        // replaced by the maximum. The lock is reentrant on one thread, so the
                        // flag, not the lock, does this.
                        behavior._change_flag = true;
                        behavior.AssociatedObject.Value = newMaximum;
                        behavior._change_flag = false;
                    }
                }
            }
        }

        protected static void OnValuePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is TextBoxValidBehavior behavior)
            {
                if (behavior.AssociatedObject == null)
                    return;
                lock (behavior._lock)
                {
                    double? newValue = (double?)e.NewValue;
                    // With Maximum 10, a Value of 12 or null makes the box show 10.
                    if (!newValue.HasValue || newValue.Value.IsGreater(behavior.Maximum))
                        behavior.AssociatedObject.Value = behavior.Maximum;
                    else
                        behavior.AssociatedObject.Value = newValue.Value;
                }
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.MaxValue = Maximum;
            // A null Value leaves the box as it is when the behavior attaches.
            if (Value.HasValue)
                AssociatedObject.Value = Value.Value;
            AssociatedObject.ValueChanged += AssociatedObject_ValueChanged;
        }

        private readonly object _lock = new object();
        /// <summary>
        /// Set only while OnMaximumPropertyChanged writes the maximum for a null Value.
        /// </summary>
        private bool _change_flag = false;
        private void AssociatedObject_ValueChanged(object sender, RoutedEventArgs e)
        {
            lock (_lock)
            {
                if (_change_flag)
                    return;
                if (Value.HasValue)
                {
                    // The epsilon check keeps a value that only echoes back from being written
                    // again into Value.
                    if (Math.Abs(Value.Value - AssociatedObject.Value) > GlobalConstants.epsilon)
                        Value = AssociatedObject.Value;
                }
                else if (Math.Abs(AssociatedObject.Value - AssociatedObject.MaxValue) < GlobalConstants.epsilon)
                    return;
                else
                    Value = AssociatedObject.Value;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.ValueChanged -= AssociatedObject_ValueChanged;
            base.OnDetaching();
        }
    }
}
