/*
 * Input gesture that matches mouse-wheel events by scroll direction and optional modifier keys. It
 * lets wheel up and down, with or without Ctrl, be bound like other WPF input gestures. The base
 * MouseGesture checks the action and modifiers; this class then checks the sign of the wheel
 * delta.
 */
using System.Windows.Input;


namespace DranoVan.Windows
{
    public class MouseWheelGesture : MouseGesture
    {
        /// <summary>
        /// WheelClick is the action the base gesture reports for wheel events, so base.Matches
        /// passes for wheel input when the modifiers agree.
        /// </summary>
        public MouseWheelGesture() : base(MouseAction.WheelClick) { }
        public MouseWheelGesture(ModifierKeys modifiers) : base(MouseAction.WheelClick, modifiers) { }

        public enum WheelDirection
        {
            None = 0
            ,
            Up = 1
            ,
            Down = 2
        }

        public WheelDirection Direction { get; set; }

        /// <summary>
        /// Each getter returns a new instance, so changing one gesture's Direction never affects
        /// another.
        /// </summary>
        public static MouseWheelGesture Up { get { return new MouseWheelGesture { Direction = WheelDirection.Up }; } }
        public static MouseWheelGesture Down { get { return new MouseWheelGesture { Direction = WheelDirection.Down }; } }
        public static MouseWheelGesture CtrlUp { get { return new MouseWheelGesture(ModifierKeys.Control) { Direction = WheelDirection.Up }; } }
        public static MouseWheelGesture CtrlDown { get { return new MouseWheelGesture(ModifierKeys.Control) { Direction = WheelDirection.Down }; } }

        public override bool Matches(object targetElement, InputEventArgs inputEventArgs)
        {
            if (!base.Matches(targetElement, inputEventArgs))
                return false;
            if (!(inputEventArgs is MouseWheelEventArgs))
                return false;
            var args = (MouseWheelEventArgs)inputEventArgs;
            // The sign of Delta picks the case: 120 matches Up, -120 matches Down, and only 0
            // matches None.
            switch (Direction)
            {
                case WheelDirection.None:
                    return args.Delta == 0;
                case WheelDirection.Up:
                    return args.Delta > 0;
                case WheelDirection.Down:
                    return args.Delta < 0;

                default:
                    return false;
            }
        }
    }
}
