using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Windows.Threading;
using DorreTor.Stubs.Server;
using Microsoft.AspNetCore.Builder;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorreTor.Tests
{
    /// <summary>
    /// What every test stands on: the stand-in server in-process (one for the run, reached as the
    /// proxy), a fresh phone storage, and the phone itself with the app, pumped by the test.
    /// </summary>
    public static class Phone
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "dorretor-tests-" + Environment.ProcessId);
        static readonly Proxy proxy = new Proxy();
        static WebApplication server;
        public static Store Store { get; private set; }
        public static StringWriter Output { get; private set; } = new StringWriter();

        /// <summary>Points every request at the server's port, which a test may change.</summary>
        class Proxy : IWebProxy
        {
            public int Port;
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) { return new Uri("http://127.0.0.1:" + Port); }
            public bool IsBypassed(Uri host) { return host.IsLoopback; }
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        static Phone()
        {
            Stubs.PhoneHost.Phone.UseStorage(root);
            var cert = Path.Combine(root, "cert.pem");
            Environment.SetEnvironmentVariable("SSL_CERT_FILE", cert);
            setenv("SSL_CERT_FILE", cert, 1);   // OpenSSL reads the process's own environment, which the line above leaves alone on Unix
            Store = Store.LoadDefault();
            server = StubServer.StartAsync(Store, 0, null, cert).Result;
            proxy.Port = new Uri(server.Urls.First()).Port;
            HttpClient.DefaultProxy = proxy;
        }

        /// <summary>A fresh install: empty storage.</summary>
        public static void Reset()
        {
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            Empty(iso, "");
            IsolatedStorageSettings.Reset();
            Online = true;
        }

        static void Empty(IsolatedStorageFile iso, string dir)
        {
            foreach (var f in iso.GetFileNames(Path.Combine(dir, "*"))) iso.DeleteFile(Path.Combine(dir, f));
            foreach (var d in iso.GetDirectoryNames(Path.Combine(dir, "*")))
            {
                Empty(iso, Path.Combine(dir, d));
                iso.DeleteDirectory(Path.Combine(dir, d));
            }
        }

        /// <summary>False points the phone at a port where nothing listens (the server is down).</summary>
        public static bool Online
        {
            set { proxy.Port = value ? new Uri(server.Urls.First()).Port : 9; }
        }

        static System.Net.Sockets.TcpListener stalled;

        /// <summary>Points the phone at a server that takes each request and never answers (a
        /// stalled network) until Online is set again.</summary>
        public static void Stall()
        {
            if (stalled == null) { stalled = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0); stalled.Start(); }
            proxy.Port = ((IPEndPoint)stalled.LocalEndpoint).Port;
        }

        /// <summary>A fresh install started: the app on its first page, the home feed loaded.</summary>
        public static Stubs.PhoneHost.Phone Start()
        {
            Reset();
            return Launch();
        }

        /// <summary>Starts the app again on the storage it has (a second start).</summary>
        public static Stubs.PhoneHost.Phone Launch()
        {
            Output = new StringWriter();
            var phone = new Stubs.PhoneHost.Phone(typeof(App).Assembly, Output);
            phone.Start();
            return phone;
        }

        /// <summary>
        /// Runs the phone in a process of its own (a real start: no state left from earlier starts
        /// in this process) on the given storage, pipes it the commands and returns what it printed.
        /// </summary>
        public static string RunProcess(string storage, params string[] commands)
        {
            var port = new Uri(server.Urls.First()).Port;
            var psi = new System.Diagnostics.ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add(typeof(Stubs.PhoneHost.Phone).Assembly.Location);
            psi.ArgumentList.Add(typeof(App).Assembly.Location);
            psi.ArgumentList.Add("--storage");
            psi.ArgumentList.Add(storage);
            psi.Environment["http_proxy"] = psi.Environment["https_proxy"] = "http://127.0.0.1:" + port;
            psi.Environment["SSL_CERT_FILE"] = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            using (var p = System.Diagnostics.Process.Start(psi))
            {
                var output = p.StandardOutput.ReadToEndAsync();
                foreach (var c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine("quit");
                p.StandardInput.Close();
                Assert.True(p.WaitForExit(120000), "the phone did not quit");
                return output.Result;
            }
        }

        /// <summary>The text of the last message the app popped up (it closes by itself after a few seconds).</summary>
        public static string LastMessage()
        {
            lock (System.Windows.Controls.Primitives.Popup.Shown)
                return ((System.Windows.Controls.Primitives.Popup.Shown.Last().Child as System.Windows.FrameworkElement)
                    .FindName("txtMsg") as System.Windows.Controls.TextBlock)?.Text;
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
