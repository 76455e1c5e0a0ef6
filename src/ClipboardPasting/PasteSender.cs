/*
 * The paste routines that MessageSender picks by a window's application, one per kind of chat
 * window. Each brings the window forward, clicks where that application's input box sits when it
 * needs a click, waits where the application needs time, puts the reply on the clipboard in the
 * form that application reads, presses Ctrl+V and, when type is send, Enter. content is the
 * reply's JSON item list. The Items routines paste the reply item by item, and the Child routines
 * click into the window's first child window before they paste.
 */
using System.Collections.Generic;
using System.Threading;
using App.ClipboardConversion;
using App.ClipboardModels;
using ClipboardHelpers;
using ClipboardJsonHelpers;
using ClipboardWriting;
using FindWindow;
using Newtonsoft.Json;
using WindowInterop;

namespace ClipboardPasting
{
    internal class PasteSender
    {
        private const byte VK_RETURN = 0x0D;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_V = 0x56;
        private const int KEYEVENTF_KEYUP = 0x2;
        private const int MOUSEEVENTF_LEFTDOWN = 0x2;
        private const int MOUSEEVENTF_LEFTUP = 0x4;
        private const int MOUSEEVENTF_RIGHTDOWN = 0x8;
        private const int MOUSEEVENTF_RIGHTUP = 0x10;

        /// <summary>
        /// Milliseconds waited where a routine's name says Short, Sleep and Delay.
        /// </summary>
        private const int ShortWait = 100;
        private const int SleepWait = 300;
        private const int DelayWait = 500;

        public static void PasteJsonContent(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Paste(ClipboardWriter.SetClipboardUtf8WithText(ClipboardConverter.ConvertToJsonItems(content), Text(content)), type);
        }

        public static void PasteAfterSleep(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Thread.Sleep(SleepWait);
            Paste(ClipboardWriter.SetClipboardUnicode(ClipboardConverter.ConvertToUnicodeText(content)), type);
        }

        public static void PasteAfterSleepFocus(int windowId, string content, sendType type, FileType fileType)
        {
            Thread.Sleep(SleepWait);
            Focus(windowId);
            Paste(ClipboardWriter.SetClipboardUtf8WithText(ClipboardConverter.ConvertToHtmlWithImageUrls(content), Text(content)), type);
        }

        public static void PasteAfterFocusDelay(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Thread.Sleep(DelayWait);
            Paste(ClipboardWriter.SetClipboardDefaultEncoding(ClipboardConverter.ConvertToTextWithLineBreaks(content), Text(content)), type);
        }

