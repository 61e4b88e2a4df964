/*
 * Shows image results for a keyword passed as the "title" query parameter, using a SearchKey that
 * loads pages of items into its KeyList. On a new navigation the page sets the title and the
 * starting url, then requests the first page. After that, the list's DataRequested event asks for
 * each following page. When SearchKey reports that no further page exists, the list gets a "no
 * pictures" message if nothing arrived. Tapping an item either favourites it or opens the slider
 * view on the items loaded so far.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Telerik.Windows.Controls;
using DorreTor.module;
using System.Windows.Markup;
using DorreTor.lang;
using DorreTor.api;
using System.Windows.Navigation;
using System.Windows.Threading;
using DorreTor.pages;
using UmengSDK;

namespace DorreTor
{
    public partial class KeyImage : PhoneApplicationPage
    {
        /// <summary>
        /// Created in the constructor and used as the DataContext; set to null once the page leaves
        /// the journal.
        /// </summary>
        SearchKey Data;
        public KeyImage()
        {
            InitializeComponent();
            Data = new SearchKey();
            Data.empty += new SearchKey.Empty(Data_empty);
            DataContext = Data;
        }

        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
            // A new delegate instance removes the earlier subscription because delegates compare
            // equal by target and method. The event link is dropped here, before the reference is
            // cleared.
            Data.empty -= new SearchKey.Empty(Data_empty);
            Data = null;
            DataContext = null;
        }
        /// <summary>
        /// 自定义模板
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private DataTemplate GetTemplate(string msg)
        {
            if (msg != null)
            {
                // & is escaped first so that the &amp;, &lt; and &quot; added by the later
                // replacements are not escaped a second time. For example, a<b becomes a&lt;b
                // before it is placed in the Text attribute. A null msg leaves the attribute
                // empty.
                msg = msg.Replace("&", "&amp;").Replace("<", "&lt;").Replace("\"", "&quot;");
            }
            string xamlCode = "<DataTemplate         \r\n            xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\"     \r\n            xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\">  \r\n               <TextBlock Text=\"" + msg + "\" HorizontalAlignment=\"Center\" VerticalAlignment=\"Center\"/>\r\n            </DataTemplate>";
            DataTemplate mTemplate = (DataTemplate)XamlReader.Load(xamlCode);
            return mTemplate;
        }

        void Data_empty()
        {
            // Only an empty result set gets the message template; when pages did load, only the
            // virtualization mode changes.
            if (Data.KeyList.Count == 0)
            {
                listBox.EmptyContentTemplate = GetTemplate(string.Format(AppResource.KeyNoPic, Data.Title));
            }
            listBox.DataVirtualizationMode = Telerik.Windows.Controls.DataVirtualizationMode.Automatic;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // Back navigation keeps the list already loaded, so a request is made only on a
                // new navigation. Any exception raised here is swallowed.
                if (e.NavigationMode == NavigationMode.New)
                {
                    if (NavigationContext.QueryString.ContainsKey("title"))
                    {
                        string title = NavigationContext.QueryString["title"];
                        Data.Title = title;
                        Data.Key_Url = App.Current.ApiRoot.tag.image;
                        Data.RequestImgs();
                    }
                }
            }
            catch
            {

            }
        }

        private void listBox_ItemTap_1(object sender, ListBoxItemTapEventArgs e)
        {
            ApiItem item = listBox.SelectedItem as ApiItem;
            if (item != null)
            {
                // When App.Current.IsTap is set, the tap goes to favouriting and the flag is
                // cleared, so the next tap on an item navigates instead.
                if (App.Current.IsTap)
                {
                    App.Current.IsTap = false;
                    try
                    {
                        UmengAnalytics.onEvent("116", "点击右下角小图片收藏");
                        item.Fav();
                    }
                    catch
                    {

                    }
                }
                else
                {
                    // Passes the current Key_Url, which by now is the next-page url, or empty
                    // after the last page.
                    Common.NaviSilderViewPage(Data.KeyList, item, Data.Key_Url);
                }
            }
        }

        private void listBox_DataRequested_1(object sender, EventArgs e)
        {
            // Key_Url holds the next page's url after each response, so this call continues the
            // paging. Once Key_Url is empty the call does nothing.
            Data.RequestImgs();
        }
    }
}
