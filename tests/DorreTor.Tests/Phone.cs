using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Threading;
using DorreTor.Stubs.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorreTor.Tests
{
    /// <summary>
    /// What every test stands on: a fresh phone storage, the stand-in server in-process as the
    /// proxy, and the UI thread pumped by the test.
    /// </summary>
    public static class Phone
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "dorretor-tests-" + Environment.ProcessId);
        static WebApplication server;
        public static Store Store { get; private set; }
        public static int Port { get; private set; }

        static Phone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
            Microsoft.Xna.Framework.Media.MediaLibrary.Folder = Path.Combine(root, "Pictures");
        }

        /// <summary>A fresh install: empty storage, a new store on the server.</summary>
        public static void Reset()
        {
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            foreach (var f in iso.GetFileNames("*")) iso.DeleteFile(f);
            foreach (var d in iso.GetDirectoryNames("*")) Directory.Delete(Path.Combine(RootOf(iso), d), true);
            IsolatedStorageSettings.Reset();
            StartServer();
        }

        static string RootOf(IsolatedStorageFile iso)
        {
            return (string)typeof(IsolatedStorageFile).GetProperty("RootDirectory", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(iso);
        }

        public static void StartServer()
        {
            server?.StopAsync().Wait();
            Store = Store.LoadDefault();
            server = StubServer.StartAsync(Store).Result;
            Port = new Uri(System.Linq.Enumerable.First(server.Urls)).Port;
            HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + Port);
        }

        public static void StopServer()
        {
            server?.StopAsync().Wait();
            server = null;
        }

        /// <summary>Runs the UI thread until the condition holds (or fails after the timeout).</summary>
        public static void Until(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, "timed out");
                Dispatcher.Current.Pump(TimeSpan.FromMilliseconds(20));
            }
        }
    }
}
