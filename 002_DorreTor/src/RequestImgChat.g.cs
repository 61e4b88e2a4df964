#pragma warning disable 1591

namespace DorreTor {
    
    
    public partial class RequestImgChat : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.TextBlock title;
        
        /// <summary>
        /// Chat list; its items mix message rows and one avatar control.
        /// </summary>
        internal System.Windows.Controls.ListBox lbContent;
        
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/DorreTor;component/pages/RequestImgChat.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.title = ((System.Windows.Controls.TextBlock)(this.FindName("title")));
            this.lbContent = ((System.Windows.Controls.ListBox)(this.FindName("lbContent")));
            this.txtInput = ((Microsoft.Phone.Controls.PhoneTextBox)(this.FindName("txtInput")));
        }
    }
}

#pragma warning restore 1591
