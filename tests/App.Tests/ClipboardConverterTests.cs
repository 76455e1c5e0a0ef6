using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using App.ClipboardConversion;
using App.Startup;
using ClipboardJsonHelpers;
using FindWindow.Utility;
using Newtonsoft.Json;
using Xunit;

namespace App.Tests
{
    public class ClipboardConverterTests
    {
        private const string Reply = "[{\"type\":\"text\",\"value\":\"hello\"},{\"type\":\"text\",\"value\":\"世界\"},{\"type\":\"image\",\"value\":\"ab12345\"},{\"type\":\"emoji\",\"value\":\"[微笑]\"}]";

        private static DataClipboardForm Convert(string converter, string json)
        {
            return (DataClipboardForm)typeof(ClipboardConverter).GetMethod(converter).Invoke(null, new object[] { json });
        }

        [Theory]
        [InlineData("ConvertToHtmlFragment", "TEXT", true, "[微笑]")]
        [InlineData("ConvertToMarkdown", "TEXT", true, "14")]
        [InlineData("ConvertToPlainTextFormat", "UnicodeText", true, "[微笑]")]
        [InlineData("ConvertToUnicodeText", "WCIitemData", true, null)]
        [InlineData("ConvertToEmbeddedImages", "HTML Format", true, null)]
        [InlineData("ConvertToJsonItems", "WCIitemData", true, null)]
        [InlineData("ConvertToHtmlData", "System.String", true, null)]
        [InlineData("ConvertToHtmlWithImageUrls", "HTML Format", false, null)]
        [InlineData("ConvertToUrlEncodedImages", "Rich Text Format", true, null)]
        [InlineData("ConvertToTextWithImageTags", "Rich Text Format", true, null)]
        [InlineData("ConvertToTextWithLineBreaks", "Rich Text Format", true, null)]
        public void EachFormatHoldsTheReplysTextImageAndEmoji(string converter, string format, bool takesImagePath, string emoji)
        {
            DataClipboardForm form = Convert(converter, Reply);

            Assert.Equal(format, form.format);
            Assert.Contains("hello", form.data);
            Assert.Contains("世界", form.data);
            string imagePath = AppPaths.BaseDirectory + "ab12\\345";
            if (takesImagePath)
            {
                // JSON and RTF both double a backslash.
                Assert.Contains(converter == "ConvertToJsonItems" || format == "Rich Text Format" ? imagePath.Replace("\\", "\\\\") : imagePath, form.data);
            }
            foreach (Match source in Regex.Matches(form.data, "src ?= ?['\"](file://)?([^'\"]*)"))
            {
                Assert.True(source.Groups[2].Value.StartsWith(AppPaths.BaseDirectory) || source.Groups[2].Value.StartsWith(AppPaths.EmojiCacheDirectory), source.Value);
            }
            if (emoji != null)
            {
                Assert.Contains(emoji, form.data);
            }
            else
            {
                Assert.DoesNotContain("[微笑]", form.data);
            }
        }

        [Fact]
        public void ImagePathsGetABackslashBeforeTheirLastThreeCharactersUnlessTheyHaveOne()
        {
            string data = ClipboardConverter.ConvertToPlainTextFormat("[{\"type\":\"image\",\"value\":\"xy98765\"},{\"type\":\"image\",\"value\":\"d\\\\ir5\"},{\"type\":\"image\",\"value\":\"abc\"}]").data;

            Assert.Contains(AppPaths.BaseDirectory + "xy98\\765\"", data);
            Assert.Contains(AppPaths.BaseDirectory + "d\\ir5\"", data);
            Assert.Contains(AppPaths.BaseDirectory + "abc\"", data);
        }

        [Fact]
        public void AnEmojiTheTableLacksIsLeftOut()
        {
            Assert.Equal("<html><body>14</body></html>", ClipboardConverter.ConvertToMarkdown("[{\"type\":\"emoji\",\"value\":\"[微笑]\"},{\"type\":\"emoji\",\"value\":\"[none]\"}]").data);
            Assert.Null(ClipboardConverter.ConvertToHtmlFragment("[{\"type\":\"emoji\",\"value\":\"[none]\"}]"));
        }

