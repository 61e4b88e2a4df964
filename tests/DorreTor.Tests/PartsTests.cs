/*
 * Checks four pieces of the app on their own against the shared Phone harness. It checks that
 * settings round-trip values and forget removed keys. A click report that fails to send is written
 * under the AppUnion storage folder and resent by the SDK's start-up routine. The HTTP helper
 * appends the device id and retries a failing request once before calling back with null, and the
 * JSON parser gives null on input it cannot take. Tests that touch storage begin with Phone.Reset
 * or Phone.Start, and background work is awaited by pumping the UI thread through Phone.Until.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using AppAllianceSDK;
using DorreTor.api;
using DorreTor.module;
using DorreTor.Stubs.Server;
using Xunit;

namespace DorreTor.Tests
{
    /// <summary>The rules the parts rest on: settings, click reports, the HTTP helper, JSON parsing.</summary>
    public class PartsTests
    {
        [Fact]
        public void Settings_keep_values_across_reads_and_forget_removed_keys()
        {
            // Reset empties isolated storage and the settings, so "n" starts absent.
            Phone.Reset();
            prirelor.Settings.AddOrUpdateValue("n", 42);
            prirelor.Settings.AddOrUpdateValue("list", new List<string> { "a", "b" });
            // Written through prirelor.Settings but read through SettingHelper, so this holds only
            // if both reach the same stored value.
            Assert.Equal(42, SettingHelper.GetValueOrDefault("n", 0));
            Assert.Equal(new[] { "a", "b" }, prirelor.Settings.GetValueOrDefault<List<string>>("list", null));
            prirelor.Settings.RemoveKey("n");
            // After RemoveKey the caller's default 7 comes back, so the key is gone rather than
            // kept with its old value.
            Assert.Equal(7, prirelor.Settings.GetValueOrDefault("n", 7));
        }

        static int Collected()
        {
            // GetValueOrDefault gives 0 for a key never counted, so the count before any hit is 0.
            lock (ThirdParty.Counts) return ThirdParty.Counts.GetValueOrDefault("collector");
        }

        [Fact]
        public void A_click_report_that_cannot_be_sent_is_kept_and_sent_on_the_next_start()
        {
            Phone.Reset();
            AppAlliance.Init("client", "1.0");
            // Offline points the proxy at port 9, where nothing listens, so the send fails.
            Phone.Online = false;
            // True even offline, so the result does not say whether the report reached the server.
            Assert.True(AppAlliance.AppClickedAndSend("app-1"));
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            // The failed report must be kept as exactly one appunion* file; it is awaited because
            // it may be written after the call returns.
            Phone.Until(() => iso.DirectoryExists("AppUnion") && iso.GetFileNames("AppUnion/appunion*").Length == 1);
            Phone.Online = true;
            // The baseline is taken after going online, so only the resend is counted.
            int before = Collected();
            // The next start: the SDK's start-up resend.
            typeof(AppAlliance).GetMethod("Current_Startup", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            // Exactly one more hit: the kept report is sent once, not twice.
            Phone.Until(() => Collected() == before + 1);
            Assert.Empty(iso.GetFileNames("AppUnion/appunion*"));
        }

        [Fact]
        public void HttpHelper_adds_the_device_id_and_tries_a_failed_request_once_more()
        {
            Phone.Start();
            // Stored as the int 42; the helper must write it as the query text "42".
            SettingHelper.AddOrUpdateValue("Device_Id", 42);
            string query = null, json = "unset";
            HttpHelper.Request(App.Current.ApiRoot.home, (request, body, args) => { query = request.RequestUri.Query; json = body; });
            // json starts as "unset" so that a callback with a null body still counts as done.
            Phone.Until(() => query != null && json != "unset");
            // The id goes last, joined with & to the query the home URL already carries.
            Assert.EndsWith("&device_id=42", query);
            Assert.NotNull(json);

            // A server that fails every request: the helper tries twice, then calls back with null.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            // Port 0 lets the system pick a free port, read back from LocalEndpoint below.
            listener.Start();
            int connections = 0;
            new Thread(() =>
            {
                try
                {
                    // Each connection gets one read, a 500 reply and is closed; the loop ends when
                    // listener.Stop makes AcceptTcpClient throw SocketException.
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            stream.Read(new byte[4096], 0, 4096);
                            // Connection: close forces each try onto a new connection, so
                            // connections equals the number of tries.
                            var reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 500 Failed\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                            stream.Write(reply, 0, reply.Length);
                            // Interlocked because the test thread reads the count.
                            Interlocked.Increment(ref connections);
                        }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
            bool called = false;
            json = "unset";
            // Loopback URLs bypass the Phone proxy, so this request reaches the listener directly.
            HttpHelper.Request("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/x?a=1", (request, body, args) => { called = true; json = body; });
            // 15 seconds leaves room for both tries; the listener stops in finally so the thread
            // ends even on a timeout.
            try { Phone.Until(() => called, 15); }
            finally { listener.Stop(); }
            Assert.Null(json);
            // Two connections: the first try and one retry, no third.
            Assert.Equal(2, connections);
        }

        [Fact]
        public void JsonTryParse_reads_the_servers_answers_and_gives_null_for_anything_else()
        {
            var list = JsonTryParse.Parse<ApiList>("{\"data\":[{\"number\":\"7\",\"image\":{\"small\":\"http://x/s\"}}],\"link\":{\"next\":\"http://x?p=2\"}}");
            Assert.Equal("7", list.data[0].number);
            Assert.Equal("http://x?p=2", list.link.next);
            // A null device_id makes the whole result null, not an ApiInit with an empty field.
            Assert.Null(JsonTryParse.Parse<ApiInit>("{\"device_id\":null}"));
            // Text that is not JSON gives null instead of throwing.
            Assert.Null(JsonTryParse.Parse<ApiList>("not json"));
        }
    }
}
