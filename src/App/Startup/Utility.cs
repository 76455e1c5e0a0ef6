/*
 * Converts a JSON-serialized list of clipboard pieces into several clipboard payloads, each
 * returned as a DataClipboardForm that pairs a format name with a data string. Every public
 * converter follows the same path: DeserializeFormatList parses the input, a loop appends a
 * template for each item according to its type, and the result is wrapped with a format label.
 * Image values go through pathFormat and are then prefixed with imageDirectory, which is read once
 * from AppPaths when the type is initialized. The converters share no mutable state and can be
 * called in any order. Only ConvertToHtmlFragment writes to disk, where it copies emoji images
 * into a cache folder.
 */
using System;
using System.Web;
using System.IO;
using System.Diagnostics;
using System.Text;
using Newtonsoft.Json;
using System.Collections.Generic;
using App.ClipboardModels;
using ClipboardJsonHelpers;
using FileUtilities;
using Resources;

namespace App.Startup
{
    /// <summary>
    /// Holds paths that are computed once, when the type is first used, and stay fixed for the life
    /// of the process.
    /// </summary>
    internal class AppPaths
    {
        /// <summary>
        /// Takes the directory of the running process's main module and appends a separator and
        /// the cache folder name, so it does not depend on the working directory.
        /// </summary>
        public static readonly string BaseDirectory = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "/ImageCache/";
        public static readonly string ImageFolder = "image/";
        /// <summary>
        /// The folder ConvertToHtmlFragment copies emoji images into, beside the assembly.
        /// </summary>
        public static readonly string EmojiCacheDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EmojiCache/");
        /// <summary>
        /// The settings file that keeps each application's on/off flag, beside the assembly.
        /// </summary>
        public static readonly string SettingsFileName = "WindowSign.config";
    }
}
namespace App.ClipboardConversion
{
    /// <summary>
    /// Each public method takes the same JSON text and returns a DataClipboardForm. Item types that
    /// a method does not handle are skipped without error.
    /// </summary>
    internal class ClipboardConverter
    {
        /// <summary>
        /// Copied from AppPaths.BaseDirectory at type initialization. Every image path in this
        /// class is this prefix plus the pathFormat result, for example the prefix plus 'ab12\345'
        /// for the value 'ab12345'.
        /// </summary>
        private static readonly string imageDirectory = App.Startup.AppPaths.BaseDirectory;

