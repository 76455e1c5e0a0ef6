/*
 * Puts content on the Windows clipboard in several forms: a one-file drop list, an image loaded
 * from disk, HTML in the clipboard's HTML format, and a raw payload under a custom format name.
 * HtmlClipboardFormatter builds the HTML-format text, whose header records UTF-8 byte offsets.
 * Every public method swallows its errors, so the caller gets no sign that a copy failed.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ClipboardHelpers
{
	internal class ClipboardHelper
	{
        /// <summary>
        /// The drop-list API takes a collection, so the one path is wrapped in one; a path the API
        /// rejects is ignored.
        /// </summary>
        public static void CopyFileDropList(string filePath)
        {
            try
            {
                StringCollection files = new StringCollection
                {
                    filePath
                };
                Clipboard.SetFileDropList(files);
            }
            catch (Exception)
            {
            }
        }

        public static void CopyImageFromFile(string filePath)
		{
			try
			{
				// Image.FromFile keeps the file locked while the image is alive, so the clipboard
				// gets a copy and the loaded image is disposed; a missing or unreadable file goes
				// to the catch.
				using (Image image = Image.FromFile(filePath))
				{
					Clipboard.SetImage(new Bitmap(image));
				}
			}
			catch (Exception)
			{
			}
		}

		public static void CopyHtml(string html)
		{
            string template = Resources2.StringTable.PxGSRWnSo8(7590);
            try
			{
                // One table entry is first replaced by another inside html, the result is put in
                // place of the template's placeholder, and only then is the text wrapped, so the
                // offsets are measured on the final text.
                Clipboard.SetText(ClipboardHelper.HtmlClipboardFormatter.WrapAsHtmlFragment(template.Replace(Resources2.StringTable.PxGSRWnSo8(478), html.Replace(Resources2.StringTable.PxGSRWnSo8(1552), Resources2.StringTable.PxGSRWnSo8(1546)))), TextDataFormat.Html);
			}
			catch (Exception)
			{
			}
		}

		public static void CopyRawData(string value)
		{
			string template = Resources2.StringTable.PxGSRWnSo8(98);
			string content = template.Replace(Resources2.StringTable.PxGSRWnSo8(478), value);
			string payload = Resources2.StringTable.PxGSRWnSo8(570) + content + Resources2.StringTable.PxGSRWnSo8(666);
			// Encoding.Default is the system ANSI code page, so characters outside that code page
			// are replaced and the byte count can differ from the character count.
			byte[] bytes = Encoding.Default.GetBytes(payload);
			MemoryStream memoryStream = new MemoryStream(bytes.Length);
			memoryStream.Write(bytes, 0, bytes.Length);
			try
			{
				Clipboard.SetData(Resources2.StringTable.PxGSRWnSo8(7646), memoryStream);
			}
			catch (Exception)
			{
			}
		}

		public static string GetFileExtension(string path)
		{
			string extension;
			try
			{
				// Returns the extension with its leading dot, an empty string when there is none
				// and null for a null path; a path the framework rejects throws and yields an
				// empty string instead.
				extension = Path.GetExtension(path);
			}
			catch (Exception)
			{
				extension = "";
			}
			return extension;
		}

		public static class HtmlClipboardFormatter
		{
            /// <summary>
            /// Appends two header lines that hold placeholders, then the body, and records
            /// fragmentStart and fragmentEnd as UTF-8 byte offsets from the start of the builder.
            /// At the end it writes the measured numbers into the placeholders. The shape of the
            /// body depends on whether html already holds a marker and whether it has an outer or
            /// inner tag.
            /// </summary>
            public static string WrapAsHtmlFragment(string html)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.AppendLine(Resources2.StringTable.PxGSRWnSo8(4860));
                stringBuilder.AppendLine(Resources2.StringTable.PxGSRWnSo8(5162));
                int fragmentStart;
                int fragmentEnd;
                int startMarkerIndex = html.IndexOf(Resources2.StringTable.PxGSRWnSo8(5290), StringComparison.OrdinalIgnoreCase);
                int endMarkerIndex = html.LastIndexOf(Resources2.StringTable.PxGSRWnSo8(5334), StringComparison.OrdinalIgnoreCase);
                int outerTagIndex = html.IndexOf(Resources2.StringTable.PxGSRWnSo8(5374), StringComparison.OrdinalIgnoreCase);
                // This is the position just past the '>' of the outer tag: for html that begins
                // "<x a>", the tag is found at 0 and outerTagEnd is 5.
                int outerTagEnd = (outerTagIndex > -1) ? (html.IndexOf('>', outerTagIndex) + 1) : -1;
                int outerCloseIndex = html.LastIndexOf(Resources2.StringTable.PxGSRWnSo8(5388), StringComparison.OrdinalIgnoreCase);
                // With neither marker present the markers are inserted here; with either one
                // present, html is kept whole and the offsets are measured where the markers
                // already are.
                if (startMarkerIndex < 0 && endMarkerIndex < 0)
                {
                    int innerTagIndex = html.IndexOf(Resources2.StringTable.PxGSRWnSo8(5404), StringComparison.OrdinalIgnoreCase);
                    int innerTagEnd = (innerTagIndex > -1) ? (html.IndexOf('>', innerTagIndex) + 1) : -1;
                    if (outerTagEnd < 0 && innerTagEnd < 0)
                    {
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5418));
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5290));
                        fragmentStart = ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1);
                        stringBuilder.Append(html);
                        fragmentEnd = ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1);
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5334));
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5446));
                    }
                    else
                    {
                        int innerCloseIndex = html.LastIndexOf(Resources2.StringTable.PxGSRWnSo8(5478), StringComparison.OrdinalIgnoreCase);
                        if (outerTagEnd < 0)
                        {
                            stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5494));
                        }
                        else
                        {
                            stringBuilder.Append(html, 0, outerTagEnd);
                        }
                        if (innerTagEnd > -1)
                        {
                            // Copies the text from the end of the outer tag (or from the start of
                            // html) to the end of the inner tag, so both opening tags come before
                            // the start marker.
                            stringBuilder.Append(html, (outerTagEnd > -1) ? outerTagEnd : 0, innerTagEnd - ((outerTagEnd > -1) ? outerTagEnd : 0));
                        }
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5290));
                        fragmentStart = ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1);
                        // The fragment runs from the innermost opening tag to the innermost
                        // closing tag: with no inner tag, outerTagEnd 5 and the outer close at 20,
                        // characters 5 to 19 become the fragment.
                        int contentStart = (innerTagEnd > -1) ? innerTagEnd : ((outerTagEnd > -1) ? outerTagEnd : 0);
                        int contentEnd = (innerCloseIndex > -1) ? innerCloseIndex : ((outerCloseIndex > -1) ? outerCloseIndex : html.Length);
                        stringBuilder.Append(html, contentStart, contentEnd - contentStart);
                        fragmentEnd = ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1);
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5334));
                        if (contentEnd < html.Length)
                        {
                            stringBuilder.Append(html, contentEnd, html.Length - contentEnd);
                        }
                        if (outerCloseIndex < 0)
                        {
                            stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5510));
                        }
                    }
                }
                else
                {
                    if (outerTagEnd < 0)
                    {
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5494));
                    }
                    int headerBytes = ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1);
                    stringBuilder.Append(html);
                    // The header bytes, plus the bytes of html before the start marker, plus the
                    // marker's character length, so the offset points just past the marker.
                    fragmentStart = headerBytes + ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, headerBytes, headerBytes + startMarkerIndex) + Resources2.StringTable.PxGSRWnSo8(5290).Length;
                    fragmentEnd = headerBytes + ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, headerBytes, headerBytes + endMarkerIndex);
                    if (outerCloseIndex < 0)
                    {
                        stringBuilder.Append(Resources2.StringTable.PxGSRWnSo8(5510));
                    }
                }
                // Each Replace searches only as many leading characters as the first header line
                // has. The first placeholder gets that line's length, and the second gets the byte
                // count of the whole text after the first replacement. The last two get
                // fragmentStart and fragmentEnd, all in the same number format.
                stringBuilder.Replace(Resources2.StringTable.PxGSRWnSo8(5528), Resources2.StringTable.PxGSRWnSo8(4860).Length.ToString(Resources2.StringTable.PxGSRWnSo8(5550)), 0, Resources2.StringTable.PxGSRWnSo8(4860).Length);
                stringBuilder.Replace(Resources2.StringTable.PxGSRWnSo8(5558), ClipboardHelper.HtmlClipboardFormatter.CountUtf8Bytes(stringBuilder, 0, -1).ToString(Resources2.StringTable.PxGSRWnSo8(5550)), 0, Resources2.StringTable.PxGSRWnSo8(4860).Length);
                stringBuilder.Replace(Resources2.StringTable.PxGSRWnSo8(5580), fragmentStart.ToString(Resources2.StringTable.PxGSRWnSo8(5550)), 0, Resources2.StringTable.PxGSRWnSo8(4860).Length);
                stringBuilder.Replace(Resources2.StringTable.PxGSRWnSo8(5602), fragmentEnd.ToString(Resources2.StringTable.PxGSRWnSo8(5550)), 0, Resources2.StringTable.PxGSRWnSo8(4860).Length);
                return stringBuilder.ToString();
            }

            private static int CountUtf8Bytes(StringBuilder builder, int start = 0, int end = -1)
            {
                int byteCount = 0;
                end = ((end > -1) ? end : builder.Length);
                for (int i = start; i < end; i++)
                {
                    // Each character is encoded alone through a shared one-element array, so
                    // nothing is allocated per character: 'a' counts 1 byte, 'é' 2 and a CJK
                    // character 3. Each half of a surrogate pair counts 2, so the pair counts the
                    // 4 bytes it takes in UTF-8.
                    ClipboardHelper.HtmlClipboardFormatter.singleCharBuffer[0] = builder[i];
                    byteCount += char.IsSurrogate(builder[i]) ? 2 : Encoding.UTF8.GetByteCount(ClipboardHelper.HtmlClipboardFormatter.singleCharBuffer);
                }
                return byteCount;
            }

            private static readonly char[] singleCharBuffer = new char[1];
        }
    }
}
