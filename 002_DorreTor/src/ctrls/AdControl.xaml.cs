/*
 * Drives a slide-down advertisement panel: storyboards move AdPanel and AdHandle along Y, and the
 * handle's current Y offset is read back to tell hidden, resting and shown states apart. Under an
 * en-us UI culture the public animation methods do nothing. Tapping an ad reports its key to the
 * ad's Analyze URL, then opens either the phone store or the Helper page with the ad's link.
 * AdHeight and AdHandleHeight are re-announced through INotifyPropertyChanged on every resize so
 * XAML bindings follow the panel size.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.ComponentModel;
using System.Globalization;
using System.Windows.Threading;
using DorreTor.data;
using DorreTor.oauth;
using Microsoft.Phone.Tasks;

namespace DorreTor.ctrls
{
    public partial class AdControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Bound ad items; being an ObservableCollection, items added after construction appear in
        /// the list.
        /// </summary>
        public IList<DorreTor.data.AdData> AdData { get; set; }

        /// <summary>
        /// A subscriber returning false cancels AdShow; with no subscriber the panel is shown.
        /// </summary>
        public delegate bool AdShowingDelegate(AdControl ad);
        public event AdShowingDelegate AdShowing;

        /// <summary>
        /// Lowercased CurrentUICulture name, compared with "en-us" to switch the animations off.
        /// </summary>
        public string cultrreName { get; set; }

        public AdControl()
        {
            InitializeComponent();
            cultrreName = System.Globalization.CultureInfo.CurrentUICulture.Name.ToLower();
            AdData = new ObservableCollection<DorreTor.data.AdData>();
            DataContext = this;
        }

        /// <summary>
        /// The three state properties read the handle's TranslateTransform Y: positive means shown,
        /// zero is the resting position, negative means hidden; IsNormal is true both when shown
        /// and when resting.
        /// </summary>
        public bool IsShow
        {
            get
            {
                var y = (double)AdHandle.RenderTransform.GetValue(TranslateTransform.YProperty);
                return y > 0;
            }
        }

        public bool IsNormal
        {
            get
            {
                var y = (double)AdHandle.RenderTransform.GetValue(TranslateTransform.YProperty);
                return y >= 0;
            }
        }

        public bool IsHide
        {
            get
            {
                var y = (double)AdHandle.RenderTransform.GetValue(TranslateTransform.YProperty);
                return y < 0;
            }
        }

        public void AdReset()
        {
            if (cultrreName != "en-us")
                sbReset.Begin();
        }

        public void AdReset2()
        {
            if (cultrreName != "en-us")
                sbReset2.Begin();
        }

        public void AdShow()
        {
            if (cultrreName != "en-us")
            {
                bool flag = true;
                if (AdShowing != null)
                {
                    flag = AdShowing(this);
                }
                if (flag)
                {
                    // The show storyboard starts about 50 ms later on the UI thread; the one-shot
                    // timer stops itself after its first tick.
                    var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
                    timer.Tick += (s1, e1) =>
                    {
                        sbShow.Begin();
                        timer.Stop();
                    };
                    timer.Start();
                }
            }
        }

        public void AdHide()
        {
            if (cultrreName != "en-us")
                sbHide.Begin();
        }

        public double AdHeight
        {
            get
            {
                // Offset that puts the panel fully above its top edge plus 5 pixels, e.g.
                // ActualHeight 100 gives -105; Ad_SizeChanged applies the same formula.
                return AdPanel.ActualHeight * -1 - 5;
            }

        }

        public double AdHandleHeight
        {
            get
            {
                // For a panel 100 high and a handle 30 high: 100 - 30/1.5 + 50 = 130.
                return AdPanel.ActualHeight - (AdHandle.ActualHeight / 1.5) + 50;
            }
        }

        private void Ad_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-hides the panel at its new size, then raises notifications so bound values
            // recompute from the new ActualHeight.
            AdPanel.RenderTransform.SetValue(TranslateTransform.YProperty, e.NewSize.Height * -1 - 5);
            OnPropertyChanged("AdHeight");
            OnPropertyChanged("AdHandleHeight");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Ad_ItemClick(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var ad = lb.SelectedItem as DorreTor.data.AdData;
                if (ad != null)
                {
                    IDictionary<string, string> list = new Dictionary<string, string>();

                    // The ad's key is posted to its Analyze address before any navigation.
                    list.Add("key", ad.Key);

                    HttpPost post = new HttpPost();

                    post.PostUrl(ad.Analyze, list);

                    // For "wp7_store" the Link is used as a marketplace content identifier; any
                    // other key stores Link in app state under "url" for the Helper page.
                    if (ad.Key == "wp7_store")
                    {
                        var market = new MarketplaceDetailTask();
                        market.ContentIdentifier = ad.Link;
                        market.Show();
                    }
                    else
                    {
                        App.Current.Put("url", ad.Link);
                        module.Common.NaviToPage("/Helper.xaml?tag=adc");
                    }
                }
                // Clearing the selection lets the same ad be tapped again, since SelectionChanged
                // would not fire for an unchanged selection; any exception in this handler is
                // swallowed.
                lb.SelectedIndex = -1;
            }
            catch
            {
            }
        }

        private void Ad_Tapped(object sender, GestureEventArgs e)
        {
            var y = (double) AdHandle.RenderTransform.GetValue(TranslateTransform.YProperty);
            // An offset of exactly zero (resting) shows the ad through AdShow with its culture
            // check and AdShowing veto; any other offset plays sbReset2 directly.
            if (y == 0)
            {
                AdShow();
            }
            else
            {
                sbReset2.Begin();
            }
        }
    }
}
