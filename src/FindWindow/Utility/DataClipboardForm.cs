/*
 * The shapes the converters, extractors and window lookups pass around: a clipboard payload, the
 * type of a reply item, the text and images read out of a reply, and a window's rectangle and
 * size.
 */
using System.Runtime.InteropServices;

namespace FindWindow.Utility
{
    /// <summary>
    /// One clipboard payload: the clipboard format's name and the text written under it.
    /// </summary>
    public class DataClipboardForm
    {
        public string format;
        public string data;
    }

    /// <summary>
    /// The type of a reply item; the JSON gives it by name.
    /// </summary>
    public enum ClipboardFormatType
    {
        text,
        image,
        emoji
    }

    public class JsonFormatTextOrImage
    {
        public string text;
        public string image;
    }

    /// <summary>
    /// Laid out as the RECT that GetWindowRect fills.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WindowRect
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    public struct WindowSize
    {
        public int width;
        public int height;
    }
}
