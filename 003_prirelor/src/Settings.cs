/*
 * Stores small values as one JSON file per key in a fixed folder of the app's isolated storage,
 * using DataContractJsonSerializer. Writes create the folder on demand and replace the whole file.
 * Reads return the caller's default when the file is missing, empty or not readable as the
 * requested type. Every method catches its own exceptions, so a failed write is silent and a later
 * read simply returns the default. PrireLor keeps its page list, fetch time, request URLs and
 * per-page show counts here.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization.Json;
namespace prirelor
{
    public class Settings
    {
        /// <summary>
        /// Folder in the shared store that holds one file per key.
        /// </summary>
        private const string directoryName = "DrieSet";
        /// <summary>
        /// A null key is ignored. FileMode.Create truncates any existing file, so each write fully
        /// replaces the previous value.
        /// </summary>
        public static void AddOrUpdateValue<T>(string key, T value)
        {
            try
            {
                if (key != null )
                {
                    if (!CacheEx.file.DirectoryExists(directoryName))
                    {
                        CacheEx.file.CreateDirectory(directoryName);
                    }

                    // The key is used as the file name as it stands, so it must be a valid file
                    // name; PrireLor uses keys such as "pages" and "id_" plus a page id.
                    string file = Path.Combine(directoryName, key);
                    using (var fileStream = new IsolatedStorageFileStream(file, FileMode.Create, CacheEx.file))
                    {
                        DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(T));
                        s.WriteObject(fileStream, value);
                    }
                }
            }catch (Exception){ 
            }
        }

        /// <summary>
        /// Same as the generic form, but the serialized type is given at run time, and value must
        /// be serializable as t.
        /// </summary>
        public static void AddOrUpdateValue(string key, object value, Type t)
        {
            try
            {
                if (key != null)
                {
                    if (!CacheEx.file.DirectoryExists(directoryName))
                    {
                        CacheEx.file.CreateDirectory(directoryName);
                    }

                    string file = Path.Combine(directoryName, key);
                    using (var fileStream = new IsolatedStorageFileStream(file, FileMode.Create, CacheEx.file))
                    {
                        DataContractJsonSerializer s = new DataContractJsonSerializer(t);
                        s.WriteObject(fileStream, value);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A missing file gives defaultValue, and so does a stored value that cannot be read as T.
        /// Reading "last" as long, as it was written, gives the stored seconds.
        /// </summary>
        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            try
            {
                // A null key makes Path.Combine throw, and the catch turns that into the default.
                string file = Path.Combine(directoryName, key);
                if (!CacheEx.file.FileExists(file))
                {
                    return defaultValue;
                }
                // The file exists at this point, so this opens it for reading; a zero-length file
                // falls through to the default.
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(file, FileMode.OpenOrCreate, CacheEx.file))
                {
                    if (fileStream.Length > 0)
                    {
                        DataContractJsonSerializer s = new DataContractJsonSerializer(typeof(T));
                        return (T)s.ReadObject(fileStream);
                    }
                }
            }
            catch (Exception){ }
            return defaultValue;
        }

        /// <summary>
        /// Deletes the key's file if present; a missing key is not an error.
        /// </summary>
        public static void RemoveKey(string key)
        {
            try
            {
                string file = Path.Combine(directoryName, key);
                if (CacheEx.file.FileExists(file))
                {
                    CacheEx.file.DeleteFile(file);
                }
            }
            catch (Exception) { }
        }
    }

}
