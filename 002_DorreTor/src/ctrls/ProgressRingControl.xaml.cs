/*
 * User control exposing two dependency properties, ContentEx (any object, default null) and
 * IsRunning (default false), so both can be set through bindings and styles.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DorreTor.ctrls
{
    public partial class ProgressRingControl : UserControl
    {
        public ProgressRingControl()
        {
            InitializeComponent();
        }
        // 列出依赖属性
        public static readonly DependencyProperty ContentExProperty = DependencyProperty.Register("ContentEx", typeof(object), typeof(ProgressRingControl), new PropertyMetadata(null));
        /// <summary>
        /// Keep the CLR wrappers to GetValue and SetValue only, because bindings and XAML set the
        /// property directly and never run wrapper code.
        /// </summary>
        public object ContentEx
        {
            get { return (object)GetValue(ContentExProperty); }
            set { SetValue(ContentExProperty, value); }
        }

        public static readonly DependencyProperty IsRunningProperty = DependencyProperty.Register("IsRunning", typeof(bool), typeof(ProgressRingControl), new PropertyMetadata(false));
        public bool IsRunning
        {
            get { return (bool)GetValue(IsRunningProperty); }
            set { SetValue(IsRunningProperty, value); }
        }
    }
}
