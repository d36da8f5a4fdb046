/*
 * Ties a CheckBox to the choice of a system oscillator. The box shows checked only when the
 * selected oscillator is the first item of the list and has IsBase set. Checking the box selects
 * the first item, and unchecking it selects the last. A change to either dependency property
 * recomputes IsChecked. While the selection callback writes IsChecked, the Checked and Unchecked
 * handlers are detached, so that write does not change the selection again.
 */
using RetDriver.Info.Base;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
namespace DranoVan.RetomConfig.Base.AnalogOutputsBase
{
    public class AttachedSystemOcillatorCheckBoxBehavior :
    Behavior<CheckBox>
    {
        public IList<SystemOscillator> SystemOscillatorList
        {
            get { return (IList<SystemOscillator>)GetValue(SystemOscillatorListProperty); }
            set { SetValue(SystemOscillatorListProperty, value); }
        }

        public SystemOscillator SelectedSystemOscillator
        {
            get { return (SystemOscillator)GetValue(SelectedSystemOscillatorProperty); }
            set { SetValue(SelectedSystemOscillatorProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The initial state is set before the handlers are attached, so attaching never
            // changes the selection.
            AssociatedObject.IsChecked = CheckSelected();
            AssociatedObject.Checked += AssociatedObject_Checked;
            AssociatedObject.Unchecked += AssociatedObject_Unchecked;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Checked -= AssociatedObject_Checked;
            AssociatedObject.Unchecked -= AssociatedObject_Unchecked;
            base.OnDetaching();
        }

        private void AssociatedObject_Unchecked(object sender, RoutedEventArgs e)
        {
            // A null list, or one holding only nulls, leaves the selection untouched.
            if (SystemOscillatorList == null || !SystemOscillatorList.Any(x => x != null))
                return;

            // With a one-item list the first and last items are the same, so unchecking can select
            // the item that checking would select.
            SelectedSystemOscillator = SystemOscillatorList.LastOrDefault();
        }

        private void AssociatedObject_Checked(object sender, RoutedEventArgs e)
        {
            if (SystemOscillatorList == null || !SystemOscillatorList.Any(x => x != null))
                return;

            SelectedSystemOscillator = SystemOscillatorList.FirstOrDefault();
        }

        public static readonly DependencyProperty SystemOscillatorListProperty =
            DependencyProperty.Register("SystemOscillatorList", typeof(IList<SystemOscillator>), typeof(AttachedSystemOcillatorCheckBoxBehavior), new PropertyMetadata(null, SystemOscillatorListProperty_PropertyChangedCallback));

        public static readonly DependencyProperty SelectedSystemOscillatorProperty =
            DependencyProperty.Register("SelectedSystemOscillator", typeof(SystemOscillator), typeof(AttachedSystemOcillatorCheckBoxBehavior), new PropertyMetadata(null, SelectedSystemOscillatorProperty_PropertyChangedCallback));

        private static void SystemOscillatorListProperty_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as AttachedSystemOcillatorCheckBoxBehavior;
            if (behavior == null || behavior.AssociatedObject == null)
                return;

            // Here the handlers stay attached, so if IsChecked changes, Checked or Unchecked fires
            // and overwrites SelectedSystemOscillator with the first or last item.
            behavior.AssociatedObject.IsChecked = behavior.CheckSelected();
        }

        private static void SelectedSystemOscillatorProperty_PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as AttachedSystemOcillatorCheckBoxBehavior;
            if (behavior == null || behavior.AssociatedObject == null)
                return;

            behavior.AssociatedObject.Checked -= behavior.AssociatedObject_Checked;
            behavior.AssociatedObject.Unchecked -= behavior.AssociatedObject_Unchecked;
            behavior.AssociatedObject.IsChecked = behavior.CheckSelected();
            behavior.AssociatedObject.Checked += behavior.AssociatedObject_Checked;
            behavior.AssociatedObject.Unchecked += behavior.AssociatedObject_Unchecked;
        }

        /// <summary>
        /// Returns false when the list or the selection is null, or when the list holds only nulls.
        /// Otherwise the selection must have IsBase set and be == to the item at index 0. Example:
        /// for the list [A, B] with A.IsBase, selecting A gives true; selecting B gives false even
        /// if B.IsBase is set.
        /// </summary>
        private bool CheckSelected()
        {
            if (!(SystemOscillatorList != null && SelectedSystemOscillator != null) || !SystemOscillatorList.Any(x => x != null))
                return false;
            else
                return (SelectedSystemOscillator.IsBase && SystemOscillatorList.Where((x, i) => x == SelectedSystemOscillator && i == 0).Any(x => x != null));
        }
    }
}
