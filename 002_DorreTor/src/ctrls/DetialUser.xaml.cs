/*
 * Code-behind that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace DorreTor.ctrls
{
    public partial class DetialUser : UserControl
    {
        public DetialUser()
        {
            InitializeComponent();
        }
    }
}
