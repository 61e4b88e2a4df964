/*
 * Hosts the web view web1, which shows either a FAQ page built from baseUrl with the version,
 * version code and client id (tag "more") or an address stored under "url" in App.Current. irUrl
 * keeps the address in use for the refresh button and for opening it in the external browser. On
 * back navigation into the page, flags in App.Current decide whether to jump to MainPage or keep
 * going back. When the page leaves the navigation journal, the browser is detached from the page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using DorreTor.lang;
using Microsoft.Phone.Shell;
using System.ComponentModel;
using DorreTor.module;
using Microsoft.Phone.Tasks; 

namespace DorreTor
{
    public partial class Helper : PhoneApplicationPage
    {
        public Helper()
        {
            InitializeComponent();
            // Starts with the stored "url" value; the "more" tag later replaces it with the built
            // FAQ address.
            irUrl = App.Current.Get<string>("url");
            web1.LoadCompleted += new LoadCompletedEventHandler(web1_LoadCompleted);
            InitAppBar();
        }

        private void InitAppBar()
        {
            (this.ApplicationBar.Buttons[0] as ApplicationBarIconButton).Text = AppResource.BarReflash;
            (this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem).Text = AppResource.IeView;
        }
        /// <summary>
        /// The base address ends in "?", so the query pairs are appended right after it.
        /// </summary>
        string baseUrl = "http://www.faqsite.example/windowsphone-faq.html?";
        string irUrl = string.Empty;
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            try
            {
                // New navigations need a "tag" query value; without one no page is loaded.
                if (e.NavigationMode == NavigationMode.New)
                {
                    if (this.NavigationContext.QueryString.ContainsKey("tag"))
                    {
                        string tag = this.NavigationContext.QueryString["tag"];
                        if (tag == "more")
                        {
                            string lai = this.baseUrl;
                            // The values are appended without encoding; for example version 1.2,
                            // code 12 and client x give the base address followed by
                            // "version=1.2&version_code=12&client_id=x".
                            lai += "version=" + App.version;
                            lai += "&version_code=" + App.versionCode;
                            lai += "&client_id=" + App.clientId;
                            irUrl = lai;
                            this.web1.Source = new Uri(lai);
                        }
                        else
                        {
                            // For any other tag the browser watches outgoing links, and links to
                            // store app pages are reported unless the tag is "wel".
                            web1.Navigating += (s1, e1) =>
                            {
                                string u = e1.Uri.AbsoluteUri.ToLower();

                                //如果链接是AppStore的链接
                                if (u.Contains("zune://navigate/?phoneappid=") && !tag.Equals("wel"))
                                {
                                    // The id is the text between the first and second '='. For
                                    // example, the query "?phoneappid=abc" yields "abc", and the
                                    // case comes from the original Uri rather than the lowercased
                                    // copy.
                                    string appId = e1.Uri.Query.Split('=')[1];
                                    AppAllianceSDK.AppAlliance.AppClickedAndSend(appId, "P1");
                                }
                            };
                            // An exception thrown here, such as one from a missing "url" value, is
                            // swallowed by the catch below and leaves the browser empty.
                            web1.Source = new Uri(App.Current.Get<string>("url"));
                        }
                    }
                }
                else
                {
                    // With LodingImg set, the flag is cleared, the previous journal entry is
                    // dropped and MainPage is opened. Otherwise the recomm_app or Silder flag
                    // makes this page step back again when possible.
                    if (App.Current.LodingImg)
                    {
                        App.Current.LodingImg = false;
                        NavigationService.RemoveBackEntry();
                        Common.NaviToPage("/MainPage.xaml");
                    }
                    else if (App.Current.Get<bool>("recomm_app"))
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                    else if (App.Current.Get<bool>("Silder"))
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// After the page leaves the journal, the load handler is removed, the source is cleared
        /// and web1 is taken out of the visual tree.
        /// </summary>
        protected override void OnRemovedFromJournal(JournalEntryRemovedEventArgs e)
        {
            base.OnRemovedFromJournal(e);
                try
                {
                    web1.LoadCompleted -= new LoadCompletedEventHandler(web1_LoadCompleted);
                    this.web1.Source = null;
                    this.LayoutRoot.Children.Remove(web1);
                }
                catch
                {

                }
        }
        private void web1_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Stops the busy animation when a page finishes loading; the refresh button turns it
            // on again.
            this.busyIndicator.IsIndeterminate = false;
        }

        private void ApplicaMenu(object sender, EventArgs e)
        {
            try
            {
                WebBrowserTask web = new WebBrowserTask();
                // An empty or invalid irUrl makes the Uri constructor throw, and the exception is
                // swallowed without opening anything.
                web.Uri = new Uri(irUrl);
                web.Show();
            }
            catch
            {

            }
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            this.busyIndicator.IsIndeterminate = true;
            this.web1.Source = new Uri(irUrl);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            // With LodingImg set, the default back step is cancelled and MainPage is opened
            // instead, which matches what OnNavigatedTo does for this flag.
            if (App.Current.LodingImg)
            {
                App.Current.LodingImg = false;
                NavigationService.RemoveBackEntry();
                Common.NaviToPage("/MainPage.xaml");
                e.Cancel = true;
            }
            base.OnBackKeyPress(e);
        }
    }
}
