// Stand-in for the phone's Pivot/Panorama and the Silverlight toolkit's controls
// (Microsoft.Phone.Controls): pivots switch their selected item, the gesture listener raises the
// drags, flicks and pinches the host delivers, CustomMessageBox asks the host.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    public class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; }
    }

    public class PivotItem : ContentControl { public object Header { get; set; } }

    public class Pivot : Selector
    {
        public object Title { get; set; }
        public DataTemplate HeaderTemplate { get; set; }
        public DataTemplate TitleTemplate { get; set; }
        public event EventHandler<PivotItemEventArgs> LoadingPivotItem;
        public event EventHandler<PivotItemEventArgs> LoadedPivotItem;
        public event EventHandler<PivotItemEventArgs> UnloadingPivotItem;
        public event EventHandler<PivotItemEventArgs> UnloadedPivotItem;

        public Pivot()
        {
            SelectionChanged += (s, e) =>
            {
                // Loading and Loaded fire one right after the other for the new item, and the
                // unloading events never fire, unlike the phone's pivot, which unloads the item
                // left behind.
                if (SelectedItem is PivotItem p) { LoadingPivotItem?.Invoke(this, new PivotItemEventArgs(p)); LoadedPivotItem?.Invoke(this, new PivotItemEventArgs(p)); }
            };
            // Until another is selected the pivot is on its first item: removing that one moves it to the next.
            Items.CollectionChanged += (s, e) =>
            {
                if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove && e.OldStartingIndex == 0 && SelectedIndex < 0 && CurrentItems().Count > 0)
                    SelectedIndex = 0;
            };
        }

        internal override void OnLoaded()
        {
            base.OnLoaded();
            if (SelectedIndex < 0 && CurrentItems().Count > 0) SelectedIndex = 0;
        }
    }

    /// <summary>
    /// IsLocked has no effect here, while the toolkit's pivot stops switching items while it is
    /// set.
    /// </summary>
    public class LockablePivot : Pivot { public bool IsLocked { get; set; } }

    public class PanoramaItem : ContentControl { public object Header { get; set; } public Orientation Orientation { get; set; } }

    public class Panorama : Selector
    {
        public object Title { get; set; }
        public object DefaultItem { get { return SelectedItem; } set { SelectedItem = value; } }
        public System.Windows.Media.Brush Background { get; set; }
        internal override void OnLoaded()
        {
            base.OnLoaded();
            if (SelectedIndex < 0 && CurrentItems().Count > 0) SelectedIndex = 0;
        }
    }

    public enum CustomMessageBoxResult { LeftButton, RightButton, None }

    public class DismissedEventArgs : EventArgs
    {
        public DismissedEventArgs(CustomMessageBoxResult r) { Result = r; }
        public CustomMessageBoxResult Result { get; }
    }

    public class DismissingEventArgs : System.ComponentModel.CancelEventArgs { public CustomMessageBoxResult Result { get; set; } }

    public class CustomMessageBox : ContentControl
    {
        public string Caption { get; set; }
        public string Message { get; set; }
        public object LeftButtonContent { get; set; }
        public object RightButtonContent { get; set; }
        public bool IsFullScreen { get; set; }
        public bool IsLeftButtonEnabled { get; set; } = true;
        public bool IsRightButtonEnabled { get; set; } = true;
        public event EventHandler<DismissedEventArgs> Dismissed;
        public event EventHandler<DismissingEventArgs> Dismissing;
        /// <summary>The boxes open now (the host shows them and answers).</summary>
        public static readonly List<CustomMessageBox> Open = new List<CustomMessageBox>();
        public void Show() { lock (Open) Open.Add(this); RaiseLoaded(); }
        public void Dismiss() { Answer(CustomMessageBoxResult.None); }
        /// <summary>The user taps the left (ok) or right (cancel) button.</summary>
        public void Answer(CustomMessageBoxResult r)
        {
            lock (Open) { if (!Open.Remove(this)) return; }
            // Setting Cancel in a Dismissing handler changes nothing here, because the box is
            // already off Open and Dismissed follows; in the toolkit, Cancel keeps the box open.
            Dismissing?.Invoke(this, new DismissingEventArgs { Result = r });
            Dismissed?.Invoke(this, new DismissedEventArgs(r));
        }
    }

    public class PhoneTextBox : TextBox
    {
        public string Hint { get; set; }
        public System.Windows.Media.ImageSource ActionIcon { get; set; }
        public bool HidesActionItemWhenEmpty { get; set; }
        public int LengthIndicatorThreshold { get; set; }
        public bool LengthIndicatorVisible { get; set; }
        public int DisplayedMaxLength { get; set; }
        public event EventHandler ActionIconTapped;
    }

    public class MenuItem : HeaderedItemsControl { public event RoutedEventHandler Click; }
    public class HeaderedItemsControl : ItemsControl { public object Header { get; set; } }

    public class ContextMenu : ItemsControl { public bool IsOpen { get; set; } public bool IsZoomEnabled { get; set; } }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), null);
        public static void SetContextMenu(DependencyObject e, ContextMenu m) { e.SetValue(ContextMenuProperty, m); }
        public static ContextMenu GetContextMenu(DependencyObject e) { return (ContextMenu)e.GetValue(ContextMenuProperty); }
    }

    public class WrapPanel : Panel { public Orientation Orientation { get; set; } public double ItemWidth { get; set; } public double ItemHeight { get; set; } }

    public class ToggleSwitch : ContentControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleSwitch),
            new PropertyMetadata(false, (d, e) => ((ToggleSwitch)d).Changed((bool?)e.NewValue)));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public object Header { get; set; }
        public event EventHandler<RoutedEventArgs> Checked;
        public event EventHandler<RoutedEventArgs> Unchecked;
        public event EventHandler<RoutedEventArgs> Click;
        void Changed(bool? v) { (v == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
        internal override void OnGesture(string name, System.Windows.Input.GestureEventArgs e)
        {
            if (name != "Tap") return;
            IsChecked = IsChecked != true;
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public static class TiltEffect
    {
        public static readonly DependencyProperty IsTiltEnabledProperty = DependencyProperty.RegisterAttached("IsTiltEnabled", typeof(bool), typeof(TiltEffect), null);
        public static void SetIsTiltEnabled(DependencyObject e, bool v) { e.SetValue(IsTiltEnabledProperty, v); }
        public static bool GetIsTiltEnabled(DependencyObject e) { return (bool)e.GetValue(IsTiltEnabledProperty); }
        public static List<Type> TiltableItems { get; } = new List<Type>();
    }

    public class PerformanceProgressBar : ProgressBar { }

    public class GestureEventArgs : EventArgs
    {
        public bool Handled { get; set; }
        public object OriginalSource { get; set; }
        public Point Position { get; set; }
        /// <summary>
        /// relativeTo is ignored and the raw Position comes back, not a point relative to that
        /// element.
        /// </summary>
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }

    public class DragStartedGestureEventArgs : GestureEventArgs { public Orientation Direction { get; set; } }
    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; set; }
        public double VerticalChange { get; set; }
        public Orientation Direction { get; set; }
    }
    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; set; }
        public double VerticalChange { get; set; }
        public double HorizontalVelocity { get; set; }
        public double VerticalVelocity { get; set; }
        public Orientation Direction { get; set; }
    }
    public class FlickGestureEventArgs : GestureEventArgs
    {
        public double HorizontalVelocity { get; set; }
        public double VerticalVelocity { get; set; }
        public double Angle { get; set; }
        public Orientation Direction { get; set; }
    }
    public class PinchStartedGestureEventArgs : GestureEventArgs { public double Distance { get; set; } public double Angle { get; set; } }
    public class PinchGestureEventArgs : GestureEventArgs { public double DistanceRatio { get; set; } public double TotalAngleDelta { get; set; } }

    /// <summary>The toolkit's gesture listener: the host's drags, flicks and holds reach its events.</summary>
    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<DragStartedGestureEventArgs> DragStarted;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<FlickGestureEventArgs> Flick;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
        public event EventHandler<PinchGestureEventArgs> PinchCompleted;
        public event EventHandler<GestureEventArgs> GestureBegin;
        public event EventHandler<GestureEventArgs> GestureCompleted;

        /// <summary>
        /// One whole drag is raised at once from a single delta, with the direction taken from the
        /// larger axis (a tie counts as horizontal) and zero velocities in DragCompleted; the pinch
        /// and double tap events never fire here.
        /// </summary>
        public void RaiseDrag(object source, Point start, Point delta)
        {
            var dir = Math.Abs(delta.X) >= Math.Abs(delta.Y) ? Orientation.Horizontal : Orientation.Vertical;
            GestureBegin?.Invoke(source, new GestureEventArgs { OriginalSource = source, Position = start });
            DragStarted?.Invoke(source, new DragStartedGestureEventArgs { OriginalSource = source, Position = start, Direction = dir });
            DragDelta?.Invoke(source, new DragDeltaGestureEventArgs { OriginalSource = source, Position = start, HorizontalChange = delta.X, VerticalChange = delta.Y, Direction = dir });
            DragCompleted?.Invoke(source, new DragCompletedGestureEventArgs { OriginalSource = source, Position = new Point(start.X + delta.X, start.Y + delta.Y), HorizontalChange = delta.X, VerticalChange = delta.Y, Direction = dir });
            GestureCompleted?.Invoke(source, new GestureEventArgs { OriginalSource = source });
        }

        public void RaiseFlick(object source, Point velocity)
        {
            Flick?.Invoke(source, new FlickGestureEventArgs { OriginalSource = source, HorizontalVelocity = velocity.X, VerticalVelocity = velocity.Y, Direction = Math.Abs(velocity.X) >= Math.Abs(velocity.Y) ? Orientation.Horizontal : Orientation.Vertical });
        }

        public void RaiseHold(object source, Point p) { Hold?.Invoke(source, new GestureEventArgs { OriginalSource = source, Position = p }); }
        public void RaiseTap(object source, Point p) { Tap?.Invoke(source, new GestureEventArgs { OriginalSource = source, Position = p }); }
    }

    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);
        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            var l = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (l == null) { l = new GestureListener(); obj.SetValue(GestureListenerProperty, l); }
            return l;
        }
        public static void SetGestureListener(DependencyObject obj, GestureListener value) { obj.SetValue(GestureListenerProperty, value); }
    }
}

namespace Microsoft.Phone.Controls.Primitives
{
    public class LoopingSelectorItem : ContentControl { }

    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class LoopingSelector : Control
    {
        public ILoopingSelectorDataSource DataSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public Size ItemSize { get; set; }
        public Thickness ItemMargin { get; set; }
    }
}
