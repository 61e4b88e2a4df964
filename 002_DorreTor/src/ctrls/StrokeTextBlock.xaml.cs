/*
 * Adds Text and StrokeForeground dependency properties to this control, each exposed through a CLR
 * wrapper that calls GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class StrokeTextBlock : UserControl
    {
        /// <summary>
        /// Registered with RegisterAttached but used on this control through the Text wrapper;
        /// defaults to an empty string.
        /// </summary>
        public static readonly DependencyProperty TextProperty   = 
          DependencyProperty.RegisterAttached("Text", typeof(string), typeof(StrokeTextBlock), new PropertyMetadata(string.Empty));
        
        /// <summary>
        /// Null metadata leaves the default brush null until one is set.
        /// </summary>
        public static readonly DependencyProperty StrokeForegroundProperty =
          DependencyProperty.Register("StrokeForeground", typeof(Brush), typeof(StrokeTextBlock), null);

        public StrokeTextBlock()
        {
            InitializeComponent();
        }

        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        public Brush StrokeForeground
        {
            get { return (Brush)this.GetValue(StrokeForegroundProperty); }
            set { this.SetValue(StrokeForegroundProperty, value); }
        }
    }
}
