using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using DranoVan.Windows.Base;

namespace DranoVan.DockingControl
{
    /// <summary>
    /// Resizes and moves a window without a system frame. The edge comes from the name of the
    /// element under the mouse: one that names Top or Bottom and/or Left or Right, e.g. "TopLeft".
    /// </summary>
    public class WindowResizer
    {
        private const int WM_SYSCOMMAND = 0x112;
        private const int SC_SIZE = 0xF000;

        private readonly Window _window;

        public WindowResizer(Window window)
        {
            _window = window;
        }

        /// <summary>
        /// The system's own sizing directions: Left 1, Right 2, Top 3, Bottom 6, and the corners
        /// their sums (TopLeft 4 … BottomRight 8); 0 for an element that names no edge.
        /// </summary>
        private static int GetDirection(object sender)
        {
            string name = (sender as FrameworkElement)?.Name ?? string.Empty;
            int direction = name.Contains("Left") ? 1 : name.Contains("Right") ? 2 : 0;
            return direction + (name.Contains("Top") ? 3 : name.Contains("Bottom") ? 6 : 0);
        }

        public void displayResizeCursor(object sender)
        {
            switch (GetDirection(sender))
            {
                case 1: case 2: _window.Cursor = Cursors.SizeWE; break;
                case 3: case 6: _window.Cursor = Cursors.SizeNS; break;
                case 4: case 8: _window.Cursor = Cursors.SizeNWSE; break;
                case 5: case 7: _window.Cursor = Cursors.SizeNESW; break;
            }
        }

        public void resetCursor()
        {
            _window.Cursor = Cursors.Arrow;
        }

        public void resizeWindow(object sender)
        {
            int direction = GetDirection(sender);
            if (direction == 0) return;
            IntPtr handle = new WindowInteropHelper(_window).Handle;
            NativeMethods.SendMessage(handle, WM_SYSCOMMAND, (IntPtr)(SC_SIZE + direction), IntPtr.Zero);
        }

        public void dragWindow()
        {
            _window.DragMove();
        }
    }
}
