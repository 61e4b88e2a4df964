/*
 * User control that raises _select with the id of the SendMethod picked in its list; a selection
 * that is not a SendMethod, or one with no subscriber, raises nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.oauth.oauthXaml
{
    public partial class ShareWay : UserControl
    {
        public event SelChange _select;

        public ShareWay()
        {
            InitializeComponent();
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SendMethod model = listBox.SelectedItem as SendMethod;
            if (model != null && _select != null)
            {
                _select(model.id);
            }
        }
    }
}
