/*
 * A Windows Phone page that browses content in pivot sections (specials, everyday, download
 * ranking, try luck, love ranking, tags) and keeps them all in one BrowseData context. The
 * constructor caches the three application bar buttons and removes the "everyday" section when
 * ApiRoot.filter is false. OnNavigatedTo runs its selection logic once, picking the pivot item
 * named by the "tag" query value and clearing isfirst, which lets pivot1_SelectionChanged swap the
 * bar buttons and request a section's data when its collection is empty. List taps navigate to
 * Special.xaml or Search.xaml with an escaped url and title, and the text box searches tags
 * through a "{kw}" URL template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.module;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.api;
using System.Windows.Media.Animation;
using System.Windows.Input;

namespace DorreTor
{
    public partial class Browse : PhoneApplicationPage
    {
        /// <summary>
        /// Cached once in init so reset can clear the bar and re-add only the buttons a section
        /// needs.
        /// </summary>
        private ApplicationBarIconButton btnHome;
        private ApplicationBarIconButton btnTag;
        private ApplicationBarIconButton btnLucky;
        private data.BrowseData Data { get; set; }
        /// <summary>
        /// Stays true until OnNavigatedTo succeeds once; while true, pivot1_SelectionChanged
        /// returns early. Once false, later visits to the page skip the query-string selection.
        /// </summary>
        private Boolean isfirst = true;
     
        public Browse()
        {
            InitializeComponent();
            // With filter true the text box gets the first '|'-separated segment of MainEtcTags,
            // otherwise the second.
            txtTagName.Text = App.Current.ApiRoot.filter ? AppResource.MainEtcTags.Split('|')[0] : AppResource.MainEtcTags.Split('|')[1];
            Data = new data.BrowseData();
           
            // Runs before init, so the cached buttons carry their localized Text, which
            // ApplicationBarIconButton_Click compares against.
            module.Common.LoaclizedApplicationBar(ApplicationBar);
            this.init();
            this.DataContext = Data;

            // Without the filter the "everyday" pivot item is removed, so pivot indexes found
            // later in OnNavigatedTo refer to the reduced list.
            if (!App.Current.ApiRoot.filter)
            {
                PivotItem i = null;
                foreach (PivotItem p in pivot1.Items)
                {
                    if ("everyday".Equals(p.Tag))
                    {
                        i = p;
                        break;
                    }
                }
                if (i != null)
                {
                    pivot1.Items.Remove(i);
                }
            }
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {

            // If ApiRoot is still null, isfirst is left true and the next navigation to the page
            // tries again.
            if (App.Current.ApiRoot == null || !this.isfirst)
            {
                return;
            }
            this.isfirst = false;
            if (NavigationContext.QueryString.ContainsKey("tag"))
            {
                // A "tag" query value is expected to come with a "title" value, which is read here
                // without a check.
                UmengSDK.UmengAnalytics.onEvent("111", NavigationContext.QueryString["title"]);
                string id = NavigationContext.QueryString["tag"];
                int index;
                // Finds the pivot item whose Tag equals the query value; if none matches, index
                // ends equal to Count and neither branch below runs.
                for (index = 0; index < pivot1.Items.Count; index++)
                {
                    if (((PivotItem)pivot1.Items[index]).Tag.ToString() == id)
                    {
                        break;
                    }
                }
                // Index 0 is usually already selected, so setting SelectedIndex would not change
                // the selection; the handler is called directly instead. For a match at index 2,
                // setting SelectedIndex = 2 raises the event, which loads that section.
                if (index == 0)
                {
                    pivot1_SelectionChanged(pivot1, null);
                }
                else if (index < pivot1.Items.Count)
                {
                    pivot1.SelectedIndex = index;
                }
			
                if (NavigationContext.QueryString.ContainsKey("focus"))
                {

                    // Queued on the dispatcher, so the focus call runs after OnNavigatedTo
                    // returns.
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.txKey.Focus();
                    });
                    
                }
            }
        }

      
        private void init()
        {
            // Assumes the XAML bar holds home, tag and lucky buttons at positions 0, 1 and 2.
            this.btnHome = base.ApplicationBar.Buttons[0] as ApplicationBarIconButton;
            this.btnTag = base.ApplicationBar.Buttons[1] as ApplicationBarIconButton;
            this.btnLucky = base.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
        }
        /// <summary>
        /// Home is always added first. "tag" adds btnTag and "tryluck" adds btnLucky; every other
        /// section shows only home.
        /// </summary>
        private void reset(string type)
        {
            base.ApplicationBar.Buttons.Clear();
            base.ApplicationBar.Buttons.Add(this.btnHome);
            switch (type)
            {
                case "tag":
                    base.ApplicationBar.Buttons.Add(this.btnTag);
                    return;
                case "tryluck":
                    base.ApplicationBar.Buttons.Add(this.btnLucky);
                    return;
            }
        }
        /// <summary>
        /// Chooses the action by the button's localized text, so each button's Text must equal the
        /// matching AppResource string.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            var button = sender as ApplicationBarIconButton;
            if (button.Text.Equals(AppResource.BarHome))
            {
                Common.GoHome(NavigationService);
            }else if (button.Text.Equals(AppResource.BarRetry))
            {
                // Luckies is cleared first so the retried request fills an empty list.
                this.Data.Luckies.Clear();
                this.Data.requestLucky(App.Current.ApiRoot.tryluck);
            }
            else if (button.Text.Equals(AppResource.BarReflash))
            {
                UmengSDK.UmengAnalytics.onEvent("104", "刷新标签");
                // Clearing the search box means the reloaded tag cloud replaces any search
                // results.
                this.txKey.Text = "";
                Data.TagData.Clear();
                this.Data.requestTag(App.Current.ApiRoot.tag.cloud);

            }
        }
        
        private void pivot1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (App.Current.ApiRoot == null)
            {
                return;
            }
            if (this.isfirst)
            {
                return;
            }
            // The selected item's Tag picks both the bar layout and which collection to fill.
            string tag = ((PivotItem)this.pivot1.Items[this.pivot1.SelectedIndex]).Tag.ToString();
            this.reset(tag);
            switch (tag)
            {
                case "special":
                    string surl = Common.GetUrl(tag);
                    // Each section requests data only while its collection is empty, so switching
                    // back to a loaded section reuses what is already held.
                    if (Data.Specials.Count == 0)
                    {
                        this.Data.requestSpecial(surl);
                    }
                    break;
                case "everyday":
                    string url = Common.GetUrl(tag);
                    if (Data.Everyday.Count == 0)
                    {
                        this.Data.requestEvery(url);
                    }
                    break;
                case "download_ranking":
                    string start = Common.GetUrl(tag);
                    if (Data.Tops.Count == 0)
                    {
                        this.Data.requestTop(start);
                    }
                    break;
                case "tryluck":
                    if (Data.Luckies.Count == 0)
                        this.Data.requestLucky(App.Current.ApiRoot.tryluck);
                    break;
                case "love_ranking":
                    string loves = Common.GetUrl(tag);
                    if (Data.Loves.Count == 0)
                    {
                        this.Data.requestLoves(loves);
                    }
                    break;
                case "tag":
                    // A typed keyword blocks the cloud request, so a tag search made earlier is
                    // not overwritten when the user returns to this section.
                    if (Data.TagData.Count == 0 && string.IsNullOrWhiteSpace(this.txKey.Text))
                    {
                        this.Data.requestTag(App.Current.ApiRoot.tag.cloud);
                    }
                    break;
                default:
                    break;
            }
        }

        private void specialList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.specialList.SelectedIndex == -1)
            {
                return;
            }
            SpecialApi.SpecialQ select = this.specialList.SelectedItem as SpecialApi.SpecialQ;

            // Both values are escaped so characters such as & or = in them cannot break the query
            // string.
            NavigationService.Navigate(new Uri(string.Format("/Special.xaml?url={0}",Uri.EscapeDataString(select.detail)) + "&title=" + Uri.EscapeDataString(select.name), UriKind.Relative));
            // Resetting to -1 re-enters this handler, which returns at the check above, and lets
            // the same item be tapped again.
            this.specialList.SelectedIndex = -1;

        }
        private void everyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox.SelectedIndex == -1)
            {
                return;
            }
            TagItem select = listBox.SelectedItem as TagItem;
            // type=every marks these results for Search.xaml; tag list taps below navigate there
            // without a type.
            NavigationService.Navigate(new Uri("/Search.xaml?type=every&url=" + Uri.EscapeDataString(select.url) + "&title=" + Uri.EscapeDataString(select.name), UriKind.Relative));
            listBox.SelectedIndex = -1;
        }

        private void tagList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.tagList.SelectedIndex == -1)
            {
                return;
            }
            TagItem tag = this.tagList.SelectedItem as TagItem;
            NavigationService.Navigate(new Uri("/Search.xaml?url=" + Uri.EscapeDataString(tag.url) + "&title=" + Uri.EscapeDataString(tag.name), UriKind.Relative));
            this.tagList.SelectedIndex = -1;
        }


        /// <summary>
        /// Clears only the text; the tag list keeps its data until the next search or refresh.
        /// </summary>
        private void PhoneTextBox_ActionIconTapped(object sender, EventArgs e)
        {
            this.txKey.Text = "";
        }

     
        /// <summary>
        /// Fades the opened image from transparent to opaque over 300 ms.
        /// </summary>
        private void EveryList_ImageOpen(object sender, RoutedEventArgs e)
        {
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard.SetTarget(da, sender as Image);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            sb.Children.Add(da);
            sb.Begin();
        }

        /// <summary>
        /// Same fade as EveryList_ImageOpen but over 100 ms.
        /// </summary>
        private void Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            Image myImage = sender as Image;
            Storyboard sb = new Storyboard();
            DoubleAnimation da = new DoubleAnimation();
            da.From = 0;
            da.To = 1;
            da.Duration = TimeSpan.FromMilliseconds(100);
            Storyboard.SetTarget(da, myImage);
            Storyboard.SetTargetProperty(da, new PropertyPath("Opacity"));
            sb.Children.Add(da);
            sb.Begin();
        }

        /// <summary>
        /// Enter starts the same search as Key_Click.
        /// </summary>
        private void txKey_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.ChangeYouText();
            }
        }

 


        /// <summary>
        /// Shows a message for blank input. Otherwise it replaces "{kw}" in the search template
        /// with the trimmed text, so a template "search/{kw}" with " rock " becomes "search/rock".
        /// When the search template is null, no request is made but focus still moves.
        /// </summary>
        private void ChangeYouText()
        {

            if (string.IsNullOrWhiteSpace(this.txKey.Text))
            {
                MessageBox.Show(AppResource.EtcKeyEmpty);
                return;
            }
            try
            {
                if (App.Current.ApiRoot.tag.search!=null)
                {
                    UmengSDK.UmengAnalytics.onEvent("112",this.txKey.Text.Trim());
                    string url = App.Current.ApiRoot.tag.search.Replace("{kw}", this.txKey.Text.Trim());
                    this.Data.requestTag(url);
                }
                // Moves focus from the text box to the tag list after the request is issued.
                this.tagList.Focus();
            }
            catch  { }
        }

        private void Key_Click(object sender, RoutedEventArgs e)
        {
            this.ChangeYouText();
        }



       
    }

}
