/*
 * Stores text batches as files in an "AppUnion" folder of the application's isolated storage.
 * Write creates a file per call, named from a prefix and the current time; Read returns the
 * content of the first file matching the prefix and deletes it, so each saved batch is read back
 * at most once. Errors are swallowed, and Read then returns null.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace AppAllianceSDK
{
    class IOUtil
    {
        private static string GetFileName(string filePrefix)
        {
            // Produces names like "AppUnion/appunion" plus a date-time stamp plus ".txt"; writes
            // within the same second share a name, and FileMode.Create replaces the earlier file.
            return "AppUnion/" + filePrefix + DateTime.Now.ToString("yyyMMdd-HHmmss") + ".txt";
        }

        public static void Write(string filePrefix, string content)
        {
            try
            {
                using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!userStore.DirectoryExists("AppUnion"))
                    {
                        userStore.CreateDirectory("AppUnion");
                    }

                    string fileName = GetFileName(filePrefix);
                    using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.Create, userStore))
                    {
                        using (StreamWriter writer = new StreamWriter(stream))
                        {
                            // WriteLine adds a newline after the content, and Read returns it as
                            // part of the string.
                            writer.WriteLine(content);
                        }
                    }
                }
            }
            catch { }
        }

        public static string Read(string filePrefix)
        {
            try
            {
                using (IsolatedStorageFile userStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!userStore.DirectoryExists("AppUnion"))
                    {
                        return null;
                    }

                    // GetFileNames returns bare names without the folder, so the folder is
                    // prefixed again below.
                    string[] files = userStore.GetFileNames("AppUnion/" + filePrefix + "*");
                    if (files.Length <= 0)
                    {
                        return null;
                    }

                    if (files.Length > 0)
                    {
                        // Only the first match is handled, and which file that is depends on the
                        // order GetFileNames returns.
                        string fileName = "AppUnion/" + files[0];
                        try
                        {
                            using (IsolatedStorageFileStream stream = new IsolatedStorageFileStream(fileName, FileMode.Open, userStore))
                            {
                                using (StreamReader reader = new StreamReader(stream))
                                {
                                    string content = reader.ReadToEnd();
                                    return content;
                                }
                            }
                        }
                        finally
                        {
                            // Runs in finally, so the file is removed even when opening or reading
                            // throws, and its content is then lost.
                            userStore.DeleteFile(fileName);
                        }                      
                    }
                }
            }
            catch
            { }
            return null;
        }
    }
}
