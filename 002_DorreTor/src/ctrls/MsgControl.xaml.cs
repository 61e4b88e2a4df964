/*
 * Hides a popup by shrinking this control's ScaleY from 1 to 0 over 300 ms and closing the popup
 * when the animation completes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class MsgControl : UserControl
    {
        public MsgControl()
        {
            InitializeComponent();
        }

        public void HidMsg(Popup popup)
        {
            // The popup is closed only in Completed, so the shrink stays visible; callers pass the
            // popup that hosts this control.
            Storyboard story = new Storyboard();
            DoubleAnimation ani = new DoubleAnimation();
            ani.From = 1;
            ani.To = 0;
            ani.Duration = TimeSpan.FromMilliseconds(300);
            Storyboard.SetTarget(ani, this.st);
            Storyboard.SetTargetProperty(ani, new PropertyPath("ScaleY"));
            story.Children.Add(ani);
            story.Completed += new EventHandler(delegate(object s1, EventArgs e1)
            {
                popup.IsOpen = false;
            });
            story.Begin();
        }
    }
}