        public static FindWindow.Utility.DataClipboardForm ConvertToHtmlFragment(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            string textTemplate = "{0}";
            string imageTemplate = "<img src=\"{0}\"/>";
            string emojiTemplate = "<img src='{1}' style='height:{0}px;'>";
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += textTemplate.Replace("{0}", jsonFormatItem.value);
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    content += imageTemplate.Replace("{0}", imageDirectory + pathFormat(jsonFormatItem.value));
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.emoji)
                {
                    string emojiPath = ResourceTable.GetPath(jsonFormatItem.value);
                    // The cached copy is named by the entry's Offset() number with a .png
                    // extension under EmojiCacheDirectory, so each emoji maps to exactly one
                    // cached file.
                    string cachePath = App.Startup.AppPaths.EmojiCacheDirectory + ResourceTable.Find(jsonFormatItem.value)?.Offset().ToString() + ".png";
                    // Emoji whose source path is null or empty add nothing to the output.
                    if (emojiPath != null && emojiPath != "")
                    {
                        // The copy is made only when the cached file is missing, so repeated
                        // conversions reuse the earlier copy rather than copying again.
                        if (!File.Exists(cachePath))
                        {
                            FileHelper.TryCopyFile(emojiPath, cachePath, true);
                        }
                        content += emojiTemplate.Replace("{0}", jsonFormatItem.value).Replace("{1}", cachePath);
                    }
                }
            }
            // Unlike the other converters, this returns null when no item produced output, for
            // example an empty list or a list holding only emoji without a source path, so callers
            // must check for null.
            if (content != "")
            {
                return new FindWindow.Utility.DataClipboardForm
                {
                    format = "TEXT",
                    data = content
                };
            }
            return null;
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToMarkdown(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            string emojiTemplate = "{0}";
            string imageTemplate = "<img src=\"{0}\"/>";
            string textTemplate = "{0}";
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += textTemplate.Replace("{0}", jsonFormatItem.value);
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    content += imageTemplate.Replace("{0}", imageDirectory + pathFormat(jsonFormatItem.value));
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.emoji)
                {
                    // Only emoji found in ResourceTable contribute, and they are written as their
                    // Offset() number rather than as an image.
                    ResourceTable.Entry emojiItem = ResourceTable.Find(jsonFormatItem.value); if (emojiItem != null) content += emojiTemplate.Replace("{0}", emojiItem.Offset().ToString());
                }
            }
            // Always returns a result, wrapped in html and body tags even when nothing was
            // appended.
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "TEXT",
                data = "<html><body>"+content+"</body></html>"
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToPlainTextFormat(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            string imageTemplate = "<img src=\"{0}\"/>";
            // Text and emoji values each get one trailing space, so the items 'a' then 'b' produce
            // 'a b '.
            string textTemplate = "{0} ";
            // A string decoded from a one-byte array, appended once after all items.
            string terminator = Encoding.UTF8.GetString(new byte[]
            {
        0
            });
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += textTemplate.Replace("{0}", jsonFormatItem.value);
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    content += imageTemplate.Replace("{0}", imageDirectory + pathFormat(jsonFormatItem.value));
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.emoji)
                {
                    content += textTemplate.Replace("{0}", jsonFormatItem.value);
                }
            }
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "UnicodeText",
                data = content + terminator
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToUnicodeText(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            // Two fixed marker strings decoded from byte arrays bracket every image path. Text is
            // appended unchanged and emoji items are dropped.
            string imageStart = Encoding.Unicode.GetString(new byte[]
            {
        1,
        0,
        123,
        0
            });
            string imageEnd = Encoding.Unicode.GetString(new byte[]
            {
        125,
        0,
        1,
        0
            });
            // Appended once after all items to end the payload.
            string finishChar = Encoding.Unicode.GetString(new byte[2]);
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += jsonFormatItem.value;
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    // The order is opening marker, image directory, formatted value, then closing
                    // marker.
                    content = string.Concat(new string[]
                    {
                content,
                imageStart,
                        imageDirectory,
                pathFormat(jsonFormatItem.value),
                imageEnd
                    });
                }
            }
            content += finishChar;
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "WCIitemData",
                data = content
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToEmbeddedImages(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            // Header text whose zero offsets are filled in once the payload is built.
            string header = "Version:1.0\t\t\t\t\t\t\t\r\nStartHTML:00000000\t\t\t\t\t\t\t\r\nEndHTML:00000000\t\t\t\t\t\t\t\r\nStartFragment:00000000\t\t\t\t\t\t\t\r\nEndFragment:00000000\t\t\t\t\t\t\t\r\n<a><meta charset='utf-8'>";
            string imageTemplate = "<img src = '{0}' >";
            string textTemplate = "{0}";
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += textTemplate.Replace("{0}", jsonFormatItem.value);
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    content += imageTemplate.Replace("{0}", imageDirectory + pathFormat(jsonFormatItem.value));
                }
            }
            // Emoji items are skipped. Text is written raw, so any markup inside a text value
            // passes straight into the HTML.
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "HTML Format",
                data = FillHtmlOffsets(header + content + "<a>", header.Length, header.Length + content.Length)
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToJsonItems(string json)
        {
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            // A typed list is built instead of a string so that JsonConvert can produce the JSON
            // array, with indented formatting.
            List<ClipboardItem> list = new List<ClipboardItem>();
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    // Text items get Type 0 and keep their value unchanged.
                    list.Add(new ClipboardItem
                    {
                        Type = 0,
                        Value = jsonFormatItem.value
                    });
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    list.Add(new ClipboardItem
                    {
                        Type = 2,
                        Value = imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "").Replace("/c:", "C:"))
                    });
                }
            }
            // Serialized using the JsonProperty names, so each entry carries the keys type and
            // value.
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "WCIitemData",
                data = JsonConvert.SerializeObject(list, Newtonsoft.Json.Formatting.Indented)
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToHtmlData(string json)
        { 
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            string imageTemplate = "<img src = '{0}' >";
            string content = "";
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += jsonFormatItem.value;
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    content += imageTemplate.Replace("{0}", imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "")));
                }
            }
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "System.String",
                data = ClipboardHelpers.ClipboardHelper.HtmlClipboardFormatter.WrapAsHtmlFragment(content)
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToHtmlWithImageUrls(string json)
        {
            Console.WriteLine("GenerateHTMLDataString");
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            // Header text placed first in the final payload, its zero offsets filled in last.
            string header = "Version:1.0\t\t\t\t\t\t\t\r\nStartHTML:00000000\t\t\t\t\t\t\t\r\nEndHTML:00000000\t\t\t\t\t\t\t\r\nStartFragment:00000000\t\t\t\t\t\t\t\r\nEndFragment:00000000\t\t\t\t\t\t\t\r\n<html><meta charset='utf-8'><body>";
            string imageTemplate = "<img src = '{0}' >";
            string content = "";
            string StartFragment = @"<!--StartFragment-->";
            string EndFragment = @"<!--EndFragment-->"
            +"</body></html>";
            foreach (var jsonFormatItem in obj)
            {
                // A text item that is exactly a carriage return becomes a line-break tag, and
                // continue keeps it from also being appended as text below.
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text && jsonFormatItem.value == "\r")
                {
                    content = content + @"<br />" ;
                    continue;
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    content += jsonFormatItem.value;
                }
                else if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    string convertedPath = imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", ""));
                    // The file at the converted path is read as text, and that text, not the path
                    // itself, becomes the img src. If reading yields null, the image is left out.
                    string imageUrl = FileHelper.ReadFileText(convertedPath);
                    if (imageUrl != null)
                    {
                        content += imageTemplate.Replace("{0}", imageUrl);
                    }
                }
            }
            // A line break is always added after the last item, even for an empty list.
            content += @"<br />";

            // The final layout is the header, the start marker, the accumulated content, then the
            // end marker followed by the closing body and html tags; the fragment is the content.
            string total_data = FillHtmlOffsets(header + StartFragment + content + EndFragment, (header + StartFragment).Length, (header + StartFragment + content).Length);

            return new FindWindow.Utility.DataClipboardForm
            {
                format = "HTML Format",
                data = total_data
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToUrlEncodedImages(string json)
        {
            // The same RTF header as ConvertToTextWithImageTags, and the brace that closes it.
            string header = "{\\rtf1\\fbidis\\ansi\\ansicpg936\\deff0\\nouicompat\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset134 Microsoft YaHei UI;}}\r\n{\\*\\generator Riched20 10.0.19041}\\viewkind4\\uc1 \r\n\\pard\\f0\\fs21 ";
            string footer = "}";
            string imageTemplate = "See the image in the browser: \\line <img src=\"file://{0}\">";
            string textTemplate = "{0}";
            string content = "";
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    // Carriage returns in text become the RTF \line control word.
                    content += textTemplate.Replace("{0}", jsonFormatItem.value).Replace("\r", "\\line ");
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    // The image value is cleaned the same way as in ConvertToJsonItems before
                    // pathFormat is applied.
                    // RTF reads a backslash as the start of a control word, so the path's
                    // backslashes are doubled to stay in the text.
                    content += imageTemplate.Replace("{0}", (imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "").Replace("/c:", "C:"))).Replace("\\", "\\\\")).Replace("{1}", HttpUtility.UrlEncode(imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "").Replace("/c:", "C:"))));
                }
            }
            // Writes the payload to the console before returning it.
            Console.WriteLine(header + content + footer);
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "Rich Text Format",
                data = header + content + footer
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToTextWithImageTags(string json)
        {
            // RTF document header shared with ConvertToTextWithLineBreaks. The payload is this
            // header followed by the items and the brace that closes the document.
            string header = "{\\rtf1\\fbidis\\ansi\\ansicpg936\\deff0\\nouicompat\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset134 Microsoft YaHei UI;}}\r\n{\\*\\generator Riched20 10.0.19041}\\viewkind4\\uc1 \r\n\\pard\\f0\\fs21 ";
            // Each image becomes an INCLUDEPICTURE field pointing at the formatted path. The
            // template is filled with string.Replace rather than string.Format, so its brace
            // sequences are emitted exactly as written.
            string imageTemplate = "{{\\field{{\\*\\fldinst{{INCLUDEPICTURE \"{0}\" \\\\* MERGEFORMATINET}}}}{{\\fldrslt{{\\par\r\n}}}}}}\r\n\\f0\\fs21\\par";
            string textTemplate = "{0} ";
            string footer = "}";
            string content = "";
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    // Text gets a trailing space, and each carriage return becomes the RTF \line
                    // word, so 'a\rb' becomes 'a\line b '.
                    content += textTemplate.Replace("{0}", jsonFormatItem.value).Replace("\r", "\\line ");
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    // The path's backslashes are doubled, or RTF would read them as control words.
                    content += imageTemplate.Replace("{0}", (imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "").Replace("/c:", "C:"))).Replace("\\", "\\\\"));
                }
            }
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "Rich Text Format",
                data = header + content + footer
            };
        }

        public static FindWindow.Utility.DataClipboardForm ConvertToTextWithLineBreaks(string json)
        {
            // Uses the same RTF header as ConvertToTextWithImageTags.
            string header = "{\\rtf1\\fbidis\\ansi\\ansicpg936\\deff0\\nouicompat\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset134 Microsoft YaHei UI;}}\r\n{\\*\\generator Riched20 10.0.19041}\\viewkind4\\uc1 \r\n\\pard\\f0\\fs21 ";
            // The same image template as in ConvertToTextWithImageTags.
            string imageTemplate = "{{\\field{{\\*\\fldinst{{INCLUDEPICTURE \"{0}\" \\\\* MERGEFORMATINET}}}}{{\\fldrslt{{\\par\r\n}}}}}}\r\n\\f0\\fs21\\par";
            string textTemplate = "{0} ";
            string footer = "}";
            string content = "";
            var obj = ClipboardJsonConverter.DeserializeFormatList(json);
            foreach (var jsonFormatItem in obj)
            {
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.text)
                {
                    // Carriage returns become the RTF \line word, so 'a\rb' becomes 'a\line b '.
                    content += textTemplate.Replace("{0}", jsonFormatItem.value).Replace("\r", "\\line ");
                }
                if (jsonFormatItem.type == FindWindow.Utility.ClipboardFormatType.image)
                {
                    // The path's backslashes are doubled, or RTF would read them as control words.
                    content += imageTemplate.Replace("{0}", (imageDirectory + pathFormat(jsonFormatItem.value.Replace("file://", "").Replace("/c:", "C:"))).Replace("\\", "\\\\"));
                }
            }
            return new FindWindow.Utility.DataClipboardForm
            {
                format = "Rich Text Format",
                data = header + content + footer
            };
        }

        /// <summary>
        /// Writes into the header's zero placeholders the UTF-8 byte offsets of the HTML, which
        /// starts at the first '&lt;', of its end, and of the fragment, which runs from the
        /// character fragmentStart to fragmentEnd. The numbers keep the placeholders' width.
        /// </summary>
        private static string FillHtmlOffsets(string data, int fragmentStart, int fragmentEnd)
        {
            int headerLength = data.IndexOf('<');
            string[] names = { "StartHTML", "EndHTML", "StartFragment", "EndFragment" };
            int[] ends = { headerLength, data.Length, fragmentStart, fragmentEnd };
            StringBuilder builder = new StringBuilder(data);
            for (int i = 0; i < names.Length; i++)
            {
                builder.Replace(names[i] + ":00000000", names[i] + ":" + Encoding.UTF8.GetByteCount(data.Substring(0, ends[i])).ToString("00000000"), 0, headerLength);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Inserts a backslash before the last three characters of a value that contains none, so
        /// 'ab12345' (length 7) becomes 'ab12\345'. Null values and values that already contain a
        /// backslash come back unchanged.
        /// </summary>
        private static string pathFormat(string o)
        {
            if (o == null)
            {
                return o;
            }
            if (o.Contains("\\"))
            {
                return o;
            }
            // Reached only when there is no backslash, where LastIndexOf gives -1, so this matches
            // only a three-character value, which is returned as is.
            if (o.LastIndexOf("\\") == o.Length - 4)
            {
                return o;
            }
            // Always true at this point. A value of one or two characters, or an empty one, gives
            // a negative index, and Insert then throws ArgumentOutOfRangeException.
            if (o.Contains("\\") == false)
            {
                return o.Insert(o.Length - 3, "\\");
            }
            return o;
        }
    }
}
namespace App.ClipboardModels
{
    /// <summary>
    /// Serializable item built by ConvertToJsonItems. JsonProperty maps the properties to lowercase
    /// keys, and the fields start as 0 and an empty string, so an unset item still serializes with
    /// both keys.
    /// </summary>
    internal class ClipboardItem
    {
        [JsonProperty("type")]
        public int Type
        {
            get
            {
                return _wciItemType;
            }
            set
            {
                _wciItemType = value;
            }
        }

        [JsonProperty("value")]
        public string Value
        {
            get
            {
                return _wciItemValue;
            }
            set
            {
                _wciItemValue = value;
            }
        }

        /// <summary>
        /// The backing fields are hidden from debugger views so that only the properties show.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _wciItemType = 0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _wciItemValue = "";
    }
}