        [Fact]
        public void AnEmojiImageIsCopiedIntoTheCacheOnceAndThenReused()
        {
            string cached = AppPaths.EmojiCacheDirectory + "2.png";
            if (File.Exists(cached))
            {
                File.Delete(cached);
            }
            string reply = "[{\"type\":\"emoji\",\"value\":\"[色]\"}]";

            Assert.Contains(cached, ClipboardConverter.ConvertToHtmlFragment(reply).data);
            Assert.Equal(File.ReadAllBytes(Resources.ResourceTable.GetPath("[色]")), File.ReadAllBytes(cached));

            File.WriteAllText(cached, "kept");
            ClipboardConverter.ConvertToHtmlFragment(reply);
            Assert.Equal("kept", File.ReadAllText(cached));
        }

        [Fact]
        public void AnImageUrlIsReadFromItsCachedFileAndLeftOutWhenTheFileIsMissing()
        {
            string cacheFolder = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "ImageCache");
            string cached = Path.Combine(cacheFolder, "tst\\001");
            Directory.CreateDirectory(cacheFolder);
            File.WriteAllText(cached, "data:image/png;base64,AAAA");
            try
            {
                string data = ClipboardConverter.ConvertToHtmlWithImageUrls("[{\"type\":\"image\",\"value\":\"tst001\"},{\"type\":\"image\",\"value\":\"tst002\"}]").data;

                Assert.Contains("<!--StartFragment--><img src = 'data:image/png;base64,AAAA' ><br /><!--EndFragment-->", data);
                Assert.DoesNotContain("tst", data);
            }
            finally
            {
                File.Delete(cached);
            }
        }

        [Theory]
        [InlineData("ConvertToEmbeddedImages", "<a>", "世界")]
        [InlineData("ConvertToHtmlWithImageUrls", "<html>", "世界<br />")]
        public void TheHtmlHeaderHoldsTheUtf8ByteOffsetsOfTheHtmlAndTheFragment(string converter, string html, string fragment)
        {
            string data = Convert(converter, "[{\"type\":\"text\",\"value\":\"世界\"}]").data;
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            int start = Offset(data, "StartFragment");

            Assert.Equal(html, Encoding.UTF8.GetString(bytes, Offset(data, "StartHTML"), html.Length));
            Assert.Equal(bytes.Length, Offset(data, "EndHTML"));
            Assert.Equal(fragment, Encoding.UTF8.GetString(bytes, start, Offset(data, "EndFragment") - start));
        }

        private static int Offset(string data, string name)
        {
            return int.Parse(Regex.Match(data, name + @":(\d{8})").Groups[1].Value);
        }

        [Theory]
        [InlineData("ConvertToUrlEncodedImages")]
        [InlineData("ConvertToTextWithImageTags")]
        [InlineData("ConvertToTextWithLineBreaks")]
        public void EachRtfFormatIsOneClosedDocument(string converter)
        {
            string data = Convert(converter, "[{\"type\":\"image\",\"value\":\"ab12345\"},{\"type\":\"text\",\"value\":\"a\\rb\"},{\"type\":\"image\",\"value\":\"cd67890\"}]").data;

            Assert.StartsWith("{\\rtf1", data);
            Assert.Contains("a\\line b", data);
            int depth = 0;
            for (int i = 0; i < data.Length; i++)
            {
                depth += data[i] == '{' ? 1 : data[i] == '}' ? -1 : 0;
                Assert.True(depth > 0 || i == data.Length - 1, "closed at " + i);
            }
            Assert.Equal(0, depth);
        }

        [Fact]
        public void AJsonNullGivesNoListAndMalformedJsonThrows()
        {
            Assert.Null(ClipboardJsonConverter.DeserializeFormatList("null"));
            Assert.Throws<System.NullReferenceException>(() => ClipboardConverter.ConvertToMarkdown("null"));
            Assert.ThrowsAny<JsonException>(() => ClipboardConverter.ConvertToMarkdown("[{\"type\":"));
        }
    }
}
