/*
 * Shows a fixed list of three membership products and sends the user to the browser purchase page
 * only when App.Current.oAuth reports a signed-in account. ChargeData is built once in the page
 * constructor and set as the DataContext, so the XAML list binds to its list property.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace DorreTor
{
    public partial class ChargeList : PhoneApplicationPage
    {
        ChargeData data;

        public ChargeList()
        {
            this.InitializeComponent();

            data = new ChargeData();
            this.DataContext = data;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Only a New navigation falls through to the login check; Back and every other mode
            // return early, so the sign-in prompt shows on first arrival and not when the user
            // comes back to this page.
            switch (e.NavigationMode)
            {
                case System.Windows.Navigation.NavigationMode.New:
                    break;
                case System.Windows.Navigation.NavigationMode.Back:
                    return;
                default:
                    return;
            }
            if (!App.Current.oAuth.available())
            {
                module.Common.ShowMsg("登录后才能购买会员服务");
            }
        }

        private void btnBuy_Click_1(object sender, RoutedEventArgs e)
        {
            // Checked again on tap because the user may still be signed out; without a session the
            // message is shown and no navigation happens.
            if (!App.Current.oAuth.available())
            {
                module.Common.ShowMsg("登录后才能购买会员服务");
                return;
            }
            module.Common.NaviToPage("/WebBrowserLogin.xaml?tag=buy");
        }
    }

    public class ChargeData
    {
        public IList<ProductData> list { get; set; }
        public ChargeData()
        {
            list = new ObservableCollection<ProductData>();

            // Each product keeps display text and a numeric price that must match, e.g. "24.00￥"
            // and 24.00, so edit both together.
            list.Add(new ProductData { key = "one.year", name = "爱壁纸一年期会员", price = "24.00￥",priceDou=24.00 });
            list.Add(new ProductData { key = "two.year", name = "爱壁纸两年期会员", price = "36.00￥", priceDou = 36.00 });
            list.Add(new ProductData { key = "three.year", name = "爱壁纸三年期会员", price = "48.00￥", priceDou = 48.00 });
        }
    }

    public class ProductData
    {
        public string key { get; set; }

        public string name { get; set; }

        public string price { get; set; }

        public double priceDou { get; set; }
    }
}
