using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

namespace DranoVan.Windows.Model
{
    /// <summary>
    /// Screen queries for restoring saved window positions: the display scale, and whether a
    /// rectangle in device pixels lies on one of the screens.
    /// </summary>
    public static class ScreenHelper
    {
        private const int LOGPIXELSX = 88;
        private const int LOGPIXELSY = 90;

        [DllImport("user32.dll")]
        private static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

        [DllImport("gdi32.dll")]
        private static extern int GetDeviceCaps(IntPtr hdc, int nIndex);

        /// <summary>
        /// Device pixels per window unit on each axis, from the screen's DPI (96 DPI is 1).
        /// </summary>
        public static Size GetScaleFactorNative()
        {
            IntPtr hdc = GetDC(IntPtr.Zero);
            try
            {
                return new Size(GetDeviceCaps(hdc, LOGPIXELSX) / 96.0, GetDeviceCaps(hdc, LOGPIXELSY) / 96.0);
            }
            finally
            {
                ReleaseDC(IntPtr.Zero, hdc);
            }
        }

        /// <summary>
        /// True when the rectangle overlaps the working area of any screen.
        /// </summary>
        public static bool IsWindowOnScreen(System.Drawing.Rectangle bounds)
        {
            return System.Windows.Forms.Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds));
        }
    }
}
