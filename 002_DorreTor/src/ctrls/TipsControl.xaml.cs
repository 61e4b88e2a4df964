/*
 * Tip overlay whose Hid plays sb and closes the given popup when the storyboard completes.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DorreTor.ctrls
{
    public partial class TipsControl : UserControl
    {
        public TipsControl()
        {
            this.InitializeComponent();
        }

        public void Hid(Popup popup)
        {
            this.sb.Completed += (s1, e1) =>
            {
                if (popup != null)
                {
                    popup.IsOpen = false;
                    // This clears only the lambda's captured copy, not the caller's popup
                    // reference.
                    popup = null;
                }
            };
            this.sb.Begin();
        }
    }
}
