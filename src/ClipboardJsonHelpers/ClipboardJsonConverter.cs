/*
 * Turns a clipboard item list, given either as JSON or already deserialized, into plain strings.
 * Text values are joined with nothing between them, and each image value is followed by the
 * PxGSRWnSo8(2592) string. Every method makes one pass in stored order, so items of each kind keep
 * their relative order. The JSON variants first deserialize into JsonFormatList with
 * Newtonsoft.Json and then run the same loop as their list counterparts. The Parse variants fill
 * both fields of a JsonFormatTextOrImage in that single pass. Emoji items count as text only in
 * ParseTextEmojiAndImage and ExtractTextAndEmoji, and every other type is ignored.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.CompilerServices;

namespace ClipboardJsonHelpers
{
    internal class ClipboardJsonConverter
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractImagesFromJson(string json)
        {
            // The input must be a JSON array of type/value objects. Malformed JSON throws from
            // Newtonsoft, and a JSON null gives a null list, which makes the foreach throw
            // NullReferenceException.
            FindWindow.Utility.JsonFormatList list = JsonConvert.DeserializeObject<FindWindow.Utility.JsonFormatList>(json);

            string images = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    // Because the PxGSRWnSo8(2592) string follows every image value, the result
                    // ends with it whenever an image exists. An empty list, or one with no images,
                    // returns an empty string.
                    images = images + item.value + Resources2.StringTable.PxGSRWnSo8(2592);
                }
            }

            return images;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractImages(FindWindow.Utility.JsonFormatList list)
        {
            string images = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    images = images + item.value + Resources2.StringTable.PxGSRWnSo8(2592);
                }
            }

            return images;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractTextFromJson(string json)
        {
            FindWindow.Utility.JsonFormatList list = JsonConvert.DeserializeObject<FindWindow.Utility.JsonFormatList>(json);

            string text = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    // Text values are joined with no separator, so items text "ab", image p, text
                    // "c" give "abc".
                    text += item.value;
                }
            }

            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FindWindow.Utility.JsonFormatTextOrImage ParseTextAndImage(string json)
        {
            FindWindow.Utility.JsonFormatTextOrImage result = new FindWindow.Utility.JsonFormatTextOrImage();
            FindWindow.Utility.JsonFormatList list = JsonConvert.DeserializeObject<FindWindow.Utility.JsonFormatList>(json);

            string text = "";
            string images = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    text += item.value;
                }

                if (item.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    images = images + item.value + Resources2.StringTable.PxGSRWnSo8(2592);
                }
            }

            result.text = text;
            // The replacement runs after the loop and only on the image string, so it also reaches
            // the strings appended after each value. Example: text "a", image p1, text "b" give
            // text "ab" and image p1 plus the 2592 string, before the replacement.
            result.image = images.Replace(Resources2.StringTable.PxGSRWnSo8(5624), Resources2.StringTable.PxGSRWnSo8(2592));

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FindWindow.Utility.JsonFormatTextOrImage ParseTextEmojiAndImage(string json)
        {
            FindWindow.Utility.JsonFormatTextOrImage result = new FindWindow.Utility.JsonFormatTextOrImage();
            FindWindow.Utility.JsonFormatList list = JsonConvert.DeserializeObject<FindWindow.Utility.JsonFormatList>(json);

            // text content
            string text = "";
            // image path
            string images = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    text += item.value;
                }

                if (item.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    images = images + item.value + Resources2.StringTable.PxGSRWnSo8(2592);
                }
                // Emoji values go into the same buffer as text, in list order, so text "hi", emoji
                // e, text "!" give "hi" + e + "!".
                if (item.type == FindWindow.Utility.ClipboardFormatType.emoji)
                {
                    text += item.value;
                }
            }

            result.text = text;
            result.image = images.Replace(Resources2.StringTable.PxGSRWnSo8(5624), Resources2.StringTable.PxGSRWnSo8(2592));

            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractText(FindWindow.Utility.JsonFormatList list)
        {
            string text = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    text += item.value;
                }
            }

            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtractTextAndEmoji(FindWindow.Utility.JsonFormatList list)
        {
            string text = "";
            foreach (FindWindow.Utility.JsonFormatItem item in list)
            {
                if (item.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    text += item.value;
                }
                if (item.type == FindWindow.Utility.ClipboardFormatType.emoji)
                {
                    text += item.value;
                }
            }

            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static FindWindow.Utility.JsonFormatList DeserializeFormatList(string json)
        {
            // Returns whatever Newtonsoft produces without checking it, including null for a JSON
            // null.
            return JsonConvert.DeserializeObject<FindWindow.Utility.JsonFormatList>(json);
        }
    }
}
