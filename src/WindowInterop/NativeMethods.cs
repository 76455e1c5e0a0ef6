/*
 * Declares the Win32 functions the program calls through platform invoke: window focus and
 * z-order, window captions and class names, screen geometry, device capabilities and child-window
 * enumeration. Window handles are passed and returned as int rather than IntPtr, so every caller
 * must use that form.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace WindowInterop
{
    internal class NativeMethods
    {
        /// <summary>
        /// Returns the handle of the window now in the foreground, or zero when there is none;
        /// callers can compare it with a chat window's handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public extern static int GetForegroundWindow();

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public extern static bool SetForegroundWindow(int hWnd);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos1")]
        public extern static int SetWindowPos1(int hWnd);

        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        public extern static bool IsIconic(int hWnd);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        public extern static bool IsWindowVisible(int hWnd);

        /// <summary>
        /// Copies at most maxCount - 1 characters of the caption into text, adds a terminator and
        /// returns the number copied, so the StringBuilder needs a capacity of at least maxCount;
        /// zero means no caption or a failed call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowText")]
        public extern static int GetWindowText(int hWnd, StringBuilder text, int maxCount);

        [DllImport("user32.dll", EntryPoint = "GetClassName")]
        public extern static int GetClassName(int hWnd, StringBuilder className, int maxCount);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        public extern static int SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public extern static int GetWindowRect(int hWnd, ref FindWindow.Utility.WindowRect rect);

        [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
        public extern static int BringWindowToTop(int hWnd);

        /// <summary>
        /// HandleRef keeps its wrapper object alive until the native call returns; each device
        /// context taken with GetDC must be handed back through ReleaseDC with the same window
        /// handle.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetDC")]
        public extern static IntPtr GetDC(HandleRef hWnd);

        [DllImport("user32.dll", EntryPoint = "ReleaseDC")]
        public extern static int ReleaseDC(HandleRef hWnd, HandleRef hDC);

        [DllImport("GDI32.dll", EntryPoint = "GetDeviceCaps")]
        public extern static int GetDeviceCaps(HandleRef hDC, int index);

        [DllImport("kernel32.dll", EntryPoint = "lstrcpyn")]
        public extern static int Lstrcpyn(StringBuilder destination, string source, int maxLength);

        [DllImport("user32.dll", EntryPoint = "EnumChildWindows")]
        public extern static bool EnumChildWindows(int hWndParent, NativeMethods.ChildWindowCallback callback, int lParam);

        [DllImport("user32.dll", EntryPoint = "GetOpenClipboardWindow")]
        public extern static int GetOpenClipboardWindow();

        /// <summary>
        /// The cursor, mouse and keyboard input that the paste routines send to a chat window.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetCursorPos")]
        public extern static bool SetCursorPos(int x, int y);

        [DllImport("user32.dll", EntryPoint = "mouse_event")]
        public extern static void mouse_event(int flags, int dx, int dy, int data, int extraInfo);

        [DllImport("user32.dll", EntryPoint = "keybd_event")]
        public extern static void keybd_event(byte vk, byte scan, int flags, int extraInfo);

        public delegate bool ChildWindowCallback(int hWnd, int lParam);
    }
}
