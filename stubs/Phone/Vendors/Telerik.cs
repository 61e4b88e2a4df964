// Stand-in for Telerik's phone controls (Telerik.Windows.Controls.*): the lists, slide view,
// window, busy indicator and list picker the app uses, as plain lists and containers that keep
// their state and raise their events. Nothing is animated or drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Microsoft.Phone.Controls;

namespace Telerik.Windows.Controls
{
    public enum DataVirtualizationMode { None, OnDemandAutomatic, OnDemandManual, Automatic }
    public enum ItemAnimationMode { None, PlayOnNewSource, PlayAll, PlayOnSourceReset }
    public enum SlideViewItemRealizationMode { Default, ViewportItem }
    public enum SlideViewAdjacentItemsPreviewMode { None, Both, Next, Previous }
    public enum PlacementMode { Center, Top, Bottom, Left, Right, Manual, TopCenter, BottomCenter, CenterCenter }

    public class RadVirtualizingDataControlItem : ContentControl
    {
        public Telerik.Windows.Data.IDataSourceItem AssociatedDataItem { get { return new Telerik.Windows.Data.DataSourceItem(DataContext); } }
    }

    public class RadDataBoundListBoxItem : RadVirtualizingDataControlItem { public bool IsSelected { get; set; } }

    public class ListBoxItemTapEventArgs : EventArgs
    {
        public ListBoxItemTapEventArgs(RadDataBoundListBoxItem item) { Item = item; }
        public RadDataBoundListBoxItem Item { get; }
        public RadDataBoundListBoxItem Container { get { return Item; } }
    }

    public class ListBoxItemStateChangedEventArgs : EventArgs { }

    /// <summary>A data-bound list; when the host scrolls to its end (or the list asks for more)
    /// DataRequested is raised, as Telerik's OnDemand modes do.</summary>
    public class RadDataBoundListBox : Selector
    {
        public DataVirtualizationMode DataVirtualizationMode { get; set; }
        public ItemAnimationMode ItemAnimationMode { get; set; }
        public bool IsAsyncBalanceEnabled { get; set; }
        public bool IsPullToRefreshEnabled { get; set; }
        public bool IsCheckModeEnabled { get; set; }
        bool checkMode;
        /// <summary>Leaving check mode unchecks every item.</summary>
        public bool IsCheckModeActive { get { return checkMode; } set { checkMode = value; if (!value) CheckedItems.Clear(); } }
        object emptycontent_;
        public object EmptyContent { get { return emptycontent_; } set { (emptycontent_ as FrameworkElement)?.SetParent(null); emptycontent_ = value; (value as FrameworkElement)?.SetParent(this); } }
        public DataTemplate EmptyContentTemplate { get; set; }
        object listheadercontent_;
        public object ListHeaderContent { get { return listheadercontent_; } set { (listheadercontent_ as FrameworkElement)?.SetParent(null); listheadercontent_ = value; (value as FrameworkElement)?.SetParent(this); } }
        object listfootercontent_;
        public object ListFooterContent { get { return listfootercontent_; } set { (listfootercontent_ as FrameworkElement)?.SetParent(null); listfootercontent_ = value; (value as FrameworkElement)?.SetParent(this); } }
        public DataTemplate ListHeaderTemplate { get; set; }
        public DataTemplate ListFooterTemplate { get; set; }
        public object DataVirtualizationItemContent { get; set; }
        public Style ItemContainerStyle { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public bool UseOptimizedManipulationRouting { get; set; }
        public double InitialOffset { get; set; }
        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;
        public event EventHandler<EventArgs> DataRequested;
        public event EventHandler<EventArgs> RefreshRequested;
        public event EventHandler<ItemStateChangedEventArgs> ItemStateChanged;
        public event EventHandler<ListBoxItemStateChangedEventArgs> ItemCheckedStateChanged;

        protected override DependencyObject GetContainerForItemOverride() { return new RadDataBoundListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is RadDataBoundListBoxItem; }

        /// <summary>The user reaches the end of the list: ask for more (OnDemand modes).</summary>
        public void RequestData()
        {
            if (DataVirtualizationMode == DataVirtualizationMode.OnDemandAutomatic || DataVirtualizationMode == DataVirtualizationMode.OnDemandManual)
                DataRequested?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>An automatic on-demand list that is shown empty asks for its first items at once.</summary>
        internal override void OnLoaded()
        {
            base.OnLoaded();
            Dispatcher.BeginInvoke(() =>
            {
                if (IsLoaded && DataVirtualizationMode == DataVirtualizationMode.OnDemandAutomatic && CurrentItems().Count == 0)
                    DataRequested?.Invoke(this, EventArgs.Empty);
            });
        }

        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            foreach (var c in base.LogicalChildren()) yield return c;
            foreach (var o in new[] { ListHeaderContent, ListFooterContent, EmptyContent })
                if (o is DependencyObject d) yield return d;
        }

        public void Refresh() { RefreshRequested?.Invoke(this, EventArgs.Empty); }

        internal override void OnGesture(string name, System.Windows.Input.GestureEventArgs e)
        {
            if (name != "Tap") return;
            for (var el = e.OriginalSource as FrameworkElement; el != null && el != this; el = el.Parent as FrameworkElement)
                if (el is RadDataBoundListBoxItem item && ItemContainers.Contains(item))
                {
                    if (IsCheckModeActive)
                    {
                        // In check mode a tap checks or unchecks the item.
                        if (CheckedItems.Contains(item.DataContext)) CheckedItems.Remove(item.DataContext); else CheckedItems.Add(item.DataContext);
                        ItemCheckedStateChanged?.Invoke(this, new ListBoxItemStateChangedEventArgs());
                        return;
                    }
                    SelectedItem = item.DataContext;
                    ItemTap?.Invoke(this, new ListBoxItemTapEventArgs(item));
                    return;
                }
        }

        /// <summary>
        /// Both StopPullToRefreshLoading overloads do nothing in this stub, unlike Telerik's, which
        /// ends the pull-to-refresh indicator's loading state.
        /// </summary>
        public void StopPullToRefreshLoading(bool showLastRefreshTime) { }
        public void StopPullToRefreshLoading(bool showLastRefreshTime, bool resetScrollPosition) { }
        /// <summary>
        /// BringIntoView does nothing in this stub, unlike Telerik's list, which scrolls until the
        /// given item is in view.
        /// </summary>
        public void BringIntoView(object item) { }
        public object[] RealizedItems { get { return ItemContainers.Select(c => c.DataContext).ToArray(); } }
        public object SelectedValue { get { return SelectedItem; } set { SelectedItem = value; } }
        public DependencyObject GetContainerFromIndex(int index) { return index >= 0 && index < ItemContainers.Count ? ItemContainers[index] : null; }
        public DependencyObject GetContainerForItem(object item) { return ItemContainers.FirstOrDefault(c => Equals(c.DataContext, item)); }
        public IList CheckedItems { get; } = new List<object>();
    }

