/*
 * Gives the clock and network checks that the page logic uses. getLocalTime returns whole seconds
 * since 1970 by the device's local clock, the unit in which page windows and cache ages are
 * compared. InitNetName resolves a host name through the phone's network API and maps the
 * interface that answered onto wifi, 2G or 3G flags. It blocks the calling thread until the
 * callback fires or about ten seconds pass.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Net.NetworkInformation;
using System.Threading;

namespace prirelor
{
    public class WelCommon
    {
        public static long getLocalTime()
        {
            DateTime dtStart = new DateTime(1970, 1, 1);
            // DateTime.Now is local time, so the value shifts with the time zone. Integer division
            // by 10,000,000 ticks per second drops the fraction, so 2.5 seconds after the epoch
            // gives 2.
            long lTime = (long)((DateTime.Now.Ticks - dtStart.Ticks) / (10000000));
            return lTime;           
        }
        /// <summary>
        /// All flags start false, and that is also the result when resolution fails, times out or
        /// reports no interface.
        /// </summary>
        public static JNetwork InitNetName()
        {
            JNetwork net = new JNetwork()
            {
                is_wifi = false,
                is_2g = false,
                is_3g = false
            };
            // Stays true until the callback finishes its mapping; together with the event it ends
            // the wait loop below.
            bool b = true;
            ManualResetEvent done = new ManualResetEvent(false);
            try
            {
                DeviceNetworkInformation.ResolveHostNameAsync(new System.Net.DnsEndPoint("www.baidu.com", 80), new NameResolutionCallback((NameResolutionResult handle) =>
                {
                    try
                    {
                        NetworkInterfaceInfo in_info = handle.NetworkInterface;
                        if(in_info != null) {
                            switch (in_info.InterfaceType)
                            {
                                case NetworkInterfaceType.MobileBroadbandGsm:
                                case NetworkInterfaceType.MobileBroadbandCdma:
                                    // GPRS, 1xRTT and EDGE count as 2G; any other cellular subtype
                                    // counts as 3G.
                                    switch (in_info.InterfaceSubtype)
                                    {
                                        case NetworkInterfaceSubType.Cellular_GPRS:
                                        case NetworkInterfaceSubType.Cellular_1XRTT:
                                        case NetworkInterfaceSubType.Cellular_EDGE:
                                            net.is_wifi = false;
                                            net.is_2g = true;
                                            net.is_3g = false;
                                            break;
                                        default:
                                            net.is_wifi = false;
                                            net.is_2g = false;
                                            net.is_3g = true;
                                            break;
                                    }
                                    break;
                                // Wi-Fi sets only is_wifi; any other interface type leaves all
                                // flags false.
                                case NetworkInterfaceType.Wireless80211:
                                    net.is_wifi = true;
                                    net.is_2g = false;
                                    net.is_3g = false;
                                    break;
                            }
                        }
                        // Cleared only after the mapping. The finally that follows signals the
                        // event even if the mapping throws, so the wait ends either way.
                        b = false;
                    }
                    catch { }
                    finally { done.Set(); }
                }),null);
                // Waits in up to 100 steps of at most 100 ms each, so a callback that never
                // arrives holds the caller for about ten seconds.
                int i = 100;
                while (b && i-- > 0)
                {
                    done.WaitOne(100);
                }
            }
            catch { }
            return net;
        }
    }
}
