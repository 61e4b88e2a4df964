/*
 * Handles a popup text box for entering an ID. On Loaded it focuses the box, and losing focus
 * closes the popup unless the action button was just tapped. Closing plays sb and, when it
 * completes, unhooks LostFocus, closes the popup and raises GetOver with the last text submitted.
 * The text is an empty string if nothing was submitted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DorreTor.lang;

namespace DorreTor.ctrls
{
    public delegate void Computer(String msg);

    public partial class SearchIdPage : UserControl
    {
        public event Computer GetOver;

        public SearchIdPage(System.Windows.Controls.Primitives.Popup popup)
        {
            this.InitializeComponent();
            this.po = popup;
            this.Loaded += new RoutedEventHandler(SearchIdPage_Loaded);
            this.txtKey.LostFocus += new RoutedEventHandler(this.txtKey_LostFocus);
            this.grid.Height = System.Windows.Application.Current.Host.Content.ActualHeight;
        }

        private void SearchIdPage_Loaded(Object sender, RoutedEventArgs e)
        {
            // Focus is requested through BeginInvoke so it runs after Loaded finishes.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.txtKey.Focus();
                }));
        }

        public void Hide()
        {
            // Each call adds another Completed handler. Clearing po means later completions skip
            // closing, but GetOver is raised by each handler.
            this.sb.Completed += delegate(Object s1, EventArgs e1)
            {
                this.txtKey.LostFocus -= new RoutedEventHandler(this.txtKey_LostFocus);
                if (this.po != null)
                {
                    this.po.IsOpen = false;
                    this.po = null;
                }
                if (this.GetOver != null)
                {
                    this.GetOver.Invoke(this.msg);
                }
            };
            this.sb.Begin();
        }

        private String msg = String.Empty;

        private void txKey_ActionButtonTap_1(Object sender, EventArgs e)
        {
            // An empty box only shows a message; the flag and the empty msg are still set below.
            if (String.IsNullOrEmpty(this.txtKey.Text))
            {
                DorreTor.module.Common.ShowMsg("编号不能为空");
            }
            this.isActionTap = true;
            this.msg = this.txtKey.Text;
        }

        private Boolean isActionTap;
        private System.Windows.Controls.Primitives.Popup po;

        private void txtKey_LostFocus(Object sender, RoutedEventArgs e)
        {
            // Relies on the action button tap arriving before the box loses focus: that one focus
            // loss is consumed and the popup stays open.
            if (this.isActionTap)
            {
                this.isActionTap = false;
                return;
            }
            this.Hide();
        }
    }
}
