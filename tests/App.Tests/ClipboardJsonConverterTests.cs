/*
 * Checks the converters that take a chat reply, given as a JSON array of type/value items, both
 * straight from the JSON string and from a list deserialized once. The text extractors join text
 * values in order and drop images. The emoji variant also keeps emoji values where they stand, and
 * the image extractors build one string from the image values.
 */
using ClipboardJsonHelpers;
using FindWindow.Utility;
using Xunit;

namespace App.Tests
{
    public class ClipboardJsonConverterTests
    {
        [Fact]
        public void TheExtractorsGiveTheTextTheTextWithEmojiAndTheImageList()
        {
            string reply = "[{\"type\":\"text\",\"value\":\"hi \"},{\"type\":\"image\",\"value\":\"p1\"},{\"type\":\"emoji\",\"value\":\"[色]\"},{\"type\":\"text\",\"value\":\"there\"},{\"type\":\"image\",\"value\":\"p2[5624]\"}]";
            JsonFormatList list = ClipboardJsonConverter.DeserializeFormatList(reply);

            // Text values are joined with no separator, so "hi " and "there" give "hi there"; the
            // emoji item between them is left out.
            Assert.Equal("hi there", ClipboardJsonConverter.ExtractTextFromJson(reply));
            Assert.Equal("hi there", ClipboardJsonConverter.ExtractText(list));
            // Here the emoji value "[色]" stays between the two text values, in its original
            // position.
            Assert.Equal("hi [色]there", ClipboardJsonConverter.ExtractTextAndEmoji(list));
            Assert.Equal("p1[2592]p2[5624][2592]", ClipboardJsonConverter.ExtractImagesFromJson(reply));
            Assert.Equal("p1[2592]p2[5624][2592]", ClipboardJsonConverter.ExtractImages(list));

            // Both parts come back in one object. The image string asserted here differs from the
            // ExtractImages result in how the second value appears, so the two paths do not give
            // interchangeable image strings.
            JsonFormatTextOrImage parsed = ClipboardJsonConverter.ParseTextAndImage(reply);
            Assert.Equal("hi there", parsed.text);
            Assert.Equal("p1[2592]p2[2592][2592]", parsed.image);
            parsed = ClipboardJsonConverter.ParseTextEmojiAndImage(reply);
            Assert.Equal("hi [色]there", parsed.text);
            Assert.Equal("p1[2592]p2[2592][2592]", parsed.image);
        }
    }
}
