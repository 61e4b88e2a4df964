/*
 * Forwards the inner button's Click to subscribers of this control's Click event, with the button
 * as sender; without subscribers a click does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class ReviewTips : UserControl
    {
        public ReviewTips()
        {
            InitializeComponent();
        }

        private RoutedEventHandler lt;
        public event RoutedEventHandler Click
        {
            add
            {
                lt += value;
            }

            remove
            {
                lt -= value;
            }
        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            if (lt != null)
                lt(sender, e);
        }
    }
}
