/*
 * Page listing specials: a SpecialsData view model is bound as the data context, its list is
 * fetched on arrival only while empty, and picking an item opens the Special page with the item's
 * detail URL and name passed as escaped query values.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using DorreTor.api;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;

namespace DorreTor
{
    public partial class Specials : PhoneApplicationPage
    {
        private SpecialsData Data { get; set; }
        public Specials()
        {
            InitializeComponent();
            Data = new SpecialsData();
            this.DataContext = Data;
            Common.LoaclizedApplicationBar(this.ApplicationBar);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Coming back to the page keeps the list already loaded, so the request and the
            // analytics event fire only while the collection is empty.
            if (Data.Specials.Count == 0)
            {
                Data.requestSpecial();
                UmengSDK.UmengAnalytics.onEvent("103");
            }
        }


        private void specialList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 after navigating raises this handler again, and that
            // second call stops here.
            if (specialList.SelectedIndex == -1)
            {
                return;
            }
            SpecialApi.SpecialQ special = specialList.SelectedItem as SpecialApi.SpecialQ;
            NavigationService.Navigate(new Uri(string.Format("/Special.xaml?url={0}", Uri.EscapeDataString(special.detail))+"&title="+Uri.EscapeDataString(special.name), UriKind.Relative)); specialList.SelectedIndex = -1; //表示并没选择任何项
        }

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            ApplicationBarIconButton button = sender as ApplicationBarIconButton;
            // Buttons are told apart by their localized text, so only the home button has an
            // action.
            if (button.Text == AppResource.BarHome)
            {
                Common.GoHome(NavigationService);
            }
        }
    }
}
