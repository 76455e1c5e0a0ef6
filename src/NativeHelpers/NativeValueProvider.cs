/*
 * The value ClipboardWriter asks before each write: the handle of the window that holds the
 * clipboard open, or zero when the clipboard is free.
 */
using WindowInterop;

namespace NativeHelpers
{
    internal class NativeValueProvider
    {
        public static int GetOpenClipboardWindow()
        {
            return NativeMethods.GetOpenClipboardWindow();
        }
    }
}
