/*
 * Links a CheckBox to a nullable InContactSync flag. Edits are allowed only in manual mode.
 * Clicking runs CheckedCommand, which writes the box state into InContactSync. Changes to either
 * property redraw the box: outside manual mode it always shows unchecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DranoVan.Windows.Base;

namespace DranoVan.RetomConfig.Converters.GeneralConverters
{
    internal class InContactSyncCheckBoxBehavior : Behavior<CheckBox>
    {
        public static readonly DependencyProperty InContactSyncProperty = DependencyProperty.Register(
            "InContactSync",
            typeof(bool?), typeof(InContactSyncCheckBoxBehavior),
            new PropertyMetadata(default(bool?), OnInContactSyncPropertyChanged));

        public static readonly DependencyProperty IsManualModeProperty = DependencyProperty.Register(
            "IsManualMode",
            typeof(bool), typeof(InContactSyncCheckBoxBehavior),
            new PropertyMetadata(default(bool), OnIsManualModePropertyChanged));

        public bool? InContactSync
        {
            get => (bool?)GetValue(InContactSyncProperty);
            set => SetValue(InContactSyncProperty, value);
        }

        public bool IsManualMode
        {
            get => (bool)GetValue(IsManualModeProperty);
            set => SetValue(IsManualModeProperty, value);
        }

        internal ICommand CheckedCommand
        {
            get
            {
                if (_checked_command == null)
                    _checked_command = new RelayCommand(param => OnCheckedCommand(), param => CanCheckedCommand);
                return _checked_command;
            }
        }

        protected static void OnInContactSyncPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is InContactSyncCheckBoxBehavior behavior)
            {
                if (behavior.AssociatedObject == null)
                    return;
                // Outside manual mode the box shows false whatever the flag holds.
                behavior.AssociatedObject.IsChecked = behavior.IsManualMode ? (bool?)e.NewValue : false;
            }
        }

        protected static void OnIsManualModePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            if (source is InContactSyncCheckBoxBehavior behavior)
            {
                if (behavior.AssociatedObject == null)
                    return;
                ((RelayCommand)behavior.CheckedCommand).RaiseCanExecuteChanged();
                // The command's CanExecute follows IsManualMode, so it must be raised first. In
                // WPF a command that cannot execute disables the CheckBox.
                behavior.AssociatedObject.IsChecked = behavior.IsManualMode ? behavior.InContactSync : false;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // The command is created on first use and handed to the box here; OnDetaching removes
            // it again.
            AssociatedObject.Command = CheckedCommand;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Command = null;
        }

        private RelayCommand _checked_command = null;

        private void OnCheckedCommand()
        {
            // An indeterminate box (IsChecked null) is stored as false.
            InContactSync = AssociatedObject.IsChecked == true;
        }

        private bool CanCheckedCommand
        {
            // Clicks are only accepted in manual mode.
            get => IsManualMode;
        }
    }
}
