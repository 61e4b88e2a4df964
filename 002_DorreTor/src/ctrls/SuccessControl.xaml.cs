/*
 * Only loads its XAML layout; it has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class SuccessControl : UserControl
    {
        public SuccessControl()
        {
            InitializeComponent();
        }
    }
}
