// Stand-in for Silverlight's controls (System.Windows.Controls): the element types the app's XAML
// and code use, keeping their state (text, children, items, selection) and raising their events.
// Lists realize their ItemTemplate for each item. Nothing is drawn.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }
    public enum ScrollBarVisibility { Disabled, Auto, Hidden, Visible }
    public enum SelectionMode { Single, Multiple, Extended }
    public enum ClickMode { Release, Press, Hover }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; }
        public IList RemovedItems { get; }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }

    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;
        internal UIElementCollection(FrameworkElement owner) { this.owner = owner; }
        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            (item as FrameworkElement)?.SetParent(owner);
            // A named element added at run time joins the name scope it now sits in.
            if (item is FrameworkElement f && !string.IsNullOrEmpty(f.Name) && f.nameScope == null)
                for (DependencyObject p = owner; p is FrameworkElement e; p = e.Parent)
                    if (e.nameScope != null) { if (e.FindName(f.Name) == null) e.RegisterName(f.Name, f); break; }
        }
        protected override void SetItem(int index, UIElement item)
        {
            (this[index] as FrameworkElement)?.SetParent(null);
            base.SetItem(index, item);
            (item as FrameworkElement)?.SetParent(owner);
        }
        protected override void RemoveItem(int index)
        {
            var e = this[index] as FrameworkElement;
            base.RemoveItem(index);
            e?.SetParent(null);
            e?.RaiseUnloaded();
        }
        protected override void ClearItems()
        {
            foreach (var e in this) { (e as FrameworkElement)?.SetParent(null); (e as FrameworkElement)?.RaiseUnloaded(); }
            base.ClearItems();
        }
    }

    public class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public class ItemsPanelTemplate : FrameworkTemplate { }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        /// <summary>
        /// IsEnabled here is a plain per-control value. In Silverlight, a disabled parent also
        /// disables the controls inside it.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public Thickness Padding { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public FontStretch FontStretch { get; set; }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
        public bool IsTabStop { get; set; }
        public int TabIndex { get; set; }
        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        protected object DefaultStyleKey { get; set; }

        FrameworkElement templateRoot;
        /// <summary>
        /// Focus always returns true in this stub and moves no focus, unlike Silverlight, which
        /// returns false when the control cannot take focus and raises the focus events when it
        /// can.
        /// </summary>
        public bool Focus() { return true; }

        /// <summary>Builds the control template (its own, or the default style's from Themes/generic.xaml) once.</summary>
        public bool ApplyTemplate()
        {
            if (templateRoot != null) return false;
            var t = Template ?? Markup.XamlReader.DefaultTemplate(DefaultStyleKey as Type ?? GetType(), this);
            if (t == null) return false;
            templateRoot = t.Build != null ? t.Build(this) : t.Content;
            if (templateRoot == null) return false;
            templateRoot.TemplatedParent = this;
            templateRoot.SetParent(this);
            OnApplyTemplate();
            return true;
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            if (templateRoot == null) return null;
            if (templateRoot.Name == childName) return templateRoot;
            foreach (var d in templateRoot.Descendants()) if (d.Name == childName) return d;
            return null;
        }

        internal override void OnLoaded() { ApplyTemplate(); }

        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            if (templateRoot != null) yield return templateRoot;
        }

        internal override void OnPropertyChanged(DependencyProperty dp, object old, object now)
        {
            if (dp == IsEnabledProperty) IsEnabledChanged?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, now));
        }

        protected virtual void OnTap(GestureEventArgs e) { }
        protected virtual void OnManipulationStarted(ManipulationStartedEventArgs e) { }
        protected virtual void OnManipulationDelta(ManipulationDeltaEventArgs e) { }
        protected virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e) { }
        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnKeyDown(KeyEventArgs e) { }
        internal override void OnGesture(string name, GestureEventArgs e) { if (name == "Tap") OnTap(e); }
    }

    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl),
            new PropertyMetadata((d, e) => ((ContentControl)d).ContentChanged(e.OldValue, e.NewValue)));
        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get; set; }
        FrameworkElement shown;

        void ContentChanged(object old, object now)
        {
            (old as FrameworkElement)?.SetParent(null);
            shown?.SetParent(null);
            shown = null;
            if (now is FrameworkElement f) f.SetParent(this);
            else if (now != null && ContentTemplate != null)
            {
                shown = ContentTemplate.LoadContent() as FrameworkElement;
                if (shown != null) { shown.DataContext = now; shown.SetParent(this); }
            }
            OnContentChanged(old, now);
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            foreach (var c in base.LogicalChildren()) yield return c;
            if (Content is DependencyObject d) yield return d;
            if (shown != null) yield return shown;
        }
    }

    public class ContentPresenter : FrameworkElement
    {
        public object Content { get; set; }
        public DataTemplate ContentTemplate { get; set; }
    }

    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl),
            new PropertyMetadata((d, e) => { (e.OldValue as FrameworkElement)?.SetParent(null); (e.NewValue as FrameworkElement)?.SetParent(d); }));
        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            foreach (var c in base.LogicalChildren()) yield return c;
            if (Content != null) yield return Content;
        }
    }

    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);
        UIElementCollection children;
        public UIElementCollection Children { get { return children ?? (children = new UIElementCollection(this)); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        internal override IEnumerable<DependencyObject> LogicalChildren() { return children ?? (IEnumerable<DependencyObject>)new DependencyObject[0]; }
    }

    public class StackPanel : Panel { public Orientation Orientation { get; set; } }
    public class VirtualizingStackPanel : StackPanel { }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty TopProperty = DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), null);
        public static readonly DependencyProperty ZIndexProperty = DependencyProperty.RegisterAttached("ZIndex", typeof(int), typeof(Canvas), null);
        public static double GetLeft(UIElement e) { return (double)e.GetValue(LeftProperty); }
        public static void SetLeft(UIElement e, double v) { e.SetValue(LeftProperty, v); }
        public static double GetTop(UIElement e) { return (double)e.GetValue(TopProperty); }
        public static void SetTop(UIElement e, double v) { e.SetValue(TopProperty, v); }
        public static int GetZIndex(UIElement e) { return (int)e.GetValue(ZIndexProperty); }
        public static void SetZIndex(UIElement e, int v) { e.SetValue(ZIndexProperty, v); }
    }

    /// <summary>
    /// ActualHeight here, like ActualWidth on the next line, is always 0. Silverlight gives the
    /// size that layout computed for the row or column.
    /// </summary>
    public class RowDefinition : DependencyObject { public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star); public double ActualHeight { get { return 0; } } }
    public class ColumnDefinition : DependencyObject { public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star); public double ActualWidth { get { return 0; } } }
    public class RowDefinitionCollection : List<RowDefinition> { }
    public class ColumnDefinitionCollection : List<ColumnDefinition> { }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), null);
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public RowDefinitionCollection RowDefinitions { get; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();
        public bool ShowGridLines { get; set; }
        public static int GetRow(FrameworkElement e) { return (int)e.GetValue(RowProperty); }
        public static void SetRow(FrameworkElement e, int v) { e.SetValue(RowProperty, v); }
        public static int GetColumn(FrameworkElement e) { return (int)e.GetValue(ColumnProperty); }
        public static void SetColumn(FrameworkElement e, int v) { e.SetValue(ColumnProperty, v); }
        public static void SetRowSpan(FrameworkElement e, int v) { e.SetValue(RowSpanProperty, v); }
        public static void SetColumnSpan(FrameworkElement e, int v) { e.SetValue(ColumnSpanProperty, v); }
        public static int GetRowSpan(FrameworkElement e) { return (int)e.GetValue(RowSpanProperty); }
        public static int GetColumnSpan(FrameworkElement e) { return (int)e.GetValue(ColumnSpanProperty); }
    }

    public class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Border),
            new PropertyMetadata((d, e) => { (e.OldValue as FrameworkElement)?.SetParent(null); (e.NewValue as FrameworkElement)?.SetParent(d); }));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get; set; }
        public Thickness BorderThickness { get; set; }
        public CornerRadius CornerRadius { get; set; }
        public Thickness Padding { get; set; }
        internal override IEnumerable<DependencyObject> LogicalChildren() { if (Child != null) yield return Child; }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextBlock), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(TextBlock), new PropertyMetadata(20.0));
        InlineCollection inlines;
        public string Text
        {
            get { return inlines != null && inlines.Count > 0 ? inlines.Text : (string)GetValue(TextProperty); }
            set { inlines?.Clear(); SetValue(TextProperty, value ?? ""); }
        }
        public InlineCollection Inlines { get { return inlines ?? (inlines = new InlineCollection()); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextTrimming TextTrimming { get; set; }
        public TextDecorationCollection TextDecorations { get; set; }
        public double LineHeight { get; set; }
        public LineStackingStrategy LineStackingStrategy { get; set; }
        public Thickness Padding { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox),
            new PropertyMetadata("", (d, e) => ((TextBox)d).TextChanged?.Invoke(d, new TextChangedEventArgs { OriginalSource = d })));
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public event TextChangedEventHandler TextChanged;
        /// <summary>
        /// SelectionChanged is never raised in this stub. Silverlight raises it when the selection
        /// in a TextBox changes.
        /// </summary>
        public event RoutedEventHandler SelectionChanged;
        public int MaxLength { get; set; }
        public bool AcceptsReturn { get; set; }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public InputScope InputScope { get; set; }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        /// <summary>
        /// SelectedText is a plain stored string here, unconnected to Text or to the selection. In
        /// Silverlight, reading it returns the selected part of Text, and setting it replaces that
        /// part.
        /// </summary>
        public string SelectedText { get; set; }
        public Brush SelectionBackground { get; set; }
        public Brush SelectionForeground { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        /// <summary>
        /// Select only stores the two numbers, and SelectedText stays as it was. Silverlight also
        /// updates the selection that SelectedText reports.
        /// </summary>
        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; }
        /// <summary>
        /// SelectAll does nothing in this stub. Silverlight selects the whole of Text.
        /// </summary>
        public void SelectAll() { }
    }

    public class PasswordBox : Control
    {
        /// <summary>
        /// Setting Password never raises PasswordChanged in this stub, unlike Silverlight, where a
        /// change to Password raises it.
        /// </summary>
        public string Password { get; set; } = "";
        public int MaxLength { get; set; }
        public event RoutedEventHandler PasswordChanged;
    }

    public partial class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image),
            new PropertyMetadata((d, e) => ((Image)d).SourceChanged(e.NewValue as ImageSource)));
        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        void SourceChanged(ImageSource s)
        {
            if (s is WriteableBitmap w) Fit(w);
            if (s is BitmapImage b)
            {
                b.ImageOpened += (o, e) => { Fit(b); ImageOpened?.Invoke(this, e); };
                b.ImageFailed += (o, e) => ImageFailed?.Invoke(this, e);
                if (b.PixelWidth > 0) ImageOpened?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }
    }

    partial class Image
    {
        /// <summary>The one result of layout the app reads from an image: its rendered size, the
        /// picture fitted by Stretch into its own size or else the size its parent gives.</summary>
        void Fit(BitmapSource b)
        {
            if (Source != b || b.PixelWidth <= 0 || b.PixelHeight <= 0) return;
            double w = double.IsNaN(Width) ? (Parent as FrameworkElement)?.ActualWidth ?? 480 : Width;
            double h = double.IsNaN(Height) ? (Parent as FrameworkElement)?.ActualHeight ?? 800 : Height;
            double k = Math.Min(w / b.PixelWidth, h / b.PixelHeight);
            RenderSize = Stretch == Stretch.None ? new Size(b.PixelWidth, b.PixelHeight)
                : Stretch == Stretch.Uniform ? new Size(b.PixelWidth * k, b.PixelHeight * k) : new Size(w, h);
        }
    }

    public class MediaElement : FrameworkElement
    {
        public Uri Source { get; set; }
        public bool AutoPlay { get; set; }
        public double Volume { get; set; }
        /// <summary>
        /// Play, Stop, Pause and SetSource have empty bodies, and MediaOpened and MediaEnded are
        /// never raised. In Silverlight these calls drive playback and raise the media events.
        /// </summary>
        public void Play() { }
        public void Stop() { }
        public void Pause() { }
        public void SetSource(IO.Stream s) { }
        public event RoutedEventHandler MediaEnded;
        public event RoutedEventHandler MediaOpened;
    }

    public class ProgressBar : Control
    {
        /// <summary>
        /// Value is never forced into the range from Minimum to Maximum here. In Silverlight,
        /// ProgressBar and Slider derive from RangeBase, which coerces Value into that range; the
        /// RangeBase below is a separate plain control.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(ProgressBar), null);
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Maximum { get; set; } = 100;
        public double Minimum { get; set; }
        public bool IsIndeterminate { get; set; }
    }

    public class Slider : Control
    {
        /// <summary>
        /// Setting Value raises ValueChanged without clamping to Minimum and Maximum. Silverlight
        /// coerces the value into that range first.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Slider),
            new PropertyMetadata((d, e) => ((Slider)d).ValueChanged?.Invoke(d, new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue))));
        public double Value { get { return (double)GetValue(ValueProperty); } set { SetValue(ValueProperty, value); } }
        public double Maximum { get; set; } = 10;
        public double Minimum { get; set; }
        public double SmallChange { get; set; }
        public double LargeChange { get; set; }
        public Orientation Orientation { get; set; }
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }

    public class ScrollViewer : ContentControl
    {
        public double VerticalOffset { get; private set; }
        public double HorizontalOffset { get; private set; }
        public double ScrollableHeight { get; set; }
        public double ScrollableWidth { get; set; }
        public double ExtentHeight { get; set; }
        public double ExtentWidth { get; set; }
        public double ViewportHeight { get { return ActualHeight; } }
        public double ViewportWidth { get { return ActualWidth; } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get; set; }
        /// <summary>
        /// The offset is stored at once and is not clamped, whereas Silverlight limits it to
        /// between 0 and ScrollableHeight (or ScrollableWidth). Those extents are settable plain
        /// values here, while Silverlight computes them from layout and makes them read-only.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { VerticalOffset = offset; }
        public void ScrollToHorizontalOffset(double offset) { HorizontalOffset = offset; }
        /// <summary>
        /// Both static visibility setters have empty bodies, so nothing is stored. In Silverlight
        /// they set the attached ScrollBarVisibility property on the element.
        /// </summary>
        public static void SetVerticalScrollBarVisibility(DependencyObject e, ScrollBarVisibility v) { }
        public static void SetHorizontalScrollBarVisibility(DependencyObject e, ScrollBarVisibility v) { }
    }

    public class ItemCollection : ObservableCollection<object> { }

    /// <summary>A list: realizes a container for each item (its ItemTemplate with the item as DataContext).</summary>
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl),
            new PropertyMetadata((d, e) => ((ItemsControl)d).SourceChanged(e.OldValue as IEnumerable, e.NewValue as IEnumerable)));
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl),
            new PropertyMetadata((d, e) => ((ItemsControl)d).Realize()));

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public DataTemplate ItemTemplate { get { return (DataTemplate)GetValue(ItemTemplateProperty); } set { SetValue(ItemTemplateProperty, value); } }
        public ItemsPanelTemplate ItemsPanel { get; set; }
        public string DisplayMemberPath { get; set; }
        public ItemCollection Items { get; } = new ItemCollection();
        readonly List<FrameworkElement> containers = new List<FrameworkElement>();

        public ItemsControl() { Items.CollectionChanged += (s, e) => { if (ItemsSource == null) Realize(); }; }

        /// <summary>The realized containers, one per item, in order.</summary>
        public IList<FrameworkElement> ItemContainers { get { return containers; } }

        void SourceChanged(IEnumerable old, IEnumerable now)
        {
            if (old is INotifyCollectionChanged o) o.CollectionChanged -= ItemsChanged;
            if (now is INotifyCollectionChanged n) n.CollectionChanged += ItemsChanged;
            Realize();
            OnItemsSourceChanged(old, now);
        }

        protected virtual void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue) { }
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e) { }

        void ItemsChanged(object s, NotifyCollectionChangedEventArgs e)
        {
            if (Dispatcher.CheckAccess()) { Realize(); OnItemsChanged(e); }
            else Dispatcher.BeginInvoke(() => { Realize(); OnItemsChanged(e); });
        }

        /// <summary>The items shown: ItemsSource, else Items.</summary>
        public IList<object> CurrentItems()
        {
            var l = new List<object>();
            if (ItemsSource != null) { foreach (var o in ItemsSource) l.Add(o); }
            else l.AddRange(Items);
            return l;
        }

        internal void Realize()
        {
            foreach (var c in containers) { c.SetParent(null); c.RaiseUnloaded(); }
            containers.Clear();
            // With an ItemsSource, Items holds its items (as on the phone, read through Items).
            if (ItemsSource != null) { Items.Clear(); foreach (var o in ItemsSource) Items.Add(o); }
            foreach (var item in CurrentItems())
            {
                var c = GetContainerForItemOverride() as FrameworkElement;
                if (c == null || IsItemItsOwnContainerOverride(item)) c = item as FrameworkElement;
                if (c == null) continue;
                if (!ReferenceEquals(c, item))
                {
                    FrameworkElement content = null;
                    var tpl = ItemTemplate;
                    if (tpl != null) content = tpl.LoadContent() as FrameworkElement;
                    else if (!(item is UIElement)) content = new TextBlock { Text = DisplayMemberPath != null ? item?.GetType().GetProperty(DisplayMemberPath)?.GetValue(item)?.ToString() : item?.ToString() };
                    c.DataContext = item;
                    if (c is ContentControl cc) cc.Content = content ?? item;
                    PrepareContainerForItemOverride(c, item);
                }
                c.SetParent(this);
                containers.Add(c);
                if (IsLoaded) c.RaiseLoaded();
            }
        }

        protected virtual DependencyObject GetContainerForItemOverride() { return new ContentPresenterItem(); }
        protected virtual bool IsItemItsOwnContainerOverride(object item) { return item is UIElement; }
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item) { }

        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container) { return (container as FrameworkElement)?.Parent as ItemsControl; }

        internal override IEnumerable<DependencyObject> LogicalChildren()
        {
            foreach (var c in base.LogicalChildren()) yield return c;
            foreach (var c in containers.ToArray()) yield return c;
        }
    }

    internal class ContentPresenterItem : ContentControl { }

    public class ListBox : Primitives.Selector
    {
        public SelectionMode SelectionMode { get; set; }
        /// <summary>
        /// SelectedItems is a plain list that selection never updates here. In Silverlight it
        /// tracks the items currently selected.
        /// </summary>
        public IList SelectedItems { get; } = new List<object>();
        /// <summary>
        /// ScrollIntoView does nothing in this stub, unlike Silverlight, which scrolls the list
        /// until the item is visible.
        /// </summary>
        public void ScrollIntoView(object item) { }
        protected override DependencyObject GetContainerForItemOverride() { return new ListBoxItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is ListBoxItem; }
        internal override void OnGesture(string name, GestureEventArgs e)
        {
            if (name != "Tap") return;
            for (var el = e.OriginalSource as FrameworkElement; el != null && el != this; el = el.Parent as FrameworkElement)
            {
                int i = ItemContainers.IndexOf(el);
                if (i >= 0) { SelectedIndex = i; return; }
            }
        }
    }

    /// <summary>
    /// IsSelected is a plain value here, not linked to the owning list's SelectedIndex or
    /// SelectedItem. In Silverlight, setting it selects the item, and selecting the item sets it.
    /// </summary>
    public class ListBoxItem : ContentControl { public bool IsSelected { get; set; } }
    public class ComboBox : Primitives.Selector { public bool IsDropDownOpen { get; set; } }
    public class ComboBoxItem : ListBoxItem { }

    public class HyperlinkButton : Primitives.ButtonBase
    {
        /// <summary>
        /// A click on this stub's HyperlinkButton never navigates to NavigateUri, unlike
        /// Silverlight, where a click navigates to that address.
        /// </summary>
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
    }

    public class Button : Primitives.ButtonBase { }

    public class CheckBox : Primitives.ToggleButton { }
    /// <summary>
    /// GroupName is stored but not used. Checking one RadioButton here does not uncheck the others,
    /// and a click on a checked one unchecks it. In Silverlight, a click on a checked RadioButton
    /// leaves it checked, and checking one unchecks the others in its group.
    /// </summary>
    public class RadioButton : Primitives.ToggleButton { public string GroupName { get; set; } }

    public class Page : UserControl
    {
        public Navigation.NavigationService NavigationService { get; internal set; }
        public Navigation.NavigationContext NavigationContext { get; internal set; }
        public string Title { get; set; }
        protected virtual void OnNavigatedTo(Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(Navigation.NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(Navigation.NavigatingCancelEventArgs e) { }

        internal void CallNavigatedTo(Navigation.NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void CallNavigatedFrom(Navigation.NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal void CallNavigatingFrom(Navigation.NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }

    public class Frame : ContentControl
    {
        /// <summary>
        /// Setting Source only stores the address here. In Silverlight, setting Frame.Source
        /// navigates the frame to that page.
        /// </summary>
        public Uri Source { get; set; }
    }

    public class InkPresenter : Canvas { }
}

namespace System.Windows.Controls.Primitives
{
    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;
        public ClickMode ClickMode { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public bool IsPressed { get; set; }
        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            if (Command != null && Command.CanExecute(CommandParameter)) Command.Execute(CommandParameter);
        }
        /// <summary>A tap on a button is a click.</summary>
        internal override void OnGesture(string name, GestureEventArgs e)
        {
            base.OnGesture(name, e);
            if (name == "Tap" && IsEnabled) OnClick();
        }
        public void PerformClick() { OnClick(); }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton),
            new PropertyMetadata(false, (d, e) => ((ToggleButton)d).CheckedChanged((bool?)e.NewValue)));
        public bool? IsChecked { get { return (bool?)GetValue(IsCheckedProperty); } set { SetValue(IsCheckedProperty, value); } }
        public bool IsThreeState { get; set; }
        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        /// <summary>
        /// A null value (the indeterminate state) raises Unchecked here. Silverlight raises
        /// Indeterminate for null instead.
        /// </summary>
        void CheckedChanged(bool? v)
        {
            (v == true ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
        /// <summary>
        /// A click always toggles between true and false, and IsThreeState is ignored. In
        /// Silverlight, when IsThreeState is true, a click cycles from true to null to false.
        /// </summary>
        protected override void OnClick() { IsChecked = IsChecked != true; base.OnClick(); }
    }

    public class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup),
            new PropertyMetadata((d, e) => { (e.OldValue as FrameworkElement)?.SetParent(null); (e.NewValue as FrameworkElement)?.SetParent(d); }));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup),
            new PropertyMetadata((d, e) => ((Popup)d).OpenChanged((bool)e.NewValue)));
        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>The popups open now (the host shows them).</summary>
        public static readonly List<Popup> Open = new List<Popup>();
        /// <summary>Every popup opened so far, in order (the host reports each, however briefly it stays).</summary>
        public static readonly List<Popup> Shown = new List<Popup>();

        void OpenChanged(bool open)
        {
            if (open) { if (!Open.Contains(this)) Open.Add(this); lock (Shown) Shown.Add(this); (Child as FrameworkElement)?.RaiseLoaded(); Opened?.Invoke(this, EventArgs.Empty); }
            else { Open.Remove(this); Closed?.Invoke(this, EventArgs.Empty); }
        }

        internal override IEnumerable<DependencyObject> LogicalChildren() { if (Child != null) yield return Child; }
    }

    public class Thumb : Control { }
    public class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector),
            new PropertyMetadata(-1, (d, e) => ((Selector)d).IndexChanged((int)e.OldValue, (int)e.NewValue)));
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector),
            new PropertyMetadata((d, e) => ((Selector)d).ItemChanged(e.NewValue)));
        public int SelectedIndex { get { return (int)GetValue(SelectedIndexProperty); } set { SetValue(SelectedIndexProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public event SelectionChangedEventHandler SelectionChanged;
        bool sync;

        void IndexChanged(int old, int now)
        {
            if (sync) return;
            var items = CurrentItems();
            object oldItem = old >= 0 && old < items.Count ? items[old] : null;
            object item = now >= 0 && now < items.Count ? items[now] : null;
            sync = true; SelectedItem = item; sync = false;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(oldItem == null ? new object[0] : new[] { oldItem }, item == null ? new object[0] : new[] { item }) { OriginalSource = this });
        }

        void ItemChanged(object item)
        {
            if (sync) return;
            SelectedIndex = item == null ? -1 : CurrentItems().IndexOf(item);
        }
    }


    public class RangeBase : Control { public double Value { get; set; } public double Maximum { get; set; } public double Minimum { get; set; } }
}

namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; }
        public T NewValue { get; }
    }
}
