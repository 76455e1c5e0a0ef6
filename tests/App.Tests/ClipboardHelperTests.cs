/*
 * Exercises the clipboard helpers through the real Windows Forms clipboard. The first test saves a
 * small PNG to the temp folder, then copies it as a file drop list and as an image, copies HTML
 * and a raw string, and reads each one back right after its copy. The second test checks that the
 * HTML wrapper's header offsets are byte offsets into the wrapped text's UTF-8 encoding, not
 * character offsets.
 */
using System.Drawing;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ClipboardHelpers;
using Xunit;

namespace App.Tests
{
    public class ClipboardHelperTests
    {
        [Fact]
        public void TheHelpersCopyAFileAnImageHtmlAndRawData()
        {
            string imagePath = Path.Combine(Path.GetTempPath(), "app-tests-image.png");
            // A 3 by 2 bitmap is enough to produce a real image file on disk; the using block
            // disposes the GDI+ bitmap once it is saved.
            using (Bitmap bitmap = new Bitmap(3, 2))
            {
                bitmap.Save(imagePath);
            }

            ClipboardHelper.CopyFileDropList(imagePath);
            Assert.Equal(new[] { imagePath }, Clipboard.GetFileDropList().Cast<string>());

            ClipboardHelper.CopyImageFromFile(imagePath);
            Assert.True(Clipboard.ContainsImage());

            ClipboardHelper.CopyHtml("<b>世界[1552]</b>");
            Assert.Contains("[7590]<b>世界[1546]</b>", Clipboard.GetText(TextDataFormat.Html));

            ClipboardHelper.CopyRawData("value");
            Assert.Equal("[570][98]value[666]", Encoding.Default.GetString(((MemoryStream)Clipboard.GetData("[7646]")).ToArray()));

            // The extension comes back with its leading dot.
            Assert.Equal(".png", ClipboardHelper.GetFileExtension(imagePath));
        }

        [Theory]
        [InlineData("héllo 世界😀", "héllo 世界😀")]
        [InlineData("[5374] lang='zh'>[5404]>世界é[5478]tail[5388]", "世界é")]
        [InlineData("é[5290]世界[5334]b", "世界")]
        public void TheHtmlHeaderHoldsTheFragmentsUtf8ByteOffsets(string html, string fragment)
        {
            string wrapped = ClipboardHelper.HtmlClipboardFormatter.WrapAsHtmlFragment(html);
            byte[] bytes = Encoding.UTF8.GetBytes(wrapped);

            // The header is read as four six-digit decimal groups. Group 2 must equal the UTF-8
            // byte length of the whole wrapped string, and groups 3 and 4 are the fragment's start
            // and end byte offsets; group 1 is not checked.
            Match header = Regex.Match(wrapped, @"^\[4860\](\d{6})(\d{6})(\d{6})(\d{6})");
            Assert.True(header.Success, wrapped);
            // For the fragment "世界", each character takes 3 UTF-8 bytes, so end minus start must
            // be 6 even though the string length is 2; character offsets would cut a character in
            // half.
            int start = int.Parse(header.Groups[3].Value);
            int end = int.Parse(header.Groups[4].Value);
            Assert.Equal(bytes.Length, int.Parse(header.Groups[2].Value));
            Assert.Equal(fragment, Encoding.UTF8.GetString(bytes, start, end - start));
            // The six bytes before start and the six bytes after end must equal the fixed text
            // given here, so both offsets land exactly on that text's edges.
            Assert.Equal("[5290]", Encoding.UTF8.GetString(bytes, start - 6, 6));
            Assert.Equal("[5334]", Encoding.UTF8.GetString(bytes, end, 6));
        }
    }
}
