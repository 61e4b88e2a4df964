/*
 * Page listing random picks from a LuckyData. On arrival with an empty list it requests the
 * tryluck url. The retry bar button clears the list and requests the url again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using DorreTor.data;
using Microsoft.Phone.Shell;
using DorreTor.lang;
using DorreTor.api;
using System.Windows.Navigation;
using DorreTor.module;
namespace DorreTor
{
    public partial class Lucky : PhoneApplicationPage
    {
        LuckyData Data { set; get; }
        public Lucky()
        {
            InitializeComponent();
            Data = new LuckyData();
            this.DataContext = Data;
            Common.LoaclizedApplicationBar(this.ApplicationBar);
        }
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Only an empty list triggers a request, so coming back to the page keeps the earlier
            // results.
            if (Data.Luckies.Count == 0)
            {
                Data.requestLucky(App.Current.ApiRoot.tryluck);
            }
        }

        /// <summary>
        /// Buttons are told apart only by their Text, compared with AppResource strings.
        /// </summary>
        private void ApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            var b = sender as Microsoft.Phone.Shell.ApplicationBarIconButton;
            if (b.Text.Equals(AppResource.BarHome))
            {
                Common.GoHome(this.NavigationService);
            }
            else if(b.Text.Equals(AppResource.BarRetry))
            {
                // Clearing first makes a retry replace the shown list rather than append to it.
                Data.Luckies.Clear();
                Data.requestLucky(App.Current.ApiRoot.tryluck);
            }
        }
    }
}
