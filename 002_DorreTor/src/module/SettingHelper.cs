using System.IO.IsolatedStorage;

namespace DorreTor.module
{
    /// <summary>
    /// The app's settings: prirelor.Settings already keeps each value as a JSON file in isolated
    /// storage, and the background agent (004) reads the same files. Built into the agent's
    /// assembly, which the app references.
    /// </summary>
    public class SettingHelper : prirelor.Settings
    {
        /// <summary>
        /// The phone's settings store, where settings were kept before (MainPage moves its entries
        /// into the files above); only the obsolete TileSettingHelper still reads it.
        /// </summary>
        protected static IsolatedStorageSettings settings
        {
            get { return IsolatedStorageSettings.ApplicationSettings; }
        }

        protected static void Save()
        {
            settings.Save();
        }
    }
}
