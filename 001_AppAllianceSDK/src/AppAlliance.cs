/*
 * Records which promoted apps the user clicked and posts them as JSON to a collector endpoint.
 * Clicks are queued in a static list; on deactivation, exit or an unhandled exception the queue is
 * serialized and saved to isolated storage through IOUtil, and the static constructor uploads one
 * saved file if the network is available. Init or OnActivated must supply a client name and
 * version before clicks are accepted. Uploads are asynchronous with a retry count, and each
 * successful upload loads and sends the next saved file, so stored files drain one per completed
 * request, while a batch that uses up its retries is written back to storage.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Windows;
using System.Net.NetworkInformation;
using System.Text;

namespace AppAllianceSDK
{
    public class AppAlliance
    {
        /// <summary>
        /// File-name prefix under which IOUtil saves and later finds batches.
        /// </summary>
        private const string PREFIX = "appunion";
        private const string URL = "http://collector.example/apppromote/api/collector";

        private static string StoreClientVersion;
        private static string StoreClient;

        /// <summary>
        /// Pending clicks not yet saved, shared by all static methods and cleared on each
        /// OnActivated.
        /// </summary>
        private static List<ClickedAppInfo> Clicks = new List<ClickedAppInfo>();

        /// <summary>
        /// Runs once before the first member access: it hooks the app's exit and crash events so
        /// queued clicks get persisted, then tries to send a previously saved batch; failures such
        /// as a missing current Application are swallowed.
        /// </summary>
        static AppAlliance()
        {
            try
            {
                Application.Current.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(Current_UnhandledException);
                Application.Current.Exit += new EventHandler(Current_Exit);
                // Startup sends only one saved file; any others follow from
                // client_UploadStringCompleted after each success.
                Current_Startup();
            }
            catch { }
        }   

        private static void Current_Startup()
        {
            try
            {
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    string content = LoadDumpInfo();
                    if (!string.IsNullOrEmpty(content))
                    {
                        // 3 is the retry budget, giving up to four attempts in total (counts 3, 2,
                        // 1, 0) before the content is written back to storage.
                        SendDumpInfo(content, 3);
                    }
                }
            }
            catch { }
        }

        private static void Current_Exit(object sender, EventArgs e)
        {
            WriteDumpInfo();
        }

        private static void Current_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            WriteDumpInfo();
        }

        /// <summary>
        /// Both values must be non-empty for the click methods to record anything, and both are
        /// written into every JSON batch.
        /// </summary>
        public static void Init(string storeClient, string storeClientVersion)
        {
            StoreClient = storeClient;
            StoreClientVersion = storeClientVersion;
        }

        public static void OnActivated(string storeClient, string storeClientVersion)
        {
            try
            {
                // Clearing drops clicks that an earlier OnDeActivated did not persist; the same
                // list is then reused for the new session.
                if (Clicks == null)
                    Clicks = new List<ClickedAppInfo>();
                else
                    Clicks.Clear();

                Init(storeClient, storeClientVersion);
            }
            catch { }
        }

        /// <summary>
        /// Persists queued clicks without clearing the list; clearing happens only in OnActivated.
        /// </summary>
        public static void OnDeActivated()
        {
            try
            {
                WriteDumpInfo();
            }
            catch { }
        }

        /// <summary>
        /// Only queues the click, which reaches the server after it is persisted and a later
        /// startup or successful upload loads it. Returns false when client data is missing or on
        /// any exception.
        /// </summary>
        public static bool AppClickedEvent(string clickedApplicationID, string position = "P1")
        {
            try
            {
                if (string.IsNullOrEmpty(StoreClient) || string.IsNullOrEmpty(StoreClientVersion))
                {
                    return false;
                }

                Clicks.Add(new ClickedAppInfo(clickedApplicationID, position));
                
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Online, the single click is sent at once; offline, it joins the queue to be persisted
        /// later. True means recorded or dispatched, not delivered.
        /// </summary>
        public static bool AppClickedAndSend(string clickedApplicationID, string position = "P1")
        {
            try
            {
                if (string.IsNullOrEmpty(StoreClient) || string.IsNullOrEmpty(StoreClientVersion))
                {
                    return false;
                }

                ClickedAppInfo clickedInfo = new ClickedAppInfo(clickedApplicationID, position);

                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    string content= DumpOneAppInfo(clickedInfo);
                    if(!string.IsNullOrEmpty(content))
                    {
                        SendDumpInfo(content, 3);
                    }
                }
                else
                {
                    Clicks.Add(clickedInfo);
                }

                return true;
            }
            catch { return false; }
        }
       
        private static string DumpInfo()
        {
            try
            {
                if (Clicks.Count == 0)
                {
                    return null;
                }

                StringBuilder builder = new StringBuilder();
                builder.Append("{\"client\":\"" + StoreClient + "\"");
                builder.Append(",\"version\":\"" + StoreClientVersion + "\"");
                builder.Append(",\"device\":\"" + SystemInfo.DeviceUniqueId + "\"");
                builder.Append(",\"click\":[");
                for (int i = 0; i < Clicks.Count; i++)
                {
                    builder.Append(Clicks[i].ToString());
                    builder.Append(",");
                }
                // Every click is followed by a comma, so the text ends in "},]}" and removing one
                // character at Length - 3 deletes that comma, leaving "}]}". Client, version and
                // device values are inserted as is.
                builder.Append("]}");
                string content = builder.ToString();
                //Remove the trailing "," before "]".
                return content.Remove(content.Length - 3, 1);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Same envelope as DumpInfo but with exactly one click, so there is no trailing comma to
        /// strip.
        /// </summary>
        private static string DumpOneAppInfo(ClickedAppInfo info)
        {
            try
            {
                StringBuilder builder = new StringBuilder();
                builder.Append("{\"client\":\"" + StoreClient + "\"");
                builder.Append(",\"version\":\"" + StoreClientVersion + "\"");
                builder.Append(",\"device\":\"" + SystemInfo.DeviceUniqueId + "\"");
                builder.Append(",\"click\":[");
                builder.Append(info.ToString());
                builder.Append("]}");
                return builder.ToString();
            }
            catch { }
            return null;
        }
        
        //keep the current info when Application is deactivated.
        private static void WriteDumpInfo()
        {
            try
            {
                // An empty queue saves nothing; otherwise each call creates a new timestamped file
                // holding the whole list.
                if (Clicks.Count > 0)
                {
                    string content = DumpInfo();
                    IOUtil.Write(PREFIX, content);
                }
            }
            catch { }
        }

        /// <summary>
        /// IOUtil.Read deletes the file it returns, so a loaded batch exists only in memory until
        /// its upload succeeds or it is written back.
        /// </summary>
        private static string LoadDumpInfo()
        {            
            try
            {
                string content = IOUtil.Read(PREFIX);
                return content;
            }
            catch { }
            return null;
        }

        //send the current info
        private static void SendDumpInfo(string info, int tryTime)
        {
            // If starting the request throws, it is retried at once with one fewer attempt;
            // asynchronous failures get the same counting in client_UploadStringCompleted.
            try
            {
                //sends a request to create a new data
                WebClient client = new WebClient();
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadStringCompleted += new UploadStringCompletedEventHandler(client_UploadStringCompleted);
                // The user state carries the payload and the remaining retry count so the
                // completion handler can resend or persist it.
                client.UploadStringAsync(new Uri(URL), "POST", info, new object[] { info, tryTime });
            }
            catch
            {
                // Post-decrement tests the old value, so with tryTime 0 the content goes to
                // storage instead of another attempt.
                if (tryTime-- > 0)
                {
                    SendDumpInfo(info, tryTime);
                }
                else
                {
                    // Written back as a new timestamped file that a later load will pick up.
                    IOUtil.Write(PREFIX, info);
                }
            }
        }

        /// <summary>
        /// A successful upload chains into sending the next stored file, so storage empties one
        /// file per success while the network stays up.
        /// </summary>
        private static void client_UploadStringCompleted(object sender, UploadStringCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    object[] userState = (object[])e.UserState;
                    int retryTimes = (int)userState[1];
                    if (retryTimes-- > 0)
                    {
                        SendDumpInfo((string)userState[0], retryTimes);
                    }
                    else
                    {
                        IOUtil.Write(PREFIX, (string)userState[0]);
                    }
                }
                else
                {
                    if (NetworkInterface.GetIsNetworkAvailable())
                    {
                        string content = LoadDumpInfo();
                        if (!string.IsNullOrEmpty(content))               
                        {
                            SendDumpInfo(content, 3);
                        }   
                    }   
                }
            }
            catch { }
        }
    }
}
