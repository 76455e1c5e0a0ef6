/*
 * Puts data on the Windows clipboard through Windows Forms, first asking NativeValueProvider for a
 * value that blocks the write when it is positive. The form-based writers differ in how form.data
 * becomes bytes: UTF-8, Encoding.Default or UTF-16. Those bytes are wrapped in a MemoryStream
 * under the format name in form.format, and some writers also add the optional text as Text and
 * UnicodeText. NotifyIfClipboardBusy is the shared gate: it shows a notification and returns true,
 * and the writer then returns false. SetClipboardText checks the same value but stays silent.
 */
using NativeHelpers;
using Newtonsoft.Json;
using NotificationUtilities;
using Notifications.Wpf;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using WindowFinding;

namespace ClipboardWriting
{
    internal class ClipboardWriter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetClipboardUtf8WithText(FindWindow.Utility.DataClipboardForm form, string text = "")
        {
            // The check comes before any other work, so a blocked write leaves the current
            // clipboard contents untouched and returns false.
            if (NotifyIfClipboardBusy())
                return false;

            try
            {
                if (form == null || form.data == null)
                {
                    return false;
                }

                // UTF-8 byte counts differ from character counts: "A" is one byte and "é" is two.
                // That is why the stream is sized by bytes.Length and not by form.data.Length.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(form.data);
                MemoryStream stream = new MemoryStream(bytes.Length);
                stream.Write(bytes, 0, bytes.Length);

                DataObject data = new DataObject();
                // Write text matching the image to make it easier to view in other software (such as QQ)
                if (text != null && text != "")
                {
                    // Both plain formats get the same string, so a reader asking for either one
                    // finds it. Null or empty text adds neither.
                    data.SetData(System.Windows.Forms.DataFormats.Text, text);
                    data.SetData(System.Windows.Forms.DataFormats.UnicodeText, text);
                }
                // All formats sit in one DataObject, so a single clipboard write places them
                // together.
                data.SetData(form.format, stream);

                // With copy set to true, the data stays on the clipboard after the process exits.
                // The call makes up to 5 attempts, 200 ms apart, while another process holds the
                // clipboard. If every attempt fails it throws, and the catches below turn that
                // into false.
                Clipboard.SetDataObject(data, true, 5, 200);
                return true;
            }
            catch (NullReferenceException)
            {
                // Every exception type ends in false, so callers can tell success from failure but
                // not the cause.
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (System.Text.EncoderFallbackException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetClipboardUtf8(FindWindow.Utility.DataClipboardForm form, string text = "")
        {
            if (NotifyIfClipboardBusy())
                return false;

            try
            {
                if (form == null || form.data == null)
                {
                    return false;
                }

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(form.data);
                MemoryStream stream = new MemoryStream(bytes.Length);
                stream.Write(bytes, 0, bytes.Length);

                DataObject data = new DataObject();
                // Only the UTF-8 custom format is placed on the clipboard; no Text or UnicodeText
                // entries are added.
                data.SetData(form.format, stream);

                Clipboard.SetDataObject(data, true, 5, 200);

                return true;
            }
            catch (NullReferenceException)
            {
                return false;
            }
            catch (ArgumentNullException)
            {
                return false;
            }
            catch (System.Text.EncoderFallbackException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetClipboardDefaultEncoding(FindWindow.Utility.DataClipboardForm form, string text = "")
        {
            if (NotifyIfClipboardBusy())
                return false;

            if (form == null || form.data == null)
            {
                return false;
            }

            // On .NET Framework, Encoding.Default is the system ANSI code page, so the bytes
            // depend on the machine's locale. Encoding happens before the try, so only the
            // DataObject and clipboard steps fall under the catch.
            byte[] bytes = System.Text.Encoding.Default.GetBytes(form.data);
            MemoryStream stream = new MemoryStream(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);

            try
            {
                DataObject data = new DataObject();
                // Write text matching the image to make it easier to view in other software (such as QQ)
                if (text != null && text != "")
                {
                    data.SetData(System.Windows.Forms.DataFormats.Text, text);
                    data.SetData(System.Windows.Forms.DataFormats.UnicodeText, text);
                }
                data.SetData(form.format, stream);

                Clipboard.SetDataObject(data, true, 5, 200);
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetClipboardUnicode(FindWindow.Utility.DataClipboardForm form, string text = "")
        {
            if (NotifyIfClipboardBusy())
                return false;

            if (form == null || form.data == null)
            {
                return false;
            }

            // Encoding.Unicode is UTF-16 little-endian, and GetBytes adds no byte order mark, so
            // "AB" becomes 4 bytes.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(form.data);
            MemoryStream stream = new MemoryStream(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);

            try
            {
                DataObject data = new DataObject();
                // Write text matching the image to make it easier to view in other software (such as QQ)
                if (text != null && text != "")
                {
                    data.SetData(System.Windows.Forms.DataFormats.Text, text);
                    data.SetData(System.Windows.Forms.DataFormats.UnicodeText, text);
                }
                data.SetData(form.format, stream);

                Clipboard.SetDataObject(data, true, 5, 200);
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetClipboardText(string text)
        {

            // Uses the same gate as NotifyIfClipboardBusy, but returns without showing a
            // notification.
            if (NativeValueProvider.GetOpenClipboardWindow() > 0)
            {
                return;
            }

            try
            {
                // Null or empty text writes nothing and leaves the clipboard as it was. Only
                // UnicodeText is set, not Text.
                if (text != null && text != "")
                {
                    DataObject data = new DataObject();
                    data.SetData(System.Windows.Forms.DataFormats.UnicodeText, text);
                    Clipboard.SetDataObject(data, true, 5, 200);
                }
            }
            catch
            {

            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static MemoryStream CreateStream(byte[] bytes)
        {
            // Copies the bytes into a new stream sized to fit them, and after Write the position
            // is at the end.
            MemoryStream stream = new MemoryStream(bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            return stream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NotifyIfClipboardBusy()
        {
            // A positive value blocks the write and is also passed to WindowFinder to build the
            // message. Zero or a negative value lets the write go ahead.
            int clipboardOwner = NativeValueProvider.GetOpenClipboardWindow();
            if (clipboardOwner > 0)
            {
                // The message puts table strings around the results of GetWindowTitle and
                // GetWindowClassName. The notification is of the Information type, and 5 is passed
                // through to ShowNotification.
                NotificationHelper.ShowNotification(Resources2.StringTable.PxGSRWnSo8(5632), Resources2.StringTable.PxGSRWnSo8(5640) + WindowFinder.GetWindowTitle(clipboardOwner) + Resources2.StringTable.PxGSRWnSo8(5688) + WindowFinder.GetWindowClassName(clipboardOwner), NotificationType.Information, 5, null);
                return true;
            }
            return false;
        }
    }
}