    public class ItemStateChangedEventArgs : EventArgs { public object DataItem { get; set; } }

    public class RadSlideView : Selector
    {
        public SlideViewItemRealizationMode ItemRealizationMode { get; set; }
        public SlideViewAdjacentItemsPreviewMode AdjacentItemsPreviewMode { get; set; }
        public bool IsLoopingEnabled { get; set; }
        public bool IsShowOverlayContentOnTapEnabled { get; set; }
        public bool IsOverlayContentDisplayed { get; set; }
        public Orientation Orientation { get; set; }
        public DataTemplate OverlayContentTemplate { get; set; }
        public DataTemplate ItemPreviewTemplate { get; set; }
        public event EventHandler SlideAnimationCompleted;
        /// <summary>
        /// SlideAnimationStarted and ItemStateChanged are never raised in this stub, unlike
        /// Telerik's slide view, which raises them as items slide and change state; only
        /// SlideAnimationCompleted is raised.
        /// </summary>
        public event EventHandler SlideAnimationStarted;
        public event EventHandler<SlideViewItemStateChangedEventArgs> ItemStateChanged;

        /// <summary>The view always shows an item: the first, once there are items and none is selected.</summary>
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue) { ShowFirst(); }
        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e) { ShowFirst(); }
        void ShowFirst() { if (SelectedItem == null && CurrentItems().Count > 0) SelectedIndex = 0; }

        /// <summary>A tap on an item is a tap on the item shown (the user swiped to it).</summary>
        protected override DependencyObject GetContainerForItemOverride() { return new SlideViewItem(); }
        class SlideViewItem : ContentControl
        {
            internal override void OnGesture(string name, System.Windows.Input.GestureEventArgs e)
            {
                if (name == "Tap" && Parent is RadSlideView v) v.SelectedItem = DataContext;
            }
        }

