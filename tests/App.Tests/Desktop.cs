using System;
using System.IO;
using Xunit;

// The clipboard, the stand-in desktop and the settings file are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    /// <summary>
    /// Points the user32 stand-in at a desktop file that holds the given lines.
    /// </summary>
    internal static class Desktop
    {
        public static void Use(params string[] lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "app-tests-desktop.txt");
            File.WriteAllLines(path, lines);
            Environment.SetEnvironmentVariable("USER32_DESKTOP", path);
        }

        public static string Window(int handle, string className, string caption, int width = 800, int height = 600, int parent = 0)
        {
            return handle + "\t" + parent + "\t" + className + "\t" + caption + "\t10\t20\t" + (10 + width) + "\t" + (20 + height);
        }
    }
}
