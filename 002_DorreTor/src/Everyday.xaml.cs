/*
 * Page that shows the everyday tag list from a new EverydayData set as its data context. Tapping a
 * tag opens the search page with that tag's url and name, and the home bar button goes to the
 * start page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using DorreTor.data;
using System.Runtime.Serialization.Json;
using DorreTor.api;
using System.Windows.Navigation;
using DorreTor.lang;
using DorreTor.module;
namespace DorreTor
{
    public partial class Everyday : PhoneApplicationPage
    {
        public EverydayData Data { set; get; }
        public Everyday()
        {
            InitializeComponent();
            Data = new EverydayData();
            this.DataContext = Data;
        }

        private void everyList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox li = sender as ListBox;
            // Index -1 comes from the reset at the end of this handler, so the handler ignores its
            // own clearing.
            if (li.SelectedIndex == -1) return;
            TagItem item = li.SelectedItem as TagItem;
            // Both values are escaped, so a url holding its own ? or & stays a single query value.
            NavigationService.Navigate(new Uri("/Search.xaml?url=" + Uri.EscapeDataString(item.url) 
                + "&title=" + Uri.EscapeDataString(item.name),
                UriKind.Relative));
            li.SelectedIndex = -1;
        }

        private void ApplicationBarIconButton_Click(object sender, System.EventArgs e)
        {
            var b = sender as Microsoft.Phone.Shell.ApplicationBarIconButton;
            if (b.Text == AppResource.BarHome)
            {
                Common.GoHome(this.NavigationService);
            }
        }

    }
}