        /// <summary>A flick to the left swipes on, to the right back (the host's `flick`).</summary>
        public RadSlideView()
        {
            ManipulationCompleted += (s, e) =>
            {
                double vx = e.FinalVelocities.LinearVelocity.X;
                if (vx != 0) { e.Handled = true; Swipe(vx < 0 ? 1 : -1); }
            };
        }

        /// <summary>The user swipes to the next (+1) or previous (-1) item.</summary>
        public void Swipe(int step)
        {
            int i = SelectedIndex + step, n = CurrentItems().Count;
            // IsLoopingEnabled is ignored here: a swipe past the first or last item does nothing,
            // unlike Telerik's looping view, which wraps around to the other end.
            if (i < 0 || i >= n) return;
            SelectedIndex = i;
            SlideAnimationCompleted?.Invoke(this, EventArgs.Empty);
        }

        System.Windows.Threading.DispatcherTimer slideShow;
        public bool IsSlideShowRunning { get { return slideShow != null; } }

        /// <summary>The slideshow: the next item every interval, back to the first after the last.</summary>
        public void StartSlideShow(TimeSpan interval)
        {
            StopSlideShow();
            slideShow = new System.Windows.Threading.DispatcherTimer { Interval = interval };
            slideShow.Tick += (s, e) =>
            {
                int n = CurrentItems().Count;
                if (n == 0) return;
                SelectedIndex = (SelectedIndex + 1) % n;
                SlideAnimationCompleted?.Invoke(this, EventArgs.Empty);
            };
            slideShow.Start();
        }

        public void StopSlideShow()
        {
            slideShow?.Stop();
            slideShow = null;
        }

