/*
 * Reads what WindowMatcher and ClipboardWriter need to know of a window through NativeMethods:
 * its caption, its class name and its size without the display's scaling. A handle that names no
 * window gives empty strings and a zero size.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using WindowInterop;

namespace WindowFinding
{
    internal class WindowFinder
    {
        /// <summary>
        /// GetDeviceCaps index of the display's horizontal dots per inch; 96 is a scale of 100%.
        /// </summary>
        private const int LOGPIXELSX = 88;

        public static string GetWindowTitle(int handle)
        {
            StringBuilder text = new StringBuilder(256);
            NativeMethods.GetWindowText(handle, text, text.Capacity);
            return text.ToString();
        }

        /// <summary>
        /// Gives the window's class name.
        /// </summary>
        public static string GetWindowClassName(int handle)
        {
            StringBuilder className = new StringBuilder(256);
            NativeMethods.GetClassName(handle, className, className.Capacity);
            return className.ToString();
        }

        /// <summary>
        /// The size GetWindowRect gives, in device pixels, brought back to 96 dots per inch: at a
        /// scale of 150% a window of 450 by 300 pixels counts as 300 by 200.
        /// </summary>
        public static FindWindow.Utility.WindowSize GetWindowSizeUnscaled(int handle)
        {
            FindWindow.Utility.WindowRect rect = new FindWindow.Utility.WindowRect();
            NativeMethods.GetWindowRect(handle, ref rect);
            HandleRef screen = new HandleRef(null, IntPtr.Zero);
            IntPtr hdc = NativeMethods.GetDC(screen);
            int dpi = NativeMethods.GetDeviceCaps(new HandleRef(null, hdc), LOGPIXELSX);
            NativeMethods.ReleaseDC(screen, new HandleRef(null, hdc));
            return new FindWindow.Utility.WindowSize
            {
                width = (rect.right - rect.left) * 96 / dpi,
                height = (rect.bottom - rect.top) * 96 / dpi
            };
        }
    }
}
