/*
 * User control whose buttons report their Tag text through _BtnClick.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorreTor.oauth.oauthXaml
{
    public partial class Login : UserControl
    {
       
        public event BtnClick _BtnClick;
        public Login()
        {
            InitializeComponent();
        }

        private void btnClick(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (_BtnClick != null)
            {
                // Passes the button's Tag as a string, so each button needs its Tag set; with no
                // subscriber nothing happens.
                _BtnClick(b.Tag.ToString());
            }

        }
    }
}
