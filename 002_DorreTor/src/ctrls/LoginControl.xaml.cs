/*
 * Tapping the grid records ExitAndLogin as the OAuth choice and then navigates to the web login
 * page with tag=login; the choice is set before navigating.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DorreTor.module;

namespace DorreTor.ctrls
{
    public partial class LoginControl : UserControl
    {
        public LoginControl()
        {
            InitializeComponent();
        }

        private void Grid_Tap_1(object sender, System.Windows.Input.GestureEventArgs e)
        {
            App.Current.oAuth.Choose = DorreTor.oauth.ChooseType.ExitAndLogin;
            Common.NaviToPage("/WebBrowserLogin.xaml?tag=login");
        }
    }
}
