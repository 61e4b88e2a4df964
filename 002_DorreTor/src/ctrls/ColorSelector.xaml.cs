/*
 * Color picker overlay stretched to the host screen height that forwards its list's
 * SelectionChanged, with the original sender and arguments, to its own SelectionChanged event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DorreTor.data;

namespace DorreTor.ctrls
{
    public partial class ColorSelector : UserControl
    {
        public ColorSelector()
        {
            InitializeComponent();
            grid.Height = Application.Current.Host.Content.ActualHeight;
        }

        public event SelectionChangedEventHandler SelectionChanged;

       

        private void colorList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
                SelectionChanged(sender, e);
        }
    }
}
