/*
 * A list control of send methods that reports the id of the method the user picks. Subscribers
 * attach through _select. When the selection changes, the selected item is cast to SendMethod and
 * its id is passed to the handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DorreTor.oauth;
using DorreTor.module;
using DorreTor.api;
namespace DorreTor.ctrls
{
    /// <summary>
    /// Receives the selected SendMethod's id.
    /// </summary>
    public delegate void SelChange(string id);
    public partial class ShareWay : UserControl
    {
        private SelChange selectHandler;
        public ShareWay()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Both accessors use a lock-free loop: read the handler, build the combined or reduced
        /// delegate, and swap it in only if no other thread changed it meanwhile; otherwise retry.
        /// </summary>
        public event SelChange _select
        {
            add
            {
                SelChange selChange = this.selectHandler;
                SelChange selChange2;
                do
                {
                    selChange2 = selChange;
                    SelChange value2 = (SelChange)Delegate.Combine(selChange2, value);
                    selChange = System.Threading.Interlocked.CompareExchange<SelChange>(ref this.selectHandler, value2, selChange2);
                }
                while (selChange != selChange2);
            }
            remove
            {
                SelChange selChange = this.selectHandler;
                SelChange selChange2;
                do
                {
                    selChange2 = selChange;
                    SelChange value2 = (SelChange)Delegate.Remove(selChange2, value);
                    selChange = System.Threading.Interlocked.CompareExchange<SelChange>(ref this.selectHandler, value2, selChange2);
                }
                while (selChange != selChange2);
            }
        }
        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection or a non-SendMethod item gives null, and nothing is raised.
            SendMethod method = listBox.SelectedItem as SendMethod;
            if (method != null && this.selectHandler != null)
            {
                this.selectHandler(method.id);
            }
        }
    }
}
