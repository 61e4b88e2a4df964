using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;
using System.IO;
namespace prirelor
{
    public class CacheEx
    {
        public static IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication();
        public static string[] getFolder(string folder)
        {
            if (!file.DirectoryExists(folder))
            {
                file.CreateDirectory(folder);
            }
            return file.GetFileNames(Path.Combine(folder, "*"));
        }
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
