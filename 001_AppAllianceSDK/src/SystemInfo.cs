/*
 * Supplies the device ID sent with every batch, the platform's DeviceUniqueId bytes encoded as
 * Base64, read once and cached in a static field.
 */
using System;
using Microsoft.Phone.Info;

namespace AppAllianceSDK
{
    class SystemInfo
    {
        private static string _DeviceUniqueId;
        public static string DeviceUniqueId
        {
            get
            {
                try
                {
                    // On failure the getter returns an empty string and leaves the cache null, so
                    // the next call tries again.
                    if (_DeviceUniqueId == null)
                    {
                        byte[] uniqueId = (byte[])DeviceExtendedProperties.GetValue("DeviceUniqueId");
                        _DeviceUniqueId = Convert.ToBase64String(uniqueId);
                    }
                    return _DeviceUniqueId;
                }
                catch { return ""; }
            }
        }
    }
}
