/*
 * Tests MessageSender.SendMessage against a desktop of three windows. A reply sent to a matched
 * window brings that window to the foreground and puts the UTF-16 bytes of its ClipboardConverter
 * conversion on the clipboard. An unknown handle, or a window that matches but is not followed,
 * gets nothing. A JSON error in one send does not affect the next, and with the last argument true
 * the earlier clipboard text is back afterwards.
 */
using System.IO;
using System.Text;
using System.Windows.Forms;
using App.ClipboardConversion;
using ChatMessaging;
using FindWindow;
using Newtonsoft.Json;
using WindowInterop;
using Xunit;

namespace App.Tests
{
    public class MessageSenderTests
    {
        private const string Reply = "[{\"type\":\"text\",\"value\":\"hello\"},{\"type\":\"image\",\"value\":\"ab12345\"}]";

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from this desktop with
        /// "old" on the clipboard.
        /// </summary>
        public MessageSenderTests()
        {
            Desktop.Use(
                Desktop.Window(1002, "[2798]", "[2764]"),
                Desktop.Window(1003, "Chat", "[3156]"),
                Desktop.Window(1004, "Other", "Other"));
            Clipboard.SetText("old");
        }

        [Fact]
        public void AReplyIsPastedIntoTheWindowWithItsApplicationsRoutine()
        {
            MessageSender.SendMessage(1003, Reply, sendType.send, false);

            Assert.Equal(1003, NativeMethods.GetForegroundWindow());
            // The clipboard bytes must equal ConvertToUnicodeText's data encoded as UTF-16, which
            // ties the send path to that converter.
            Assert.Equal(Encoding.Unicode.GetBytes(ClipboardConverter.ConvertToUnicodeText(Reply).data), ((MemoryStream)Clipboard.GetData("WCIitemData")).ToArray());
        }

        [Fact]
        public void ASendThatFailsDoesNotStopTheNextOne()
        {
            // The truncated JSON throws out of SendMessage; the next call must still succeed, so
            // nothing left over from the failed call may stop it.
            Assert.ThrowsAny<JsonException>(() => MessageSender.SendMessage(1003, "[{\"type\":", sendType.send, false));
            MessageSender.SendMessage(1003, Reply, sendType.send, false);

            Assert.NotNull(Clipboard.GetData("WCIitemData"));
        }

        [Fact]
        public void NothingIsSentToAWindowThatMatchesNothingOrIsNotFollowed()
        {
            // Window 1004 is put in front first, so the check can show that neither send took the
            // foreground.
            NativeMethods.SetForegroundWindow(1004);

            MessageSender.SendMessage(9999, Reply, sendType.send, false);
            // Handle 1002 has the class and caption that the matcher tests resolve to QQ with a
            // follow handle of -1.
            MessageSender.SendMessage(1002, Reply, sendType.send, true);

            Assert.Equal(1004, NativeMethods.GetForegroundWindow());
            Assert.Equal("old", Clipboard.GetText());
        }

        [Fact]
        public void TheOldClipboardTextIsPutBackAfterTheSend()
        {
            MessageSender.SendMessage(1003, Reply, sendType.send, true);

            Assert.Equal(1003, NativeMethods.GetForegroundWindow());
            Assert.Equal("old", Clipboard.GetText());
        }
    }
}
