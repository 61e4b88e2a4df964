/*
 * Forwards selection changes from the inner ListBox to subscribers of SelectionChanged, with the
 * ListBox as sender; with no subscribers nothing happens.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorreTor.ctrls
{
    public partial class ImageInfo : UserControl
    {
        public ImageInfo()
        {
            InitializeComponent();
        }

        private SelectionChangedEventHandler lq;
        public event SelectionChangedEventHandler SelectionChanged
        {
            add
            {
                lq += value;
            }

            remove
            {
                lq -= value;
            }
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lq != null)
                lq(sender, e);
        }
    }
}
