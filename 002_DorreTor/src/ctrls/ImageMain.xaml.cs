/*
 * Shows a screen-high overlay of an image, its text and link buttons. The content comes from the
 * ApiItem that the previous page stored under "item". A link button stores the chosen URL under
 * "url" and navigates to the helper page's detail view. After a short DispatcherTimer delay it
 * raises tap so the host can react. Hide works the same way: it plays sbHide and raises tap after
 * 200 ms.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using DorreTor.module;
using DorreTor.api;

namespace DorreTor.ctrls
{
    public partial class ImageMain : UserControl
    {
        public event Tap tap;

        public ImageMain()
        {
            this.InitializeComponent();
            this.data = new ImageMainData();
            this.DataContext = this.data;
            // The grid is sized to the host content height so the overlay fills the screen.
            this.grid.Height = App.Current.Host.Content.ActualHeight;
        }

        private void Button_Click(Object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            I_Text.Urls data = btn.Tag as I_Text.Urls;
            if (data != null)
            {
                App.Current.Put("url", data.link);
                Common.NaviToPage("/Helper.xaml?tag=detial");
            }
            // The timer is started even when the button has no Urls tag, so tap is raised 100 ms
            // after every click. Stopping in the first Tick makes it fire only once.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += delegate(Object s1, EventArgs e1)
            {
                timer.Stop();
                if (this.tap != null)
                {
                    this.tap.Invoke();
                }
            };
            timer.Start();
        }

        private void Hide()
        {
            this.sbHide.Begin();
            // tap is raised 200 ms after sbHide begins, not on the storyboard's completion.
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(200);
            timer.Tick += delegate(Object s1, EventArgs e1)
            {
                timer.Stop();
                if (this.tap != null)
                {
                    this.tap.Invoke();
                }
            };
            timer.Start();
        }

        private ImageMainData data;
    }

    public class ImageMainData
    {
        public List<I_Text.Urls> Items { get; set; }

        /// <summary>
        /// Reads the item that the previous page put under "item". Without one, the overlay stays
        /// empty.
        /// </summary>
        public ImageMainData()
        {
            ApiItem it = App.Current.Get<ApiItem>("item");

            if (it != null)
            {
                // An item must carry a non-null image_text, or these reads throw.
                this.image = it.image_text.image;
                this.text = it.image_text.info_text;
                // Items stays null when the item has no urls, leaving no link buttons to bind.
                if (it.image_text.urls != null)
                {
                    this.Items = new List<I_Text.Urls>();
                    it.image_text.urls.ForEach(n =>
                    {
                        this.Items.Add(n);
                    });
                }
            }
        }

        public String image { get; set; }
        public String text { get; set; }
    }
}
