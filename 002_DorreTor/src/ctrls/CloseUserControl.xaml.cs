/*
 * Close prompt with a checkbox: one button raises _Close with the checkbox's nullable state, the
 * other raises it with null.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class CloseUserControl : UserControl
    {
        public event Close _Close;

        public CloseUserControl()
        {
            InitializeComponent();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Both handlers do nothing when no one subscribes.
            if (_Close != null)
            {
                _Close(cbk.IsChecked);
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_Close != null)
            {
                _Close(null);
            }
        }
    }
}
