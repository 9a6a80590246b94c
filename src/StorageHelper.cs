/*
 * Persists Settings as a single JSON string value under a current-user registry key and reads it
 * back. SaveSettings serializes the object and writes it, creating the key if it is absent.
 * ReadSettings reads the value, using an empty string when the key or value is missing, and
 * deserializes it. RegistryKeyExists checks only that the key is present, not that the value is.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace OutSMS
{
    public class StorageHelper
    {
        private static readonly string registryPath = @"Software\GarnoNix\GarnoNixOutlookAddin";
        private static readonly string keyId = "OutSMS.Settings";

        public static bool RegistryKeyExists()
        {
            var key = Registry.CurrentUser.OpenSubKey(registryPath);
            if (key == null)
            {
                return false;
            }

            return true;
        }


        public static void SaveSettings(Settings settings)
        {
            string settingsStr = JsonConvert.SerializeObject(settings);

            StoreInRegistry(keyId, settingsStr);

        }

        public static Settings ReadSettings()
        {
            string settingsStr = ReadFromRegistry(keyId, "");

            Settings settings = JsonConvert.DeserializeObject<Settings>(settingsStr);

            return settings;
        }

        private static void StoreInRegistry(string keyName, string value)
        {
            // CreateSubKey opens the key if it already exists or creates it, so saving works on
            // first run.
            using (var key = Registry.CurrentUser.CreateSubKey(registryPath))
            {
                key.SetValue(keyName, value, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Read a value from the registry key. If the key or the value doesn't exist,
        /// the default value is returned.
        /// </summary>
        /// <param name="keyName"></param>
        /// <param name="defaultValue">Value returned when nothing is stored</param>
        /// <returns></returns>
        private static string ReadFromRegistry(string keyName, string defaultValue)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(registryPath))
            {
                if (key is null)
                {
                    return defaultValue;
                }

                // GetValue returns the supplied default when the named value is absent.
                object keyValue = key.GetValue(keyName, defaultValue);

                if (keyValue is null)
                {
                    return defaultValue;
                }

                return keyValue.ToString();
            }
        }
    }
}
