/*
 * Keeps a URL and a title per numeric tile id as two settings keys, "TileUrl-{id}" and
 * "TileTitle-{id}", reads them back with an empty-string default, and Clear drops stored entries
 * whose id isn't in a kept list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text.RegularExpressions;

namespace DorreTor.module
{
    [Obsolete]
    public class TileSettingHelper : SettingHelper
    {
        public static void AddOrUpdateValue(int id, string url, string title)
        {
            AddOrUpdateValue("TileUrl-" + id, url);
            AddOrUpdateValue("TileTitle-" + id, title);
        }

        public static string GetUrl(int id)
        {
            return GetValueOrDefault<string>("TileUrl-" + id, "");
        }

        public static string GetTitle(int id)
        {
            return GetValueOrDefault<string>("TileTitle-" + id, "");
        }

        public static void Clear(IList<int> array)
        {
            // Matching keys are gathered first so settings isn't changed while its Keys are
            // enumerated.
            var temp = new List<string>();
            // "Url" has 3 letters and "Title" 5, so both key forms match; "TileTitle-12" captures
            // 12.
            var r = new Regex("Tile.{3,5}-(\\d+)");
            foreach (string key in settings.Keys)
            {
                if (r.IsMatch(key))
                {
                    var i = int.Parse(r.Match(key).Groups[1].Value);
                    if (!array.Contains(i))
                    {
                        temp.Add(key);
                    }
                }
            }
            // Save runs only when something was removed.
            if (temp.Count > 0)
            {
                foreach (string s in temp)
                {
                    settings.Remove(s);
                }
                Save();
            }
        }
    }
}
