/*
 * Saves and loads objects as XML files through XmlSerializer, and supplies the application's
 * Settings from a per-application settings.xml under the common application data folder.
 * SettingsManager builds that path and makes sure its folder exists. When loading fails for any
 * reason, it falls back to a new Settings that holds the constructor defaults.
 */
using System;
using GalaSoft.MvvmLight;
using SmartcardImporter.Model;
using System.IO;
using System.Xml.Serialization;

namespace SmartcardImporter.Helpers
{
    public class PersistableObject : ObservableObject
    {
        public static T Load<T>(string fileName) where T : PersistableObject, new()
        {
            try
            {
                T retVal;
                using (Stream stream = File.OpenRead(fileName))
                {
                    retVal = new XmlSerializer(typeof(T)).Deserialize(stream) as T;
                }
                return retVal;
            }
            catch
            {
                // Any failure, such as a missing file, an empty path or malformed XML, returns
                // null instead of throwing, so callers must check for null.
                return default(T);
            }
        }

        public void Save<T>(string fileName) where T : PersistableObject
        {
            // FileMode.Create replaces an existing file entirely rather than appending to it.
            using (FileStream fstream = new FileStream(fileName, FileMode.Create))
            {
                new XmlSerializer(typeof(T)).Serialize(fstream, this);
            }
        }

    }

    public static class SettingsManager
    {
        public static Settings GetSettingsInstance(string applicationName)
        {
            Settings SettingsObj = PersistableObject.Load<Settings>(GetConfigPath(applicationName));
            if (SettingsObj == null)
            {
                SettingsObj = new Settings();
            }
            return SettingsObj;
        }

        public static string GetConfigPath(string ApplicationName)
        {
            try
            {
                // For an application name X, this gives the common application data folder, then a
                // fixed subfolder, then X\settings.xml.
                string returnValue =
                          Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                          string.Format("\\EvmeFen\\{0}\\settings.xml", ApplicationName);

                if (!File.Exists(returnValue))
                {
                    // Creates the folder when the file is missing so that a later Save can create
                    // the file. CreateDirectory does nothing if the folder already exists.
                    Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                                             string.Format("\\EvmeFen\\{0}\\", ApplicationName));
                }
                return returnValue;
            }
            catch
            {
                // On failure this returns an empty path. Load then fails, and GetSettingsInstance
                // returns default settings.
                return string.Empty;
            }
        }
    }
}
