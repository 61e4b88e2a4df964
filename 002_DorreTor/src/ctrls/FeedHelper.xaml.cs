/*
 * Fills labels and hyperlink captions from the '|'-separated SchFeedHelper resource. When a
 * hyperlink is clicked, it passes that hyperlink's Tag text to _Select subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class FeedHelper : UserControl
    {
        public event Sel _Select;
        public FeedHelper()
        {
            InitializeComponent();
            BindItems();
        }

        private void BindItems()
        {
            // Pieces 0 to 17 are all needed. A shorter string throws at the first missing index,
            // and the empty catch stops there, so every control assigned after that point keeps
            // its XAML content.
            try
            {
                string[] datas = lang.AppResource.SchFeedHelper.Split('|');

                one.Text = datas[0];
                two.Text = datas[1].Trim();
                linHelper.Content = datas[2];
                ling.Text = datas[3];
                three.Text = datas[4];
                four.Text = datas[5].Trim();
                tww.Text = datas[7].Trim();
                linUpdate.Content = datas[6];
                five.Text = datas[8];
                six.Text = datas[9].Trim();
                senev.Text = datas[10];
                eight.Text = datas[11].Trim();
                linRequest.Content = datas[12];
                ling2.Text = datas[13];
                nine.Text = datas[14];
                twn.Text = datas[15].Trim();
                linLogin.Content = datas[16];
                ev.Text = datas[17].Trim();

            }
            catch
            {
            }
        }

        private void linHelper_Click_1(object sender, RoutedEventArgs e)
        {
            // Any button wired to this handler needs a Tag, because a null Tag makes ToString
            // throw. The string passed on is whatever the XAML stores in Tag.
            HyperlinkButton hyperlinkButton = sender as HyperlinkButton;
            if (_Select != null)
            {
                _Select(hyperlinkButton.Tag.ToString());
            }
        }
    }
}
