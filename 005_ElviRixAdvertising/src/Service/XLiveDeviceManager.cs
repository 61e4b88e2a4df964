/*
 * Reads identifying and descriptive information from the phone's DeviceExtendedProperties and
 * DeviceStatus and returns each item as a string. The methods are independent static lookups with
 * no shared state. Only GetDeviceUniqueId transforms its raw value, and only it catches failures
 * and replaces them with an InvalidOperationException.
 */
using System;
using System.Globalization;
using Microsoft.Phone.Info;

namespace ElviRix.Advertising.Service
{
    /// <summary>
    /// XLive Device Manager
    /// </summary>
    internal static class XLiveDeviceManager
    {
        /// <summary>
        /// Get Device Unique Id
        /// </summary>
        public static string GetDeviceUniqueId()
        {
            var result = "";
            try
            {
                // A missing value, or one that is not a byte array, leaves the result as an empty
                // string.
                var val = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
                if (val != null)
                {
                    foreach (var item in val)
                    {
                        // Each byte becomes three decimal digits, left-padded with zeros: 7 gives
                        // "007", 42 gives "042" and 255 stays "255", so the id has three digits
                        // per byte.
                        var t = item.ToString(CultureInfo.InvariantCulture);
                        if (1 == t.Length)
                            t = "00" + t;
                        else if (2 == t.Length)
                            t = "0" + t;
                        result += t;
                    }
                }
            }
            catch
            {
                // Any failure while reading the property is replaced by this exception, whose
                // message names the manifest capabilities to enable.
                throw new InvalidOperationException("Make sure to enable ID_CAP_IDENTITY_DEVICE, ID_CAP_IDENTITY_USER and ID_CAP_WEBBROWSERCOMPONENT in WMAppManifest.xml");
            }

            return result;
        }

        /// <summary>
        /// Get OS
        /// </summary>
        public static string GetOS()
        {
            return "Windows_Phone";
        }

        /// <summary>
        /// Get OS Version
        /// </summary>
        public static string GetOSVersion()
        {
            // Appends the Version's default string form after the fixed prefix.
            return "WindowsPhone_" + Environment.OSVersion.Version;
        }

        /// <summary>
        /// Get Device Name
        /// </summary>
        public static string GetDeviceName()
        {
            return DeviceStatus.DeviceName;
        }

        /// <summary>
        /// Get Device Firmware Version
        /// </summary>
        public static string GetDeviceFirmwareVersion()
        {
            return DeviceStatus.DeviceFirmwareVersion;
        }

        /// <summary>
        /// Get Device Hardware Version
        /// </summary>
        public static string GetDeviceHardwareVersion()
        {
            return DeviceStatus.DeviceHardwareVersion;
        }

        /// <summary>
        /// Get Device Manufacturer
        /// </summary>
        public static string GetDeviceManufacturer()
        {
            return DeviceStatus.DeviceManufacturer;
        }

        /// <summary>
        /// Get Device Total Memory
        /// </summary>
        public static string GetDeviceTotalMemory()
        {
            // Invariant culture keeps the number free of culture-specific formatting.
            return DeviceStatus.DeviceTotalMemory.ToString(CultureInfo.InvariantCulture);
        }


    }
}
