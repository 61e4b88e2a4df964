// Stand-in for a few small platform types: designer detection (never in a designer here),
// Microsoft.Devices (a device, not the emulator), IsolatedStorageSettings (a dictionary saved to
// a file in the app's storage) and XNA's dispatcher, media library and sound.
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;

namespace System.ComponentModel
{
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
        public static bool GetIsInDesignMode(Windows.DependencyObject element) { return false; }
    }
}

namespace Microsoft.Devices
{
    public enum DeviceType { Emulator, Device }

    public static class Environment
    {
        public static DeviceType DeviceType { get { return DeviceType.Device; } }
    }

    public class VibrateController
    {
        public static VibrateController Default { get; } = new VibrateController();
        /// <summary>
        /// Start and Stop do nothing in this stub, whereas the phone's controller vibrates the
        /// device for the given duration and ends the vibration early on Stop.
        /// </summary>
        public void Start(System.TimeSpan duration) { }
        public void Stop() { }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings: a dictionary saved to a file in the app's storage.</summary>
    public sealed class IsolatedStorageSettings : Dictionary<string, object>
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings app;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return app ?? (app = Load()); }
        }

        /// <summary>Forgets the loaded settings (the host starts a new process).</summary>
        public static void Reset() { app = null; }

        [DataContract]
        class Entry
        {
            [DataMember] public string Key;
            [DataMember] public string Type;
            [DataMember] public string Json;
        }

        static IsolatedStorageSettings Load()
        {
            var s = new IsolatedStorageSettings();
            try
            {
                var iso = IsolatedStorageFile.GetUserStoreForApplication();
                if (!iso.FileExists(FileName)) return s;
                using (var f = iso.OpenFile(FileName, FileMode.Open))
                {
                    var entries = (List<Entry>)new Runtime.Serialization.Json.DataContractJsonSerializer(typeof(List<Entry>)).ReadObject(f);
                    foreach (var e in entries)
                    {
                        var t = Type.GetType(e.Type);
                        if (t == null) continue;
                        using (var ms = new MemoryStream(Text.Encoding.UTF8.GetBytes(e.Json)))
                            s[e.Key] = new Runtime.Serialization.Json.DataContractJsonSerializer(t).ReadObject(ms);
                    }
                }
            }
            catch (Exception) { }
            return s;
        }

        public void Save()
        {
            var entries = new List<Entry>();
            foreach (var kv in this)
            {
                if (kv.Value == null) continue;
                var t = kv.Value.GetType();
                using (var ms = new MemoryStream())
                {
                    new Runtime.Serialization.Json.DataContractJsonSerializer(t).WriteObject(ms, kv.Value);
                    entries.Add(new Entry { Key = kv.Key, Type = t.AssemblyQualifiedName, Json = Text.Encoding.UTF8.GetString(ms.ToArray()) });
                }
            }
            var iso = IsolatedStorageFile.GetUserStoreForApplication();
            using (var f = iso.OpenFile(FileName, FileMode.Create))
                new Runtime.Serialization.Json.DataContractJsonSerializer(typeof(List<Entry>)).WriteObject(f, entries);
        }

        public bool Contains(string key) { return ContainsKey(key); }

        public bool TryGetValue<T>(string key, out T value)
        {
            if (base.TryGetValue(key, out var v) && v is T t) { value = t; return true; }
            value = default(T);
            return false;
        }
    }
}

namespace System.Net
{
    /// <summary>The phone's URL and HTML encoding helpers; the framework's WebUtility does the work.</summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string HtmlEncode(string html) { return WebUtility.HtmlEncode(html); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}
