using System.IO;
using System.IO.IsolatedStorage;

namespace WP7_ChangeTileSchedule.model
{
    /// <summary>
    /// The agent's log: one line per call appended to log.txt, which the app's Setting page shows
    /// and clears.
    /// </summary>
    public static class Logging
    {
        public static void WriteLog(IsolatedStorageFile iso, string text)
        {
            try
            {
                using (var stream = new IsolatedStorageFileStream("log.txt", FileMode.Append, iso))
                using (var writer = new StreamWriter(stream))
                {
                    writer.WriteLine(text);
                }
            }
            catch (IsolatedStorageException) { }
        }
    }
}
