#pragma warning disable 1591

namespace DorreTor {
    
    
    public partial class Puzzle : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel TitlePanel;
        
        internal System.Windows.Controls.TextBlock title;
        
        internal System.Windows.Controls.Grid ContentPanel;
        
        /// <summary>
        /// Only field the code-behind hooks into: its selection index picks the game mode or opens
        /// the help window.
        /// </summary>
        internal System.Windows.Controls.ListBox lbSeltion;
        
        internal Telerik.Windows.Controls.RadWindow window;
        
        internal System.Windows.Controls.TextBlock tb;
        
        /// <summary>
        /// Set once the markup is loaded, so a repeated call to InitializeComponent returns early
        /// and does not parse the XAML or look up the fields again.
        /// </summary>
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
            System.Windows.Application.LoadComponent(this, new System.Uri("/DorreTor;component/pages/Puzzle.xaml", System.UriKind.Relative));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.TitlePanel = ((System.Windows.Controls.StackPanel)(this.FindName("TitlePanel")));
            this.title = ((System.Windows.Controls.TextBlock)(this.FindName("title")));
            this.ContentPanel = ((System.Windows.Controls.Grid)(this.FindName("ContentPanel")));
            this.lbSeltion = ((System.Windows.Controls.ListBox)(this.FindName("lbSeltion")));
            this.window = ((Telerik.Windows.Controls.RadWindow)(this.FindName("window")));
            this.tb = ((System.Windows.Controls.TextBlock)(this.FindName("tb")));
        }
    }
}

#pragma warning restore 1591
