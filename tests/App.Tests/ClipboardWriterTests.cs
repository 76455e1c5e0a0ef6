/*
 * Calls the four ClipboardWriter methods by name through reflection. Each method must store the
 * form's data under its format in the expected encoding, optionally with plain text beside it, and
 * must refuse a null form or a form without data. The second test makes the desktop report that
 * another window holds the clipboard. Then every writer returns false and prints that window's
 * caption and class, while SetClipboardText prints nothing and leaves the old text in place.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ClipboardWriting;
using FindWindow.Utility;
using Xunit;

namespace App.Tests
{
    public class ClipboardWriterTests
    {
        /// <summary>
        /// Finds a public ClipboardWriter method by name and invokes it with no target. An unknown
        /// name makes GetMethod return null, so the test fails with a NullReferenceException.
        /// </summary>
        private static bool Write(string writer, DataClipboardForm form, string text)
        {
            return (bool)typeof(ClipboardWriter).GetMethod(writer).Invoke(null, new object[] { form, text });
        }

        /// <summary>
        /// Data set under a custom format comes back as a MemoryStream. An absent format makes
        /// GetData return null, and ToArray then throws.
        /// </summary>
        private static byte[] ClipboardBytes(string format)
        {
            return ((MemoryStream)Clipboard.GetData(format)).ToArray();
        }

        [Theory]
        [InlineData("SetClipboardUtf8WithText", "utf-8", true)]
        [InlineData("SetClipboardUtf8", "utf-8", false)]
        [InlineData("SetClipboardDefaultEncoding", null, true)]
        [InlineData("SetClipboardUnicode", "utf-16", true)]
        public void EachWriterPutsItsPayloadOnTheClipboard(string writer, string encoding, bool withText)
        {
            // An empty desktop file has no clipboard line, so no other window holds the clipboard.
            Desktop.Use();
            DataClipboardForm form = new DataClipboardForm { format = "WCIitemData", data = "héllo 世界" };

            Assert.True(Write(writer, form, "plain"));

            // A null name in the data row means Encoding.Default. "utf-16" resolves to
            // little-endian UTF-16, the same bytes as Encoding.Unicode.
            Encoding expected = encoding == null ? Encoding.Default : Encoding.GetEncoding(encoding);
            Assert.Equal(expected.GetBytes(form.data), ClipboardBytes("WCIitemData"));
            // SetClipboardUtf8 writes no plain text, so GetText returns an empty string.
            Assert.Equal(withText ? "plain" : "", Clipboard.GetText());

            // Both a null form and a form whose data is null are refused with false.
            Assert.False(Write(writer, null, "plain"));
            Assert.False(Write(writer, new DataClipboardForm { format = "WCIitemData" }, "plain"));

            ClipboardWriter.SetClipboardText("only text");
            Assert.Equal("only text", Clipboard.GetText());
        }

        [Fact]
        public void WhileAnotherWindowHoldsTheClipboardEveryWriterRefusesAndNotifies()
        {
            // The "clipboard\t2001" line makes window 2001 the clipboard holder.
            Desktop.Use(Desktop.Window(2001, "Busy.Class", "Busy caption"), "clipboard\t2001");
            // The text is set before the console is redirected, so the final check can show that
            // no writer replaced it.
            Clipboard.SetText("old");
            DataClipboardForm form = new DataClipboardForm { format = "WCIitemData", data = "new" };
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                foreach (string writer in new[] { "SetClipboardUtf8WithText", "SetClipboardUtf8", "SetClipboardDefaultEncoding", "SetClipboardUnicode" })
                {
                    Assert.False(Write(writer, form, "new"));
                    Assert.Contains("[5632]: [5640]Busy caption[5688]Busy.Class", output.ToString());
                    // The output is cleared so that each writer has to print the notice on its
                    // own.
                    output.GetStringBuilder().Clear();
                }
                ClipboardWriter.SetClipboardText("new");
            }
            finally
            {
                // The console is restored in finally so that a failed assertion does not leave
                // later tests writing into this StringWriter.
                Console.SetOut(console);
            }

            Assert.Equal("", output.ToString());
            Assert.Equal("old", Clipboard.GetText());
        }
    }
}
