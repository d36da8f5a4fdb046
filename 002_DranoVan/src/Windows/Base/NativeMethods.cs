using System;
using System.Runtime.InteropServices;

namespace DranoVan.Windows.Base
{
    internal static class NativeMethods
    {
        /// <summary>
        /// A Win32 call that switches to the window with the given handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SwitchToThisWindow")]
        public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);
    }
}
