/*
 * Reads the AppPlatformVersion attribute from the root of the app manifest once, on first use of
 * the class; if the file cannot be loaded or lacks the attribute, the property stays null.
 */
using System.Xml.Linq;

namespace ElviRix.Advertising
{
    internal static class ManifestCapabilities
    {
        private const string ManifestFile = "WMAppManifest.xml";
        private const string AppPlatformVersionAttribute = "AppPlatformVersion";

        internal static string AppPlatformVersion { get; private set; }

        static ManifestCapabilities()
        {
            try
            {
                var doc = XElement.Load(ManifestFile);
                var attribute = doc.Attribute(AppPlatformVersionAttribute);

                if (attribute != null)
                {
                    AppPlatformVersion = attribute.Value;
                }
            }
            catch 
            { 
            }
        }
    }
}
