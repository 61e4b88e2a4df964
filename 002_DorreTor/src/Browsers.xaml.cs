/*
 * Hosts a pivot page of six app lists (everyday, download ranking, special, love ranking, try-luck
 * and guess-like), each bound to a collection on one BrowsersData instance that reports back
 * through its urlEmpty event. Loading a pivot item runs pivot1_LoadedPivotItem, which shows only
 * the matching list via ClearData, swaps the app bar buttons via reset and requests data whenever
 * that list's collection is still empty. Taps on a list either favorite the item or navigate to a
 * detail or slider page, and the DataRequested handlers fetch more only while their own pivot item
 * is selected. When the page leaves the journal, Cld releases the images of realized list items
 * and the data context is dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using DorreTor.data;
using DorreTor.api;
using Telerik.Windows.Controls;
using Microsoft.Phone.Shell;
using DorreTor.module;
using DorreTor.lang;
using System.Windows.Media.Imaging;
using Microsoft.Live;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace DorreTor
{
    public partial class Browsers : PhoneApplicationPage
    {
        /// <summary>
        /// Backing view model for every list. It is set to null in OnRemovedFromJournal, and any
        /// handler that touches Data after that would fail.
        /// </summary>
        BrowsersData Data;
        /// <summary>
        /// One-shot flag read by pivot1_LoadedPivotItem: while it is true, the next call only
        /// clears it and returns without loading anything.
        /// </summary>
        bool isRemove;
        public Browsers()
        {
            // InitializeComponent must come first because init reads the XAML-defined
            // ApplicationBar buttons and the filter step below walks pivot1.
            InitializeComponent();
            this.Data = new BrowsersData();
            this.SetValue(RadSlideContinuumAnimation.ApplicationHeaderElementProperty, title);
            // Subscribed before any request is made so urlEmpty notifications raised by Data reach
            // Data_urlEmpty. OnRemovedFromJournal unsubscribes it.
            this.Data.urlEmpty += new BrowsersData.UrlEmpty(Data_urlEmpty);
            this.DataContext = this.Data;
            this.init();
            // When the filter flag is off, the "everyday" item is removed, which shifts every
            // later pivot index down by one; the query-string lookup runs against the
            // shifted indices.
            if (!App.Current.ApiRoot.filter)
            {
                PivotItem temp = null;
                // Finds the first item tagged "everyday". If no item has that tag, nothing is
                // removed.
                foreach (PivotItem p in this.pivot1.Items)
                {
                    if ("everyday".Equals(p.Tag))
                    {
                        temp = p;
                        break;
                    }
                }
                if (temp != null)
                {
                    this.pivot1.Items.Remove(temp);
                }
            }
        }
        private void data_comput(string msg)
        {
            // Builds a DataTemplate as XAML text whose only child is a centered, wrapping
            // TextBlock showing msg. The message is escaped first so quotes, angle brackets or a
            // leading brace cannot break the markup.
            string url = "<DataTemplate         \r\n" +
        "            xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"     \r\n" +
        "            xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">  \r\n" +
           "               <TextBlock  TextAlignment=\"Center\" TextWrapping=\"Wrap\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\" Text=\"" + EscapeXamlAttribute(msg) + "\" />\r\n" +
        "            </DataTemplate>";

            // XamlReader.Load parses the string at runtime, and the resulting template is what
            // lbGuess displays while it has no items.
            lbGuess.EmptyContentTemplate = (DataTemplate)(XamlReader.Load(url));
        }
        private static string EscapeXamlAttribute(string value)
        {
            // A null value becomes an empty string, and an empty string is returned unchanged.
            if (string.IsNullOrEmpty(value)) return value ?? string.Empty;
            // The ampersand is replaced first. If it were replaced later, the entities produced by
            // the other replacements would be escaped again, so "<" would end up as "&amp;lt;".
            string escaped = value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("\"", "&quot;").Replace("'", "&apos;");
            // In XAML, an attribute value that starts with "{" is parsed as a markup extension.
            // The "{}" prefix is the escape sequence that keeps the rest literal, so "{x}" becomes
            // "{}{x}".
            if (escaped.StartsWith("{"))
            {
                escaped = "{}" + escaped;
            }
            return escaped;
        }
        /// <summary>
        /// Handles urlEmpty from BrowsersData. type names the affected list, and msg optionally
        /// carries text to show in it.
        /// </summary>
        void Data_urlEmpty(string type, params string[] msg)
        {
            switch (type)
            {
                // For the paged lists the mode becomes OnDemandManual, so further pages are
                // fetched only through the list's manual load-more request.
                case "top": topList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                    break;
                case "special": specialList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                    break;
                case "love": loveList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
                    break;
                case "guess":
                    // A message replaces the guess list's empty content. With no message, the list
                    // is rebound to LikeData, which is also how lbGuess gets its source back after
                    // ApplicationBarIconButton_Click set it to null.
                    if (msg != null && msg.Count() > 0)
                    {
                        data_comput(msg[0]);
                    }
                    else
                    {
                        lbGuess.ItemsSource = Data.LikeData;
                    }
                    break;
                default:break;
            }
        }
        /// <summary>
        /// Releases image memory held by realized containers in all six lists. Each item is mapped
        /// to its container through its index in the matching Data collection; then the first Image
        /// in that container's visual tree is found and its bitmap is cleared. Items of another
        /// type are skipped by the as-casts. Cld is called only from OnRemovedFromJournal.
        /// </summary>
        private void Cld()
        {
            /*Everyday*/
            var rc_every = this.everyList.RealizedItems;
            foreach (var item in rc_every)
            {
                var tag = item as TagItem;
                if (tag != null)
                {
                    // IndexOf maps the realized item back to its position in the collection
                    // feeding the list, which is the index GetContainerFromIndex expects.
                    var index = this.Data.Everyday.IndexOf(tag);
                    var ui = this.everyList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    // Both the BitmapImage's UriSource and the Image's Source are cleared, so
                    // neither the bitmap nor the element keeps a reference to the picture.
                    bi.UriSource = null;
                    img.Source = null;
                }
            }
            /*Tops*/
            var rc_top = this.topList.RealizedItems;
            foreach (var _item in rc_top)
            {
                var tag = _item as ApiItem;
                if (tag != null)
                {
                    var index = this.Data.Tops.IndexOf(tag);
                    var ui = this.topList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    bi.UriSource = null;
                    img.Source = null;
                }

            }
            /* Special Item*/
            var rc_special = this.specialList.RealizedItems;
            foreach (var _item in rc_special)
            {
                // Special entries are SpecialQ objects rather than ApiItem, so this loop casts to
                // that type and looks them up in Specials.
                var tag = _item as DorreTor.api.SpecialApi.SpecialQ;
                if (tag != null)
                {
                    var index = this.Data.Specials.IndexOf(tag);
                    var ui = this.specialList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    bi.UriSource = null;
                    img.Source = null;
                }
            }
            /*Love Item*/
            var rc_love = this.loveList.RealizedItems;
            foreach (var _item in rc_love)
            {
                var tag = _item as ApiItem;
                if (tag != null)
                {
                    var index = this.Data.Loves.IndexOf(tag);
                    var ui = this.loveList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    bi.UriSource = null;
                    img.Source = null;
                }
            }
            /*Like Guess*/
            var rc_guess = this.lbGuess.RealizedItems;
            foreach (var _item in rc_guess)
            {
                var tag = _item as ApiItem;
                if (tag != null)
                {
                    var index = this.Data.LikeData.IndexOf(tag);
                    var ui = this.lbGuess.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    bi.UriSource = null;
                    img.Source = null;
                }
            }
            /*Lucky List*/
            var rc_lucky = this.luckList.RealizedItems;
            foreach (var _item in rc_lucky)
            {
                var tag = _item as ApiItem;
                if (tag != null)
                {
                    var index = this.Data.Luckies.IndexOf(tag);
                    var ui = this.luckList.GetContainerFromIndex(index) as RadDataBoundListBoxItem;
                    var img = Common.FindFirstElementInVisualTree<Image>(ui);
                    var bi = img.Source as BitmapImage;
                    bi.UriSource = null;
                    img.Source = null;
                }
            }
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Query parsing runs only on a fresh navigation, so returning to the page with Back
            // keeps whatever pivot item the user left selected.
            if (NavigationMode.New == e.NavigationMode)
            {
                // Without ApiRoot, neither the pivot selection nor the low-memory adjustment below
                // is made.
                if (App.Current.ApiRoot == null) return;
                if (this.NavigationContext.QueryString.ContainsKey("tag"))
                {
                    // Sends an analytics event carrying the query's title. The "title" key must be
                    // present whenever "tag" is, because the dictionary indexer throws for a
                    // missing key.
                    UmengSDK.UmengAnalytics.onEvent("111", NavigationContext.QueryString["title"]);
                    string tag = this.NavigationContext.QueryString["tag"];
                    int curr = 0;
                    // Linear search for the pivot item whose Tag equals the query's tag. A tag
                    // matching the third item stops at curr 2, while an unknown tag leaves curr
                    // equal to Items.Count.
                    for (; curr < this.pivot1.Items.Count; curr++)
                    {
                        if (((PivotItem)this.pivot1.Items[curr]).Tag.ToString() == tag)
                        {
                            break;
                        }
                    }
                    // Index 0 is already selected, so no selection change is made. When the filter
                    // flag is off, isRemove is set and the load handler is called with a null e;
                    // the handler returns at its isRemove check and clears the flag, so e is never
                    // read. Moving that check below any use of e would make this call throw.
                    if (curr == 0)
                    {
                        if (!App.Current.ApiRoot.filter)
                        {
                            this.isRemove = true;
                            pivot1_LoadedPivotItem(pivot1, null);
                        }
                    }
                    else
                    {
                        // Covers the not-found case, where curr equals Items.Count and nothing is
                        // selected.
                        if (curr < this.pivot1.Items.Count)
                        {
                            this.pivot1.SelectedIndex = curr;
                        }
                    }
                }
                // Deferred through the dispatcher so it runs after the current navigation work.
                // Under low memory, every header except the selected one is blanked and the pivot
                // is locked, leaving only the current list reachable. Any exception here is
                // swallowed.
                this.Dispatcher.BeginInvoke(() => {
                    if (App.Current.IsLowMemory)
                    {
                        try
                        {
                            var index = pivot1.SelectedIndex;
                            for (int i = 0; i < this.pivot1.Items.Count; i++)
                            {
                                if (i != index)
                                {
                                    (this.pivot1.Items[i] as PivotItem).Header = "";
                                }
                            }
                            pivot1.IsLocked = true;
                        }
                        catch { }
                    }
                });
            }
        }
        /// <summary>
        /// Localizes the menu item and both icon buttons, and stores button positions 0 and 1 as
        /// the lucky and guess buttons. reset clears ApplicationBar.Buttons and re-adds only these
        /// stored instances. The texts set here are also how ApplicationBarIconButton_Click tells
        /// the two buttons apart.
        /// </summary>
        private void init()
        {
            //应用菜单栏初始化
            (this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.BarHome;

            btnLucky = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            btnLucky.Text = AppResource.BarRetry;

            btnGuess = this.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            btnGuess.Text = AppResource.GuessTry;
        }
        /// <summary>
        /// Matches the app bar to the pivot tag: "tryluck" shows only the retry button and
        /// "guess_like" only the guess button, both in default mode. Any other tag leaves no
        /// buttons and a minimized bar.
        /// </summary>
        private void reset(string type)
        {
            this.ApplicationBar.Buttons.Clear();
            switch (type)
            {
                case "tryluck":
                    this.ApplicationBar.Buttons.Add(btnLucky);
                    this.ApplicationBar.Mode = ApplicationBarMode.Default;
                    break;
                case "guess_like":
                    this.ApplicationBar.Buttons.Add(btnGuess);
                    this.ApplicationBar.Mode = ApplicationBarMode.Default;
                    break;
                default:
                    this.ApplicationBar.Mode = ApplicationBarMode.Minimized;
                    break;
            }
        }
        /// <summary>
        /// Runs when the page leaves the back stack. It frees list images, detaches the urlEmpty
        /// handler, and drops Data and the DataContext. Cld reads Data, so it must run before Data
        /// is nulled. An exception in any step is swallowed and skips the steps after it.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            try
            {
                Cld();
                Data.urlEmpty -= Data_urlEmpty;
                Data = null;
                DataContext = null;
            }
            catch (Exception)
            {

            }
        }
        /*Everyday*/
        private void everyList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            // url and name are URI-escaped so characters such as & or ? inside them cannot split
            // the Search.xaml query string.
            if (this.everyList.SelectedItem == null) return;
            TagItem tag = this.everyList.SelectedItem as TagItem;
            DorreTor.module.Common.NaviToPage("/Search.xaml?type=every&url=" + Uri.EscapeDataString(tag.url) + "&title=" + Uri.EscapeDataString(tag.name));
        }
        /*Tops*/
        private void topList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.topList.SelectedItem as ApiItem;
            if (item != null)
            {
                // When the app-wide IsTap flag is set, the tap counts as a favorite action instead
                // of navigation. The flag is reset first so the next plain tap navigates, and
                // errors from the analytics call or Fav are ignored.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                    }
                    catch
                    {
                    }
                }
                else
                    DorreTor.module.Common.NaviSilderViewPage(Data.Tops, item, Data.Top_Url);
            }
        }
        /*Special*/
        private void specialList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            if (this.specialList.SelectedItem == null) return;
            SpecialApi.SpecialQ q = this.specialList.SelectedItem as SpecialApi.SpecialQ;
            // detail and name are escaped before being appended, for the same reason as the
            // everyday tap.
            DorreTor.module.Common.NaviToPage(string.Format("/Special.xaml?url={0}", Uri.EscapeDataString(q.detail)) + "&title=" + Uri.EscapeDataString(q.name));
        }
        /*Love*/
        private void loveList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.loveList.SelectedItem as ApiItem;
            if (item != null)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                    }
                    catch
                    {
                    }
                }
                else
                    DorreTor.module.Common.NaviSilderViewPage(Data.Loves, item, Data.Loves_Url);
            }
        }
        /*Luck*/
        private void luckList_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.luckList.SelectedItem as ApiItem;
            if (item != null)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        // After Fav, the try-luck list also clears its selection; the other tap
                        // handlers do not do this.
                        item.Fav();
                        ((RadDataBoundListBox)sender).SelectedItem = null;
                    }
                    catch
                    {
                    }
                }
                else
                    DorreTor.module.Common.NaviSilderViewPage(Data.Luckies, item, "");
            }
        }
        /*Screen,try agin or like_guess_again*/
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // Both icon buttons share this handler and are told apart by their Text, which init
            // set from AppResource. If either text changes elsewhere, the match fails and the
            // click does nothing.
            var btn = sender as ApplicationBarIconButton;
            if (btn.Text.Equals(AppResource.BarRetry))
            {
                // Retry detaches the list, empties Luckies and requests a fresh set, passing
                // luckList along with the request.
                this.luckList.ItemsSource = null;
                this.Data.Luckies.Clear();
                this.Data.requestLucky(App.Current.ApiRoot.tryluck, luckList);
            }
            else if (btn.Text.Equals(AppResource.GuessTry))
            {
                // Guess retry detaches lbGuess and empties LikeData. It requests again only when
                // ApiRoot, user and smart are all present; otherwise the list stays unbound.
                this.lbGuess.ItemsSource = null;
                this.Data.LikeData.Clear();
                if (App.Current.ApiRoot != null && App.Current.ApiRoot.user != null && App.Current.ApiRoot.user.smart != null)
                    this.Data.RequestGuessData(App.Current.ApiRoot.user.smart);
            }
        }
        /*Top*/
        private void topList_DataRequested_1(object sender, EventArgs e)
        {
            // A list's request for more data is honored only while its own pivot item is selected,
            // so a hidden list asking for data triggers no download.
            string tag = ((PivotItem)this.pivot1.Items[pivot1.SelectedIndex]).Tag.ToString();
            if (tag == "download_ranking")
            {
                this.Data.requestTop(this.Data.Top_Url);
            }
        }
        /*Love*/
        private void loveList_DataRequested_1(object sender, EventArgs e)
        {
            // Same selection check as the top list, keyed on "love_ranking" and continuing from
            // Loves_Url.
            string tag = ((PivotItem)this.pivot1.Items[pivot1.SelectedIndex]).Tag.ToString();
            if (tag == "love_ranking")
            {
                this.Data.requestLoves(this.Data.Loves_Url);
            }
        }
        /*Like*/
        private void lbGuess_ItemTap(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = this.lbGuess.SelectedItem as ApiItem;
            if (item != null)
            {
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengSDK.UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                    }
                    catch
                    {
                    }
                }
                else
                    DorreTor.module.Common.NaviSilderViewPage(Data.LikeData, item, "");
            }
        }
        private void specialList_DataRequested(object sender, EventArgs e)
        {
            // Same selection check, keyed on "special" and continuing from Special_Url.
            string tag = ((PivotItem)this.pivot1.Items[pivot1.SelectedIndex]).Tag.ToString();
            if (tag == "special")
            {
                this.Data.requestSpecial(this.Data.Special_Url);
            }
        }
        private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
        {
            DorreTor.module.Common.GoHome(this.NavigationService);
        }

        /// <summary>
        /// Assigned by init; reset re-adds them after clearing the bar, so they must be set before
        /// any pivot item loads.
        /// </summary>
        ApplicationBarIconButton btnLucky;
        ApplicationBarIconButton btnGuess;
        /// <summary>
        /// Visibility is keyed by the tag of the pivot item at the given index, so the list shown
        /// matches the selected item even when "everyday" was removed.
        /// </summary>
        private void ClearData(int index)
        {
            // Exactly one list is made visible for a known tag; for example, "special" shows only
            // specialList. An unknown tag collapses all six lists.
            string tag = ((PivotItem)this.pivot1.Items[index]).Tag.ToString();
            everyList.Visibility = (tag == "everyday") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            topList.Visibility = (tag == "download_ranking") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            specialList.Visibility = (tag == "special") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            loveList.Visibility = (tag == "love_ranking") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            lbGuess.Visibility = (tag == "guess_like") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            luckList.Visibility = (tag == "tryluck") ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }
        /// <summary>
        /// Runs whenever a pivot item loads, and also once directly from OnNavigatedTo with a null
        /// e.
        /// </summary>
        private void pivot1_LoadedPivotItem(object sender, PivotItemEventArgs e)
        {
            if (App.Current.ApiRoot == null)
                return;
            // Consumes the one-shot flag set in OnNavigatedTo. This check must stay before e is
            // read, because that call passes null.
            if (this.isRemove)
            {
                this.isRemove = false;
                return;
            }
            // Visibility follows SelectedIndex, while the tag used for the app bar and the data
            // load comes from e.Item.
            this.ClearData(this.pivot1.SelectedIndex);
            string tag = ((PivotItem)e.Item).Tag.ToString();
            this.reset(tag);
            string url;
            // Each case loads only when its collection is empty, so revisiting an item reuses data
            // already loaded. The source is set to null and back to the collection to force a
            // rebind before the request fills it.
            switch (tag)
            {
                case "everyday":
                    url = Common.GetUrl(tag);
                    if (this.Data.Everyday.Count == 0)
                    {
                        this.everyList.ItemsSource = null;
                        this.everyList.ItemsSource = this.Data.Everyday;
                        this.Data.requestEvery(url);
                    }
                    break;
                case "download_ranking":
                    url = Common.GetUrl(tag);
                    if (this.Data.Tops.Count == 0)
                    {
                        this.topList.ItemsSource = null;
                        this.topList.ItemsSource = this.Data.Tops;
                        this.Data.requestTop(url);
                    }
                    break;
                case "special":
                    string gurl = Common.GetUrl(tag);
                    if (this.Data.Specials.Count == 0)
                    {
                        this.specialList.ItemsSource = null;
                        this.specialList.ItemsSource = this.Data.Specials;
                        this.Data.requestSpecial(gurl);
                    }
                    break;
                case "love_ranking":
                    gurl = Common.GetUrl(tag);
                    if (this.Data.Loves.Count == 0)
                    {
                        this.loveList.ItemsSource = null;
                        this.loveList.ItemsSource = this.Data.Loves;
                        this.Data.requestLoves(gurl);
                    }
                    break;
                case "tryluck":
                    // Try-luck takes its URL from ApiRoot.tryluck instead of Common.GetUrl and
                    // passes luckList to the request.
                    if (this.Data.Luckies.Count == 0)
                    {
                        this.luckList.ItemsSource = null;
                        this.luckList.ItemsSource = this.Data.Luckies;
                        this.Data.requestLucky(App.Current.ApiRoot.tryluck, luckList);
                    }
                    break;
                case "guess_like":
                    if (this.Data.LikeData.Count == 0)
                    {
                        this.lbGuess.ItemsSource = null;
                        this.lbGuess.ItemsSource = this.Data.LikeData;
                        // Like the retry button handler, this path checks user and smart
                        // for null before the request.
                        if (App.Current.ApiRoot.user != null && App.Current.ApiRoot.user.smart != null)
                            this.Data.RequestGuessData(App.Current.ApiRoot.user.smart);
                    }
                    break;
                default: break;
            }
        }
    }
}
