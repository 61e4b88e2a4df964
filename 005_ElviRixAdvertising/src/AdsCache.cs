/*
 * Keeps the ads of one unit and ad type as an in-memory list and persists them to isolated
 * storage. Each ad's HTML goes to its own file in a folder for that unit and type. XML files hold
 * the ad list, the unit's ordered ad ids with a validity time, and a config shared by all units
 * with a generation counter and every unit's offset. Load wipes the whole cache root when the
 * stored version is empty or older than the app version, then reads config, unit and ads in that
 * order. Save writes ads, unit and config in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ElviRix.Advertising.Features;

namespace ElviRix.Advertising
{
    /// <summary>
    /// The list itself is the set of cached ads; Save writes the HTML and XML files from it, and
    /// Load appends to it from them.
    /// </summary>
    internal class AdsCache : List<AdCacheItem>
    {
        #region Constants

        /// <summary>
        /// Every path in this class sits under this folder in the application's isolated store, and
        /// Load can delete it wholesale.
        /// </summary>
        private const string RootFolder = "ElviRixAdsCache";
        private const string AdsRootFolder = "AdsData";
        private const string UnitsRootFolder = "UnitsData";
        private const string ConfigRootFolder = "Config";

        #endregion

        #region Fields

        /// <summary>
        /// Per unit and type: unit U1 of type Banner gives ElviRixAdsCache/AdsData/U1_Banner.Cache,
        /// the XML list of cached ads.
        /// </summary>
        private readonly string _adFileName;
        /// <summary>
        /// Unit file in UnitsData with the same unit_type naming, holding the ordered ad ids and
        /// the validity time.
        /// </summary>
        private readonly string _unitFileName;
        /// <summary>
        /// One config file for all units, since its path includes neither unit nor type.
        /// </summary>
        private readonly string _configFileName;

        #endregion

        #region Properties

        /// <summary>
        /// Each unit and type pair gets its own folder for ad pages, e.g. unit "U1" of type Banner
        /// maps to ElviRixAdsCache/AdsData/ElviRixAdsContent_U1_Banner.
        /// </summary>
        private string AdsContentFolder { get { return string.Format("{0}/{1}/ElviRixAdsContent_{2}_{3}", RootFolder, AdsRootFolder, UnitId, Type); } }
        /// <summary>
        /// Starts as a fresh zero offset for this unit; LoadConfig may swap in the instance read
        /// from the config file, which is then also the one held in the shared manager list.
        /// </summary>
        public AdOffset AdOffset { get; set; }
        /// <summary>
        /// Written to and read from the config file's Generation attribute.
        /// </summary>
        public int Generation { get; set; }
        public AdType Type { get; private set; }
        public string UnitId { get; private set; }
        /// <summary>
        /// Ad ids saved as Ad elements under AdList in the unit file; LoadUnit appends to this list
        /// without clearing it.
        /// </summary>
        public List<string> OrderedUnitAdsList { get; set; }
        /// <summary>
        /// Filled from the unit file's Time attribute, which SaveUnit sets to one hour after saving
        /// rather than from this property.
        /// </summary>
        public DateTime ValidateTime { get; set; }

        #endregion

        #region Constructor

        public AdsCache(string unitId, AdType type)
        {
            AdOffset = new AdOffset { UnitId = unitId, Type = type, Offset = 0 };
            Generation = 0;
            
            Type = type;
            UnitId = unitId;
            _adFileName = string.Format("{0}/{1}/{2}_{3}.Cache", RootFolder, AdsRootFolder, unitId, type);
            _unitFileName = string.Format("{0}/{1}/{2}_{3}.Cache", RootFolder, UnitsRootFolder, unitId, type);
            _configFileName = string.Format("{0}/{1}/Config", RootFolder, ConfigRootFolder);
            OrderedUnitAdsList = new List<string>();

            // Registers this offset only when no entry for the same unit id exists; the check
            // ignores Type, so caches of one unit id with different types find the first
            // registered entry and do not add their own.
            if (AdOffsetManager.GetManager().Offsets.FirstOrDefault(t => t.UnitId == AdOffset.UnitId) == null)
            {
                AdOffsetManager.GetManager().Offsets.Add(AdOffset);
            }
        }
        #endregion

        /// <summary>
        /// Kept in application settings rather than in the cache folder, so it survives the folder
        /// deletion in Load; empty when never set.
        /// </summary>
        public string CurrentVersion
        {
            get
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                if (settings.Contains("CurrentVersion"))
                    return (string)settings["CurrentVersion"];
                return string.Empty;
            }
            set
            {
                var settings = IsolatedStorageSettings.ApplicationSettings;
                if (settings.Contains("CurrentVersion"))
                    settings["CurrentVersion"] = value;
                else
                    settings.Add("CurrentVersion", value);
                // Persists the settings immediately so the stored version is there on the next
                // launch.
                settings.Save();
            }
        }

        /// <summary>
        /// Writes one ad's HTML as UTF-8 to &lt;content folder&gt;/&lt;AdId&gt;.html and records
        /// LocalId and a relative LocalUri on the item. Returns false without writing when the
        /// content is blank or the item already has a LocalUri. It neither adds the item to the
        /// list nor rewrites the ad XML file; Save does that.
        /// </summary>
        internal bool SaveAdCacheItem(AdCacheItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists(AdsContentFolder))
                    {
                        store.CreateDirectory(AdsContentFolder);
                    }
                    if (!string.IsNullOrWhiteSpace(item.Content) && item.LocalUri == null)
                    {
                        // The file name is the AdId, and FileMode.Create truncates, so two items
                        // with the same AdId share one file and the later write wins.
                        item.LocalId = item.AdId;
                        var fileName = AdsContentFolder + "/" + item.LocalId + ".html";
                        using (var stream = new IsolatedStorageFileStream(fileName, FileMode.Create, store))
                        {
                            var bytes = Encoding.UTF8.GetBytes(item.Content);
                            stream.Write(bytes, 0, bytes.Length);
                        }
                        item.LocalUri = new Uri(fileName, UriKind.Relative);
                    }
                    else
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                // Clearing both makes the item look unsaved again, so a later SaveAds picks it up
                // and retries the write.
                item.LocalId = null;
                item.LocalUri = null;
                return false;
            }
        }

        /// <summary>
        /// Each step swallows its own errors, so a failure in one does not stop the next.
        /// </summary>
        internal void Save()
        {
            SaveAds();
            SaveUnit();
            SaveConfig();
        }

        /// <summary>
        /// Rebuilds the config file from Generation and the offsets of all units in the shared
        /// manager, not just this one, replacing the old file; errors are ignored.
        /// </summary>
        internal void SaveConfig()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The root element is named Config because it reuses the folder constant.
                    var root = new XElement(ConfigRootFolder);
                    // Invariant culture keeps the number free of locale formatting so LoadConfig
                    // can parse it back.
                    var generationAttribute = new XAttribute("Generation", Generation.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    root.Add(generationAttribute);
                    var offsets = new XElement("Offsets");
                    root.Add(offsets);
                    foreach (var offset in AdOffsetManager.GetManager().Offsets)
                    {
                        var offsetElement = offset.ToXml();
                        offsets.Add(offsetElement);
                    }
                    using (var stream = new IsolatedStorageFileStream(_configFileName, FileMode.Create, store))
                    {
                        var bytes = Encoding.UTF8.GetBytes(root.ToString());
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the unit file with the unit id, an expiry time and the ordered ad ids; errors
        /// are ignored.
        /// </summary>
        internal void SaveUnit()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    var root = new XElement("Unit");
                    var idAttribute = new XAttribute("Id", UnitId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    root.Add(idAttribute);
                    // Saving at 10:00 stores 11:00; LoadUnit reads it back into ValidateTime.
                    var timeAttribute = new XAttribute("Time", DateTime.Now + TimeSpan.FromHours(1));
                    root.Add(timeAttribute);
                    var adListNode = new XElement("AdList");
                    root.Add(adListNode);
                    foreach (var ad in OrderedUnitAdsList)
                    {
                        var adNode = new XElement("Ad") { Value = ad };
                        adListNode.Add(adNode);
                    }
                    using (var stream = new IsolatedStorageFileStream(_unitFileName, FileMode.Create, store))
                    {
                        var bytes = Encoding.UTF8.GetBytes(root.ToString());
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Writes HTML for listed ads that have no file yet, merges back ads from the previous XML
        /// whose HTML still exists, then rewrites the XML from the list. With an empty list it
        /// deletes the content folder's files instead and writes an empty Ads element.
        /// </summary>
        private void SaveAds()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.DirectoryExists(AdsContentFolder))
                    {
                        store.CreateDirectory(AdsContentFolder);
                    }
                    // Names are captured before any writing, so the empty-list branch deletes only
                    // files that existed when the method started.
                    var adsHtmlFiles = store.GetFileNames(Path.Combine(AdsContentFolder, "*.*"));
                    if (Count > 0)
                    {
                        var unSavedAds = new List<AdCacheItem>();
                        foreach (var item in this)
                        {
                            // An item counts as saved only when it has a LocalId and that HTML
                            // file exists; anything else goes on to the write pass.
                            if (!string.IsNullOrWhiteSpace(item.LocalId))
                            {
                                var fileName = AdsContentFolder + "/" + item.LocalId + ".html";
                                if (store.FileExists(fileName))
                                {
                                    continue;
                                }
                            }

                            unSavedAds.Add(item);
                        }
                        foreach (var item in unSavedAds)
                        {
                            // Items that still hold a LocalUri but whose file is gone are not
                            // rewritten and stay in the list without content on disk.
                            if (!string.IsNullOrWhiteSpace(item.Content) && item.LocalUri == null)
                            {
                                item.LocalId = item.AdId;
                                var fileName = AdsContentFolder + "/" + item.LocalId + ".html";
                                using (var stream = new IsolatedStorageFileStream(fileName, FileMode.Create, store))
                                {
                                    var bytes = Encoding.UTF8.GetBytes(item.Content);
                                    stream.Write(bytes, 0, bytes.Length);
                                }
                                item.LocalUri = new Uri(fileName, UriKind.Relative);
                            }
                        }
                        //Update xml config cached file
                        using (var stream = new IsolatedStorageFileStream(_adFileName, FileMode.OpenOrCreate, store))
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                // A new or blank file is skipped. Otherwise each ad from the
                                // previous save whose HTML still exists and whose AdId is not
                                // already listed is appended, so older ads carry over across
                                // saves. A parse error jumps to the outer catch before the XML is
                                // rewritten.
                                var configXml = reader.ReadToEnd();
                                if (!string.IsNullOrEmpty(configXml.Trim()))
                                {
                                    var cachedRoot = XElement.Parse(configXml);
                                    var ads = cachedRoot.Elements("Ad");
                                    foreach (var ad in ads)
                                    {
                                        var cacheItem = AdCacheItem.FromXml(ad);
                                        if (cacheItem != null)
                                        {
                                            var fileName = AdsContentFolder + "/" + cacheItem.LocalId + ".html";
                                            if (store.FileExists(fileName))
                                            {
                                                if (this.FirstOrDefault(t => t.AdId == cacheItem.AdId) == null)
                                                {
                                                    Add(cacheItem);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                    else
                    {
                        // With no ads in memory, every file directly in the content folder is
                        // removed.
                        foreach(var file in adsHtmlFiles)
                        {
                            var deleteFile = Path.Combine(AdsContentFolder, file);
                            if (store.FileExists(deleteFile))
                            {
                                store.DeleteFile(deleteFile);
                            }
                        }
                    }

                    //Save appCache Ads
                    var root = new XElement("Ads");
                    // Items whose ToXml returns null are left out of the file.
                    foreach (var ad in this)
                    {
                        var adXml = ad.ToXml();
                        if (adXml != null)
                        {
                            root.Add(adXml);
                        }
                    }
                    // Create truncates, replacing the content read during the merge above.
                    using (var stream = new IsolatedStorageFileStream(_adFileName, FileMode.Create, store))
                    {
                        var bytes = Encoding.UTF8.GetBytes(root.ToString());
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Clears files and subfolders at every depth before deleting the folder, since the store
        /// only deletes empty directories.
        /// </summary>
        private void DeleteFolder(IsolatedStorageFile store, string folder)
        {
            if (store.DirectoryExists(folder))
            {
                var files = store.GetFileNames(Path.Combine(folder, "*.*"));
                foreach (var file in files)
                {
                    var deleteAddFile = Path.Combine(folder, file);
                    if (store.FileExists(deleteAddFile))
                    {
                        store.DeleteFile(deleteAddFile);
                    }
                }
                // Each subfolder is emptied bottom-up: its own subfolders go first by recursion,
                // then its files, then the folder itself.
                var subFolders = store.GetDirectoryNames(Path.Combine(folder, "*.*"));
                foreach (var sub in subFolders)
                {
                    if (store.DirectoryExists(folder + "/" + sub))
                    {
                        //Delete all subfolders
                        foreach (var nested in store.GetDirectoryNames(Path.Combine(folder + "/" + sub, "*.*")))
                        {
                            DeleteFolder(store, folder + "/" + sub + "/" + nested);
                        }
                        var subFolderFiles = store.GetFileNames(Path.Combine(folder + "/" + sub, "*.*"));
                        foreach (var file in subFolderFiles)
                        {
                            var deleteSubFile = Path.Combine(folder + "/" + sub, file);
                            if (store.FileExists(deleteSubFile))
                            {
                                store.DeleteFile(deleteSubFile);
                            }
                        }
                        store.DeleteDirectory(folder + "/" + sub);
                    }
                }
                // Succeeds only now that every file and subfolder has been removed.
                store.DeleteDirectory(folder);
            }
        }
        /// <summary>
        /// Resets the cache on a newer app version, makes sure the folder tree exists, then loads
        /// config, unit and ads. Errors in the setup are swallowed, but LoadConfig and LoadUnit
        /// have no catch of their own, so their errors reach the caller.
        /// </summary>
        internal void Load()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (string.IsNullOrEmpty(CurrentVersion) || new Version(CurrentVersion) < new Version(Utility.GetVersion()))
                    {
                        // The new version is stored before the delete, so a failed delete is not
                        // retried on a later Load.
                        CurrentVersion = Utility.GetVersion();
                        try
                        {
                            DeleteFolder(store, RootFolder);
                        }
                        catch { }
                    }
                    // Recreates the root and its three subfolders; the per-unit content folder is
                    // created by SaveAds or SaveAdCacheItem when first needed.
                    if (!store.DirectoryExists(RootFolder))
                    {
                        store.CreateDirectory(RootFolder);
                    }
                    if (!store.DirectoryExists(RootFolder + "/" + AdsRootFolder))
                    {
                        store.CreateDirectory(RootFolder + "/" + AdsRootFolder);
                    }
                    if (!store.DirectoryExists(RootFolder + "/" + UnitsRootFolder))
                    {
                        store.CreateDirectory(RootFolder + "/" + UnitsRootFolder);
                    }
                    if (!store.DirectoryExists(RootFolder + "/" + ConfigRootFolder))
                    {
                        store.CreateDirectory(RootFolder + "/" + ConfigRootFolder);
                    }
                }
            }
            catch
            {
            }
            // Runs even when the setup above failed; each loader checks the root folder itself.
            LoadConfig();
            LoadUnit();
            LoadAds();
        }

        /// <summary>
        /// Appends each Ad element from the ad XML whose HTML file exists. The list is not cleared
        /// and AdIds are not checked for duplicates, unlike the merge in SaveAds. A read or parse
        /// error stops silently and keeps the ads added so far.
        /// </summary>
        private void LoadAds()
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.DirectoryExists(RootFolder))
                    {
                        if (store.FileExists(_adFileName))
                        {
                            using (var stream = new IsolatedStorageFileStream(_adFileName, FileMode.Open, store))
                            {
                                using (var reader = new StreamReader(stream))
                                {
                                    var configXml = reader.ReadToEnd();
                                    var root = XElement.Parse(configXml);
                                    var ads = root.Elements("Ad");
                                    foreach (var ad in ads)
                                    {
                                        var cacheItem = AdCacheItem.FromXml(ad);
                                        if (cacheItem != null)
                                        {
                                            // Entries whose file is gone, as after the version
                                            // wipe, are dropped.
                                            var fileName = AdsContentFolder + "/" + cacheItem.LocalId + ".html";
                                            if (store.FileExists(fileName))
                                            {
                                                Add(cacheItem);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Reads the unit file into UnitId, ValidateTime and OrderedUnitAdsList. A malformed file
        /// or one without an AdList element throws to the caller.
        /// </summary>
        private void LoadUnit()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.DirectoryExists(RootFolder))
                {
                    if (store.FileExists(_unitFileName))
                    {
                        using (var stream = new IsolatedStorageFileStream(_unitFileName, FileMode.Open, store))
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var configXml = reader.ReadToEnd();
                                var root = XElement.Parse(configXml);
                                var attribute = root.Attribute("Id");
                                if (attribute != null)
                                {
                                    // The stored id replaces UnitId, but the file paths were
                                    // already built from the constructor's id.
                                    UnitId = attribute.Value;
                                }
                                attribute = root.Attribute("Time");
                                if (attribute != null)
                                {
                                    ValidateTime = Convert.ToDateTime(attribute.Value);
                                }
                                var ads = root.Element("AdList").Elements("Ad");
                                foreach (var ad in ads)
                                {
                                    OrderedUnitAdsList.Add(ad.Value);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads Generation and puts each stored offset into the shared manager list, replacing any
        /// entry with the same unit id, and adopts the one for this unit as AdOffset.
        /// </summary>
        private void LoadConfig()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.DirectoryExists(RootFolder))
                {
                    if (store.FileExists(_configFileName))
                    {
                        using (var stream = new IsolatedStorageFileStream(_configFileName, FileMode.Open, store))
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var configXml = reader.ReadToEnd();
                                var root = XElement.Parse(configXml);
                                var generationAttribute = root.Attribute("Generation");
                                int generation;
                                if (generationAttribute != null && int.TryParse(generationAttribute.Value, out generation))
                                {
                                    Generation = generation;
                                }
                                var offsets = root.Elements("Offsets").Elements("Offset");
                                foreach (var offsetElement in offsets)
                                {
                                    var offset = AdOffset.FromXml(offsetElement);
                                    if (offset != null)
                                    {
                                        // Removing first keeps one offset per unit id. If the
                                        // constructor registered a zero offset for U1 and the file
                                        // holds U1 at 3, the list ends with only the stored one
                                        // and AdOffset points to it.
                                        var removeOffset = AdOffsetManager.GetManager().Offsets.FirstOrDefault(t => t.UnitId == offset.UnitId);
                                        if (removeOffset != null)
                                        {
                                            AdOffsetManager.GetManager().Offsets.Remove(removeOffset);
                                        }
                                        AdOffsetManager.GetManager().Offsets.Add(offset);
                                        if (offset.UnitId == UnitId)
                                        {
                                            AdOffset = offset;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
