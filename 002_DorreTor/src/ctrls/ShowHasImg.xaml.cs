/*
 * Code-behind that only loads its XAML layout; there is no other logic.
 */
using System.Windows;
using System.Windows.Controls;
using DorreTor.api;

namespace DorreTor.ctrls
{
    public partial class ShowHasImg : UserControl
    {
        public ShowHasImg()
        {
            this.InitializeComponent();
        }
    }
}
