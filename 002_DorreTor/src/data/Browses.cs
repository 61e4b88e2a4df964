/*
 * Builds the tiles for the browse menu. Each `EtcItem` has an icon, a padded title, a key, a
 * colour and a width. `ApiRoot.filter` decides whether the "everyday" tile appears and whether the
 * last tile is double width. With the flag set there are 7 tiles, and without it 6. Any exception
 * stops the fill silently and keeps the tiles added so far.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DorreTor.data
{
    public class Browses
    {
        public IList<EtcItem> browser { get; set; } 
        public Browses()
        {
            // The list is created before `LoadBrowsers` runs, because that method only appends to
            // it.
            browser = new ObservableCollection<EtcItem>();
            LoadBrowsers();
        }

        public void LoadBrowsers()
        {
            try
            {
                // This is the width of a single tile, and every entry except a double-width last
                // tile uses it.
                double width = 223;
               
                // If `ApiRoot` is null, this throws and the catch below leaves the list empty.
                if (App.Current.ApiRoot.filter)
                {
                    browser.Add(new EtcItem() { Image = "/icon/browsers/meiri.png", Title = LoadText(lang.AppResource.MainEveryDay), key = "everyday", colors = "#8944AF", width = width });
                }
                browser.Add(new EtcItem() { Image = "/icon/browsers/paihang.png", Title = LoadText(lang.AppResource.MainEtcTops), key = "download_ranking", colors = "#ECC300", width = width });
                browser.Add(new EtcItem() { Image = "/icon/browsers/zhuanti.png", Title = LoadText(lang.AppResource.MainSpecial), key = "special", colors = "#69ADE3", width = width });
                browser.Add(new EtcItem() { Image = "/icon/browsers/shoucang.png", Title = LoadText(lang.AppResource.MainEtcLove), key = "love_ranking", colors = "#3B80BA", width = width });
                browser.Add(new EtcItem() { Image = "/icon/browsers/guess_like.png", Title = LoadText(lang.AppResource.Guess), key = "guess_like", colors = "#B93726", width = width });
                browser.Add(new EtcItem() { Image = "/icon/browsers/shouqi.png", Title = LoadText(lang.AppResource.MainEtcLucky), key = "tryluck", colors = "#DE7E0A", width = width });
                if (App.Current.ApiRoot.filter)
                {
                  
                    // When filtered, this tile spans two widths plus 5: 223 * 2 + 5 = 451.
                    browser.Add(new EtcItem() { Image = "/icon/browsers/tuwen.png", Title = "图文并茂", key = "img_text", colors = "#00BBFF", width = width * 2 + 5 });
                }
                else
                {
                    browser.Add(new EtcItem() { Image = "/icon/browsers/tuwen.png", Title = "图文并茂", key = "img_text", colors = "#00BBFF", width = width });
                }
            }
            catch
            {
            }
        }

        private string LoadText(string res)
        {
            // A fixed run of leading spaces is put before the resource text, so every title gets
            // the same indent.
            return string.Format("                {0}", res);
        }
    }
}