        public void MoveToNextItem() { Swipe(1); }
        public void MoveToPreviousItem() { Swipe(-1); }
    }

    public class SlideViewItemStateChangedEventArgs : EventArgs { public object Item { get; set; } }

    public class WindowClosedEventArgs : EventArgs { }

    public class RadWindow : ContentControl
    {
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(RadWindow),
            new PropertyMetadata((d, e) => ((RadWindow)d).OpenChanged((bool)e.NewValue)));
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public PlacementMode Placement { get; set; }
        public bool IsClosedOnOutsideTap { get; set; }
        public bool IsFullScreen { get; set; }
        public bool IsAnimationEnabled { get; set; }
        public UIElement PlacementTarget { get; set; }
        public event EventHandler<EventArgs> WindowOpened;
        public event EventHandler<WindowClosedEventArgs> WindowClosed;
        /// <summary>
        /// WindowClosing is never raised in this stub, so a handler cannot cancel a close, unlike
        /// Telerik's window, which raises it before closing.
        /// </summary>
        public event EventHandler<System.ComponentModel.CancelEventArgs> WindowClosing;

        /// <summary>The windows open now (the host shows them).</summary>
        public static readonly List<RadWindow> Open = new List<RadWindow>();

        void OpenChanged(bool open)
        {
            if (open) { if (!Open.Contains(this)) Open.Add(this); RaiseLoaded(); WindowOpened?.Invoke(this, EventArgs.Empty); }
            else { Open.Remove(this); WindowClosed?.Invoke(this, new WindowClosedEventArgs()); }
        }
    }

    public class RadBusyIndicator : ContentControl
    {
        public bool IsRunning { get; set; }
        public AnimationStyle AnimationStyle { get; set; }
        public object InitialDelay { get; set; }
    }

    public enum AnimationStyle { AnimationStyle1, AnimationStyle2, AnimationStyle3, AnimationStyle4, AnimationStyle5, AnimationStyle6, AnimationStyle7, AnimationStyle8, AnimationStyle9 }

    public class RadListPicker : Selector
    {
        public object Header { get; set; }
        public DataTemplate PopupItemTemplate { get; set; }
        public bool IsPopupOpen { get; set; }
        public bool IsExpanded { get { return IsPopupOpen; } set { IsPopupOpen = value; } }
        public event EventHandler<Telerik.Windows.Controls.Primitives.SelectorItemClickEventArgs> ItemClick;

        /// <summary>The user picks item i from the popup.</summary>
        public void Pick(int i)
        {
            SelectedIndex = i;
            var items = CurrentItems();
            ItemClick?.Invoke(this, new Telerik.Windows.Controls.Primitives.SelectorItemClickEventArgs(i >= 0 && i < items.Count ? items[i] : null));
        }
    }

    public class RadTextBox : TextBox
    {
        public object Watermark { get; set; }
        public object Header { get; set; }
        public Visibility ActionButtonVisibility { get; set; }
        public object ActionButtonCommand { get; set; }
        public event EventHandler ActionButtonTap;
        /// <summary>The user taps the box's action button: the focus goes from the box to the button, then the tap.</summary>
        public void TapActionButton() { RaiseLostFocus(); ActionButtonTap?.Invoke(this, EventArgs.Empty); }
    }

    public class RadContextMenu : ItemsControl
    {
        public bool IsOpen { get; set; }
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu),
            new PropertyMetadata((d, e) => (d as FrameworkElement)?.AttachMenu(e.NewValue as FrameworkElement)));
        /// <summary>The menu opens over the page: a tap on its items goes no further.</summary>
        internal override void OnGesture(string name, System.Windows.Input.GestureEventArgs e) { e.Handled = true; }
        public static void SetContextMenu(DependencyObject e, RadContextMenu m) { e.SetValue(ContextMenuProperty, m); }
        public static RadContextMenu GetContextMenu(DependencyObject e) { return (RadContextMenu)e.GetValue(ContextMenuProperty); }
    }

    public class ContextMenuItemSelectedEventArgs : EventArgs { }

    public class RadContextMenuItem : ButtonBase
    {
        /// <summary>
        /// Tapped is never raised in this stub, unlike Telerik's context menu item, which raises it
        /// when the item is tapped.
        /// </summary>
        public event EventHandler<ContextMenuItemSelectedEventArgs> Tapped;
    }

    public class RadPhoneApplicationFrame : PhoneApplicationFrame
    {
        public RadTransition Transition { get; set; }
    }

    public class RadTransition { }
    public class RadContinuumAndSwivelTransition : RadTransition { }
    public class RadTileTransition : RadTransition { }

    public static class RadSlideContinuumAnimation
    {
        public static readonly DependencyProperty ApplicationHeaderElementProperty = DependencyProperty.RegisterAttached("ApplicationHeaderElement", typeof(object), typeof(RadSlideContinuumAnimation), null);
        public static void SetApplicationHeaderElement(DependencyObject e, object v) { e.SetValue(ApplicationHeaderElementProperty, v); }
        public static object GetApplicationHeaderElement(DependencyObject e) { return e.GetValue(ApplicationHeaderElementProperty); }
    }

    public static class InteractionEffectManager
    {
        public static IList<Type> AllowedTypes { get; } = new List<Type>();
        public static readonly DependencyProperty IsInteractionEnabledProperty = DependencyProperty.RegisterAttached("IsInteractionEnabled", typeof(bool), typeof(InteractionEffectManager), null);
        /// <summary>
        /// The value is ignored in this stub, so IsInteractionEnabled is never set, unlike
        /// Telerik's setter, which stores it on the element.
        /// </summary>
        public static void SetIsInteractionEnabled(DependencyObject e, bool v) { }
    }
}

namespace Telerik.Windows.Controls
{
    public static class EnumerableExtensions
    {
        public static int Count(this IEnumerable source)
        {
            int n = 0;
            if (source != null) foreach (var o in source) n++;
            return n;
        }
    }
}

namespace Telerik.Windows.Controls
{
    public static class ElementTreeHelper
    {
        /// <summary>The first element of type T below parent, depth first.</summary>
        public static T FindFirstElementInVisualTree<T>(this DependencyObject parent) where T : DependencyObject
        {
            var fe = parent as FrameworkElement;
            if (fe == null) return null;
            foreach (var d in fe.Descendants()) if (d is T t) return t;
            return null;
        }
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    public class SelectorItemClickEventArgs : EventArgs
    {
        public SelectorItemClickEventArgs(object item) { DataItem = item; }
        public object DataItem { get; }
    }
}

namespace Telerik.Windows.Controls.Input
{
    public enum InputMode { Default }
}

namespace Telerik.Windows.Data
{
    public interface IDataSourceItem { object Value { get; } }

    internal class DataSourceItem : IDataSourceItem
    {
        public DataSourceItem(object value) { Value = value; }
        public object Value { get; }
    }
}
