/*
 * File steps the converters need: copying a file into a folder that may not exist yet, and
 * reading a text file that may be missing. Neither throws; each reports failure in its result.
 */
using System;
using System.IO;

namespace FileUtilities
{
    internal class FileHelper
    {
        /// <summary>
        /// Creates the target's folder, then copies; gives false when the copy could not be made.
        /// </summary>
        public static bool TryCopyFile(string source, string target, bool overwrite)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, overwrite);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gives the file's whole text, or null when it cannot be read.
        /// </summary>
        public static string ReadFileText(string path)
        {
            try
            {
                return File.ReadAllText(path);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
