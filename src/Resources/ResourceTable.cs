/*
 * The emoji table: for each emoji code a reply can hold, its number and its image file. The table
 * is the data file emoji.txt beside this class, copied to the output folder and read once, when
 * the type is first used. Each line holds the code, the number and the image file's path relative
 * to the output folder, separated by tabs.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Resources
{
    internal class ResourceTable
    {
        public class Entry
        {
            internal int number;
            internal string file;

            public int Offset()
            {
                return number;
            }
        }

        private static readonly Dictionary<string, Entry> entries = Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources/emoji.txt"));

        /// <summary>
        /// Gives the code's entry, or null when the table has no such emoji.
        /// </summary>
        public static Entry Find(string code)
        {
            Entry entry;
            return code != null && entries.TryGetValue(code, out entry) ? entry : null;
        }

        /// <summary>
        /// Gives the full path of the code's image file, or null when the table has no such emoji.
        /// </summary>
        public static string GetPath(string code)
        {
            Entry entry = Find(code);
            return entry == null ? null : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, entry.file);
        }

        private static Dictionary<string, Entry> Load(string path)
        {
            Dictionary<string, Entry> table = new Dictionary<string, Entry>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] fields = line.Split('\t');
                if (fields.Length == 3)
                {
                    table[fields[0]] = new Entry { number = int.Parse(fields[1]), file = fields[2] };
                }
            }
            return table;
        }
    }
}
