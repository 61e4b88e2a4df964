/*
 * Shows the download ranking page. The constructor creates a TopData and makes it the page's
 * DataContext for the XAML bindings. Navigating to the page asks it to load the ranking from the
 * URL that Common.GetUrl gives for "download_ranking". The app bar's home button calls
 * Common.GoHome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Resources;
using System.Net.NetworkInformation;
using DorreTor.api;
using System.Windows.Media.Animation;
using DorreTor.lang;
using DorreTor.data;

namespace DorreTor
{
    public partial class Tops : PhoneApplicationPage
    {
        // 构造函数
        public Tops()
        {
            InitializeComponent();

            Data = new TopData();
            this.DataContext = this.Data;
        }

        private TopData Data
        {
            get;
            set;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Skipped while Tops already holds items, so coming back to the page keeps the loaded
            // list instead of requesting it again.
            if (Data.Tops.Count == 0)
            {
                Data.requestTop(module.Common.GetUrl("download_ranking"));
            }
        }
        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton abtn = sender as ApplicationBarIconButton;
            if (abtn.Text == AppResource.BarHome)
            {
                module.Common.GoHome(NavigationService);
            }
        }
    }


}
