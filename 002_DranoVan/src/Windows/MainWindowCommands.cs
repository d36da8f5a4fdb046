/*
 * Holds the main window's routed UI commands, each created once in the static constructor and
 * returned by a read-only static property, plus a struct of four settable properties. WPF routing
 * matches commands by object, so bindings and command sources must use these same instances, which
 * the getters supply.
 */
using RetDriver.Info.Base;
using RetDriver.Info.Enums;
using DranoVan.RetomConfig.View;
using DranoVan.RetomConfig.ViewModel;
using System.Windows.Input;

namespace DranoVan.Windows
{
    public static class MainWindowCommands
    {
        private static RoutedUICommand _hardware_settings;
        private static RoutedUICommand _singl_hardware_settings;
        private static RoutedUICommand _execute_oscilloscope;
        private static RoutedUICommand _scaling_up;
        private static RoutedUICommand _scaling_down;
        private static RoutedUICommand _scaling_reset;
        private static RoutedUICommand _castom_settings_command;

        /// <summary>
        /// Runs before any property is read, so no getter ever returns null.
        /// </summary>
        static MainWindowCommands()
        {
            InitHardwareSettingsCommand();
            InitSinglHardwareSettingsCommand();
            InitOscilloscope();
            InitScaling();
            InitCastomSettingsCommand();

        }
        private static void InitHardwareSettingsCommand()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            // Ctrl+H invokes the command; the third argument is only the display text for the
            // gesture.
            inputs.Add(new KeyGesture(Key.H, ModifierKeys.Control, "Ctrl + H"));
            // Name and text are both HardwareSettings; the owner type MainWindowCommands is the
            // type registered as the command's owner.
            _hardware_settings = new RoutedUICommand("HardwareSettings", "HardwareSettings", typeof(MainWindowCommands), inputs);
        }

        private static void InitSinglHardwareSettingsCommand()
        {
            // No gesture, so this command runs only from command sources or code.
            _singl_hardware_settings = new RoutedUICommand("SinglHardwareSettings", "SinglHardwareSettings", typeof(MainWindowCommands));
        }

        private static void InitOscilloscope()
        {
            _execute_oscilloscope = new RoutedUICommand("ExecuteOscilloscope", "ExecuteOscilloscope", typeof(MainWindowCommands));
        }

        private static void InitScaling()
        {
            InputGestureCollection scalingInputsUp = new InputGestureCollection();
            InputGestureCollection scalingInputsDown = new InputGestureCollection();
            // The two scaling commands fire from the gesture objects that MouseWheelGesture
            // provides; ScalingReset gets none.
            scalingInputsUp.Add(MouseWheelGesture.CtrlUp);
            scalingInputsDown.Add(MouseWheelGesture.CtrlDown);
            _scaling_up = new RoutedUICommand("ScalingUp", "ScalingUp", typeof(MainWindowCommands), scalingInputsUp);
            _scaling_down = new RoutedUICommand("ScalingDown", "ScalingDown", typeof(MainWindowCommands), scalingInputsDown);
            _scaling_reset = new RoutedUICommand("ScalingReset", "ScalingReset", typeof(MainWindowCommands));
        }

        private static void InitCastomSettingsCommand()
        {
            InputGestureCollection inputs = new InputGestureCollection();
            // Ctrl+F1 is distinct from plain F1, the default gesture of ApplicationCommands.Help,
            // which HelpProvider binds.
            inputs.Add(new KeyGesture(Key.F1, ModifierKeys.Control, "Ctrl + F1"));
            _castom_settings_command = new RoutedUICommand("CastomSettingsCommand", "CastomSettingsCommand", typeof(MainWindowCommands), inputs);
        }

        /// <summary>
        /// Each getter returns the same instance on every call.
        /// </summary>
        public static RoutedUICommand HardwareSettings
        {
            get
            {
                return _hardware_settings;
            }
        }

        public static RoutedUICommand SinglHardwareSettings
        {
            get
            {
                return _singl_hardware_settings;
            }
        }

        public static RoutedUICommand ExecuteOscilloscope
        {
            get
            {
                return _execute_oscilloscope;
            }
        }

        public static RoutedUICommand ScalingUp
        {
            get
            {
                return _scaling_up;
            }
        }

        public static RoutedUICommand ScalingDown
        {
            get
            {
                return _scaling_down;
            }
        }
        public static RoutedUICommand ScalingReset
        {
            get
            {
                return _scaling_reset;
            }
        }

        public static RoutedUICommand CastomSettingsCommand
        {
            get
            {
                return _castom_settings_command;
            }
        }
        /// <summary>
        /// A struct, so assignment copies all four properties; the nullable enums, the tab and the
        /// device each stay null unless set.
        /// </summary>
        public struct SinglHardwareSettingsParam
        {
            public SourceTypeEnum? SourceType { get; set; }
            public DefaultVirtualOutputConfigEnum? VirtualOutputConfig { get; set; }
            public RetomConfigTabContent SelectedTab { get; set; }
            public RetDriver.Info.Retom SelectedRetom { get; set; }
        }

        
    }
}
