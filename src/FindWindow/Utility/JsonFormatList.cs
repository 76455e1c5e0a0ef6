/*
 * Gives the shape Newtonsoft deserializes clipboard items into: a list of objects, each with a
 * "type" enum and a string "value".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace FindWindow.Utility
{
    public class JsonFormatList : List<JsonFormatItem>
    {
    }

    public class JsonFormatItem
    {
        [JsonProperty("type")]
        public ClipboardFormatType type;

        [JsonProperty("value")]
        public string value;
    }

}
