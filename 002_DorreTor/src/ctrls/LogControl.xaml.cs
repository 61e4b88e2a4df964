/*
 * Sizes its grid to the host content height minus 75 when constructed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class LogControl : UserControl
    {
        public LogControl()
        {
            InitializeComponent();
            this.grid.Height = App.Current.Host.Content.ActualHeight - 75;
        }
    }
}
