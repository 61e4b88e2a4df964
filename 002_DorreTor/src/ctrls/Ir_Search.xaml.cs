/*
 * Overlay shown during an image search; its grid takes the host's current actual height to cover
 * the screen.
 */
using System.Windows;
using System.Windows.Controls;
using DorreTor.module;

namespace DorreTor.ctrls
{
    public partial class Ir_Search : UserControl
    {
        public Ir_Search()
        {
            InitializeComponent();
            grid.Height = App.Current.Host.Content.ActualHeight;
        }
    }
}
