#pragma warning disable 1591

namespace DorreTor {
    
    
    public partial class RequestImg : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock title;
        
        /// <summary>
        /// Board list; its DataRequested event loads further pages.
        /// </summary>
        internal Telerik.Windows.Controls.RadDataBoundListBox lbQiutu;
        
        internal Microsoft.Phone.Controls.PhoneTextBox txtInput;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/DorreTor;component/pages/RequestImg.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.title = ((System.Windows.Controls.TextBlock)(this.FindName("title")));
            this.lbQiutu = ((Telerik.Windows.Controls.RadDataBoundListBox)(this.FindName("lbQiutu")));
            this.txtInput = ((Microsoft.Phone.Controls.PhoneTextBox)(this.FindName("txtInput")));
        }
    }
}

#pragma warning restore 1591
