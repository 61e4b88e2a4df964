/*
 * Keeps downloaded images in the application's isolated storage. A URL is hashed to a file name,
 * folders are created on first use, and a cached file is read back into a bitmap. The shared store
 * handle in file is also used by the download, settings and page-handling code.
 */
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.IO;
namespace prirelor
{
    public class CacheEx
    {
        /// <summary>
        /// One store handle for the whole app; Settings, HttpEx and PrireLor all go through this
        /// field.
        /// </summary>
        public static IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();

        /// <summary>
        /// A hash of text that is the same in every run, as the phone's string hash is, so that a
        /// file cached under it is found again on the next start.
        /// </summary>
        public static int Hash(string text)
        {
            // unchecked lets the multiply wrap on overflow instead of throwing, and the hash
            // depends on that wrapping.
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in text)
                {
                    h = (h ^ c) * 16777619;
                }
                return h;
            }
        }
        /// <summary>
        /// Creates the folder if it is absent, then returns the names of its files without the
        /// folder path. HandlePages compares these names to page hashes.
        /// </summary>
        public static string[] getFolder(string folder)
        {
            if (!file.DirectoryExists(folder))
            {
                file.CreateDirectory(folder);
            }
            return file.GetFileNames(Path.Combine(folder, "*"));
        }
        /// <summary>
        /// Returns folder combined with file_name when that file exists, otherwise null; callers
        /// treat null as not cached.
        /// </summary>
        public static string getFile(string folder, string file_name)
        {
            if (!file.DirectoryExists(folder))
            {
                file.CreateDirectory(folder);
            }
            string local_file = Path.Combine(folder, file_name);
            if (file.FileExists(local_file))
            {
                return local_file;
            }
            return null;
        }
        /// <summary>
        /// Any failure opening or decoding the file gives null instead of an exception, so setImage
        /// reports false and the display falls back to the default image.
        /// </summary>
        public static BitmapImage getBitmapImage(string file)
        {
            try
            {
                IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(file, FileMode.Open, CacheEx.file);
                BitmapImage image = new BitmapImage();
                image.SetSource(fileStream);
                fileStream.Close();
                fileStream.Dispose();
                return image;
            }
            catch {}
            return null;
        }
    }
}
