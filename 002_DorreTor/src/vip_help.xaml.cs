/*
 * Help page that binds four help images from VipHelpData as its DataContext and returns to the
 * previous page when a button tagged 4 is clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Telerik.Windows.Controls.Input;

namespace DorreTor
{
    public partial class vip_help : PhoneApplicationPage
    {
        VipHelpData data;
        public vip_help()
        {
            this.InitializeComponent();

            data = new VipHelpData();
            this.DataContext = data;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // Tag.Equals(4) is true only for a boxed int 4, matching the tag of the last
            // HelpImage; other tags do nothing, and GoBack is skipped when there is no back entry.
            if (btn.Tag.Equals(4))
            {
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            }
        }
    }

    public class VipHelpData
    {
        public IList<HelpImage> HelpList { get; set; }

        public VipHelpData()
        {
            HelpList = new ObservableCollection<HelpImage>();

            HelpList.Add(new HelpImage { url = "/vip/imgs/1.jpg", opti = 0,tag=1 });
            HelpList.Add(new HelpImage { url = "/vip/imgs/2.jpg", opti = 0, tag = 2 });
            HelpList.Add(new HelpImage { url = "/vip/imgs/3.jpg", opti = 0, tag = 3 });
            // Only the fourth image has opti set to 1; the first three use 0.
            HelpList.Add(new HelpImage { url = "/vip/imgs/4.jpg", opti = 1, tag = 4 });
        }
    }

    public class HelpImage
    {
        public string url { get; set; }

        public int tag { get; set; }

        public int opti { get; set; }
    }

}
