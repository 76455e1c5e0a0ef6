/*
 * Keeps an on/off flag for each windowSign value in the appSettings of a mapped config file under
 * the application base directory. The key is the enum's integer value as a string. GetSignState
 * reads a flag from the file once and then answers from the static signStates cache, while
 * SetSignState writes through to the file with SaveSetting. ReadSetting treats only the
 * PxGSRWnSo8(5712) string as true, which is the value SaveSetting writes for true. A key missing
 * from the file is created on its first read.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace WindowSignSettings
{
    internal class SignSettingsStore
    {
        /// <summary>
        /// Caches flags read from the file. Only GetSignState adds entries, so SetSignState can
        /// change a cached value but never creates one.
        /// </summary>
        private static Dictionary<FindWindow.windowSign, bool> signStates = new Dictionary<FindWindow.windowSign, bool>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Configuration OpenExeConfiguration()
        {
            // Opens the file anew on every call, so each read or save works on its current
            // contents instead of a shared Configuration object.
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap
            {
                ExeConfigFilename = AppDomain.CurrentDomain.BaseDirectory + App.Startup.AppPaths.SettingsFileName
            }, ConfigurationUserLevel.None);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetSignState(FindWindow.windowSign sign)
        {
            // Example: a sign whose integer value is 3 uses the key "3". The first call reads the
            // file, and later calls return the cached bool even if the file changes.
            if (!signStates.ContainsKey(sign)) signStates.Add(sign, ReadSetting(((int)sign).ToString()));
            return signStates[sign];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void SetSignState(FindWindow.windowSign sign, bool state)
        {
            // If the flag was never read, no cache entry is added, and the next GetSignState reads
            // the value just saved from the file.
            if (signStates.ContainsKey(sign)) signStates[sign] = state;
            SaveSetting(((int)sign).ToString(), state);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool SaveSetting(string key, bool state)
        {
            // Starts with the PxGSRWnSo8(5698) string and switches to the 5712 string for true,
            // the same string ReadSetting compares against.
            string value = Resources2.StringTable.PxGSRWnSo8(5698);

            if (state)
            {
                value = Resources2.StringTable.PxGSRWnSo8(5712);
            }
            Configuration config = OpenExeConfiguration();
            try
            {
                KeyValueConfigurationElement element = config.AppSettings.Settings[key];
                if (element != null)
                {
                    config.AppSettings.Settings[key].Value = value;
                }
                else
                {
                    config.AppSettings.Settings.Add(key, value);
                }
            }
            catch (Exception)
            {
                config.AppSettings.Settings.Add(key, value);
            }
            // Modified mode writes only changed settings. The refresh makes later
            // ConfigurationManager reads of the PxGSRWnSo8(5724) section load it from disk instead
            // of a cached copy.
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection(Resources2.StringTable.PxGSRWnSo8(5724));
            return true;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool ReadSetting(string key)
        {
            Configuration config = OpenExeConfiguration();
            try
            {
                KeyValueConfigurationElement element = config.AppSettings.Settings[key];
                if (element != null)
                {
                    string value = config.AppSettings.Settings[key].Value;
                    if (value == Resources2.StringTable.PxGSRWnSo8(5712))
                    {
                        return true;
                    }
                    return false;
                }
                else
                {
                    // A missing key is added with an empty value and saved before the comparison,
                    // so every sign that is read gets an entry in the file.
                    config.AppSettings.Settings.Add(key, "");
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection(Resources2.StringTable.PxGSRWnSo8(5724));
                    string value = config.AppSettings.Settings[key].Value;
                    if (value == Resources2.StringTable.PxGSRWnSo8(5712))
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                config.AppSettings.Settings.Add(key, "");
                config.Save(ConfigurationSaveMode.Modified);
                ConfigurationManager.RefreshSection(Resources2.StringTable.PxGSRWnSo8(5724));
                string value = config.AppSettings.Settings[key].Value;
                if (value == Resources2.StringTable.PxGSRWnSo8(5712))
                {
                    return true;
                }
                return false;
            }
        }
    }
}
