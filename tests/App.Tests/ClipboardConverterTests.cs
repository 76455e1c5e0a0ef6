using System.Diagnostics;
using System.IO;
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
        [InlineData("ConvertToTextWithImageTags", "UnicodeText", true, null)]
        [InlineData("ConvertToTextWithLineBreaks", "HTML Format", true, null)]
        public void EachFormatHoldsTheReplysTextImageAndEmoji(string converter, string format, bool takesImagePath, string emoji)
        {
            DataClipboardForm form = Convert(converter, Reply);

            Assert.Equal(format, form.format);
            Assert.Contains("hello", form.data);
            Assert.Contains("世界", form.data);
            string imagePath = AppPaths2.BaseDirectory + "ab12\\345";
            if (takesImagePath)
            {
                Assert.Contains(converter == "ConvertToJsonItems" ? JsonConvert.ToString(imagePath).Trim('"') : imagePath, form.data);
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
            string data = ClipboardConverter.ConvertToTextWithImageTags("[{\"type\":\"image\",\"value\":\"xy98765\"},{\"type\":\"image\",\"value\":\"d\\\\ir5\"},{\"type\":\"image\",\"value\":\"abc\"}]").data;

            Assert.Contains(AppPaths2.BaseDirectory + "xy98\\765\"", data);
            Assert.Contains(AppPaths2.BaseDirectory + "d\\ir5\"", data);
            Assert.Contains(AppPaths2.BaseDirectory + "abc\"", data);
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
            string cached = AppPaths2.ProcessDirPathEighth + "2.png";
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

                Assert.Contains("<!--EndFragment--><img src = 'data:image/png;base64,AAAA' ><br />", data);
                Assert.DoesNotContain("tst", data);
            }
            finally
            {
                File.Delete(cached);
            }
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
