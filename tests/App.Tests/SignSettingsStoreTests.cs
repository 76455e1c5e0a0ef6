/*
 * Checks that window-sign flags are saved in the application's settings file, keyed by the sign's
 * integer value. Reading a key that is missing from the file creates it with an empty value and
 * reports false.
 */
using System;
using System.IO;
using App.Startup;
using FindWindow;
using WindowSignSettings;
using Xunit;

namespace App.Tests
{
    public class SignSettingsStoreTests
    {
        /// <summary>
        /// Reads the raw stored value directly from the settings file rather than through
        /// GetSignState; it is null when the key is absent.
        /// </summary>
        private static string SavedValue(windowSign sign)
        {
            return SignSettingsStore.OpenExeConfiguration().AppSettings.Settings[((int)sign).ToString()]?.Value;
        }

        [Fact]
        public void AFlagIsSwitchedAndKeptInTheSettingsFile()
        {
            SignSettingsStore.SetSignState(windowSign.钉钉, false);
            Assert.False(SignSettingsStore.GetSignState(windowSign.钉钉));
            Assert.Equal("[5698]", SavedValue(windowSign.钉钉));

            SignSettingsStore.SetSignState(windowSign.钉钉, true);
            Assert.True(SignSettingsStore.GetSignState(windowSign.钉钉));
            Assert.Equal("[5712]", SavedValue(windowSign.钉钉));
        }

        [Fact]
        public void AKeyMissingFromTheFileIsCreatedOnItsFirstRead()
        {
            // Deleting the settings file from the base directory means every key is missing on the
            // next read.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + AppPaths.SettingsFileName);

            Assert.False(SignSettingsStore.GetSignState(windowSign.万能));
            Assert.Equal("", SavedValue(windowSign.万能));
        }
    }
}
