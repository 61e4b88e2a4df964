#pragma warning disable 1591

namespace DorreTor {
    
    
    /// <summary>
    /// PlayerPage
    /// </summary>
    public partial class PlayerPage : Microsoft.Phone.Controls.PhoneApplicationPage {
        
        internal System.Windows.Media.Animation.Storyboard sb1;
        
        internal System.Windows.Controls.Grid LayoutRoot;
        
        internal System.Windows.Controls.StackPanel span;
        
        internal System.Windows.Controls.Image PreviewImage;
        
        internal System.Windows.Controls.Canvas GameContainer;
        
        internal System.Windows.Controls.Canvas casBind;
        
        internal System.Windows.Controls.StackPanel spDown;
        
        internal System.Windows.Controls.StackPanel spDown1;
        
        internal System.Windows.Controls.Grid backGrid;
        
        internal System.Windows.Controls.Grid successGrid;
        
        private bool _contentLoaded;
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Windows", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/DorreTor;component/pages/PlayerPage.xaml", System.UriKind.Relative));
            this.sb1 = ((System.Windows.Media.Animation.Storyboard)(this.FindName("sb1")));
            this.LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            this.span = ((System.Windows.Controls.StackPanel)(this.FindName("span")));
            this.PreviewImage = ((System.Windows.Controls.Image)(this.FindName("PreviewImage")));
            this.GameContainer = ((System.Windows.Controls.Canvas)(this.FindName("GameContainer")));
            this.casBind = ((System.Windows.Controls.Canvas)(this.FindName("casBind")));
            this.spDown = ((System.Windows.Controls.StackPanel)(this.FindName("spDown")));
            this.spDown1 = ((System.Windows.Controls.StackPanel)(this.FindName("spDown1")));
            this.backGrid = ((System.Windows.Controls.Grid)(this.FindName("backGrid")));
            this.successGrid = ((System.Windows.Controls.Grid)(this.FindName("successGrid")));
        }
    }
}

#pragma warning restore 1591