        public static void PasteAfterBottomClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 1, 0, -40);
            Paste(ClipboardWriter.SetClipboardUnicode(ClipboardConverter.ConvertToPlainTextFormat(content)), type);
        }

        public static void PasteAfterBottomClickDelay(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 1, 0, -40);
            Thread.Sleep(DelayWait);
            Paste(ClipboardWriter.SetClipboardUtf8WithText(ClipboardConverter.ConvertToHtmlFragment(content), Text(content)), type);
        }

        public static void PasteAtLowerClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.8);
            Paste(ClipboardWriter.SetClipboardDefaultEncoding(ClipboardConverter.ConvertToUrlEncodedImages(content), Text(content)), type);
        }

        /// <summary>
        /// Clicks a fixed distance in from the window's bottom-left corner.
        /// </summary>
        public static void PasteAtOffsetClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0, 1, 120, -60);
            Paste(ClipboardWriter.SetClipboardUtf8(ClipboardConverter.ConvertToEmbeddedImages(content)), type);
        }

        public static void PasteAfterCenterClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.5);
            Paste(ClipboardWriter.SetClipboardDefaultEncoding(ClipboardConverter.ConvertToTextWithImageTags(content)), type);
        }

        public static void PasteAfterCenterClickDelay(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.5);
            Thread.Sleep(DelayWait);
            PasteText(Text(content), type);
        }

        public static void PasteAfterCenterClickShort(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.5);
            Thread.Sleep(ShortWait);
            PasteText(ClipboardJsonConverter.ParseTextEmojiAndImage(content).text, type);
        }

        public static void PasteWithShortSleeps(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Thread.Sleep(ShortWait);
            ClipboardWriter.SetClipboardText(Text(content));
            Thread.Sleep(ShortWait);
            Paste(true, type);
        }

        public static void PasteTextFocus(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            PasteText(Text(content), type);
        }

        /// <summary>
        /// Pastes into whatever control of the window has the focus, the emoji codes kept in the
        /// text.
        /// </summary>
        public static void PasteTextAtFocusAlt(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            PasteText(ClipboardJsonConverter.ParseTextEmojiAndImage(content).text, type);
        }

        /// <summary>
        /// A reply without images is pasted as text; one with images goes on the clipboard as raw
        /// HTML under the application's own format.
        /// </summary>
        public static void PasteTextOrCopyFlag(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            if (ClipboardJsonConverter.ExtractImagesFromJson(content) == "")
            {
                PasteText(Text(content), type);
                return;
            }
            ClipboardHelper.CopyRawData(ClipboardConverter.ConvertToMarkdown(content).data);
            Paste(true, type);
        }

        public static void PasteToFirstChildWindow(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(FirstChild(windowId), 0.5, 0.5);
            PasteText(Text(content), type);
        }

        public static void PasteTextAndImageToChild(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(FirstChild(windowId), 0.5, 0.5);
            PasteItems(content, type, false, false);
        }

        public static void PasteItemsWithClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.8);
            PasteItems(content, type, false, false);
        }

        public static void PasteItemsWithRightClick(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Click(windowId, 0.5, 0.8, 0, 0, true);
            PasteItems(content, type, false, false);
        }

        public static void PasteItemsWithEnterEach(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            PasteItems(content, type, true, false);
        }

        public static void PasteWithFallbackImage(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            PasteItems(content, type, false, true);
        }

        public static void PasteHtmlWithImageUrls(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Paste(ClipboardWriter.SetClipboardUtf8(ClipboardConverter.ConvertToHtmlWithImageUrls(content)), type);
        }

        public static void PasteHtmlData(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            Paste(ClipboardWriter.SetClipboardUtf8WithText(ClipboardConverter.ConvertToHtmlData(content), Text(content)), type);
        }

        public static void Knock(int windowId, string content, sendType type, FileType fileType)
        {
            Focus(windowId);
            ClipboardHelper.CopyHtml(Text(content));
            Paste(true, type);
        }

        private static string Text(string content)
        {
            return ClipboardJsonConverter.ExtractTextFromJson(content);
        }

        private static void Focus(int windowId)
        {
            NativeMethods.SetForegroundWindow(windowId);
        }

        /// <summary>
        /// Clicks at the point that lies the fractions x and y across the window, moved by dx and
        /// dy pixels.
        /// </summary>
        private static void Click(int windowId, double x, double y, int dx = 0, int dy = 0, bool right = false)
        {
            FindWindow.Utility.WindowRect rect = new FindWindow.Utility.WindowRect();
            NativeMethods.GetWindowRect(windowId, ref rect);
            NativeMethods.SetCursorPos(rect.left + (int)((rect.right - rect.left) * x) + dx, rect.top + (int)((rect.bottom - rect.top) * y) + dy);
            NativeMethods.mouse_event(right ? MOUSEEVENTF_RIGHTDOWN : MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
            NativeMethods.mouse_event(right ? MOUSEEVENTF_RIGHTUP : MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
        }

        /// <summary>
        /// Gives the window's first child window, or the window itself when it has none.
        /// </summary>
        private static int FirstChild(int windowId)
        {
            int child = windowId;
            NativeMethods.EnumChildWindows(windowId, (hWnd, lParam) =>
            {
                child = hWnd;
                return false;
            }, 0);
            return child;
        }

        /// <summary>
        /// Presses the keys down in order and lets them go in reverse order.
        /// </summary>
        private static void Press(params byte[] keys)
        {
            foreach (byte key in keys)
            {
                NativeMethods.keybd_event(key, 0, 0, 0);
            }
            for (int i = keys.Length - 1; i >= 0; i--)
            {
                NativeMethods.keybd_event(keys[i], 0, KEYEVENTF_KEYUP, 0);
            }
        }

        /// <summary>
        /// Pastes what was written, then sends it when type says so. Nothing is pressed when the
        /// write failed, so a busy clipboard's old contents are never pasted.
        /// </summary>
        private static void Paste(bool written, sendType type)
        {
            if (!written)
            {
                return;
            }
            Press(VK_CONTROL, VK_V);
            if (type == sendType.send)
            {
                Press(VK_RETURN);
            }
        }

        private static void PasteText(string text, sendType type)
        {
            ClipboardWriter.SetClipboardText(text);
            Paste(true, type);
        }

        /// <summary>
        /// Pastes each text and image item on its own, an image from its file. With enterEach,
        /// sending presses Enter after each item instead of once at the end. With fileFallback,
        /// a file that cannot be loaded as an image is copied as a file drop list.
        /// </summary>
        private static void PasteItems(string content, sendType type, bool enterEach, bool fileFallback)
        {
            foreach (ClipboardItem item in JsonConvert.DeserializeObject<List<ClipboardItem>>(ClipboardConverter.ConvertToJsonItems(content).data))
            {
                if (item.Type == 0)
                {
                    ClipboardWriter.SetClipboardText(item.Value);
                }
                else
                {
                    // The image, once loaded, takes the drop list's place on the clipboard.
                    if (fileFallback)
                    {
                        ClipboardHelper.CopyFileDropList(item.Value);
                    }
                    ClipboardHelper.CopyImageFromFile(item.Value);
                }
                Paste(true, enterEach ? type : sendType.paste);
            }
            if (!enterEach && type == sendType.send)
            {
                Press(VK_RETURN);
            }
        }
    }
}
