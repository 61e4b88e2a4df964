// Stand-in for Silverlight's element tree (System.Windows): UIElement and FrameworkElement with
// parents, name scopes, resources, DataContext inheritance and the input events that the phone
// host raises. Nothing is laid out or rendered.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { Wrap = 1, NoWrap = 2 }
    public enum TextAlignment { Center, Left, Right, Justify }
    public enum TextTrimming { None, WordEllipsis }
    public enum FlowDirection { LeftToRight, RightToLeft }
    public enum LineStackingStrategy { MaxHeight, BlockLineHeight }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        public Size NewSize { get; set; }
        public Size PreviousSize { get; set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public Exception ErrorException { get; set; }
    }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), null);
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get; set; }
        public Projection Projection { get; set; }
        public Geometry Clip { get; set; }
        public Media.Effects.Effect Effect { get; set; }
        public CacheMode CacheMode { get; set; }
        public bool UseLayoutRounding { get; set; }
        public Size DesiredSize { get; set; }
        public Size RenderSize { get; set; }
        public bool AllowDrop { get; set; }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        /// <summary>Raises a gesture event here and up the parents until one handles it (the host's taps).</summary>
        public void RaiseGesture(string name, GestureEventArgs e)
        {
            e.OriginalSource = e.OriginalSource ?? this;
            for (UIElement el = this; el != null && !e.Handled; el = el.Parent as UIElement)
            {
                var h = name == "Tap" ? el.Tap : name == "DoubleTap" ? el.DoubleTap : el.Hold;
                h?.Invoke(el, e);
                el.OnGesture(name, e);
            }
        }

        internal virtual void OnGesture(string name, GestureEventArgs e) { }

        /// <summary>Raises the manipulation events here and up the parents (the host's drags).</summary>
        public void RaiseManipulation(Point start, Point delta, Point velocity)
        {
            for (UIElement el = this; el != null; el = el.Parent as UIElement)
            {
                el.ManipulationStarted?.Invoke(el, new ManipulationStartedEventArgs { ManipulationOrigin = start, OriginalSource = this, ManipulationContainer = this });
                // Each element gets one Started, one Delta and one Completed in turn, with the
                // same translation as both delta and cumulative; on the phone a drag raises many
                // deltas, and each event bubbles on its own.
                el.ManipulationDelta?.Invoke(el, new ManipulationDeltaEventArgs { CumulativeManipulation = new ManipulationDelta { Translation = delta }, DeltaManipulation = new ManipulationDelta { Translation = delta }, ManipulationOrigin = start, OriginalSource = this });
                var c = new ManipulationCompletedEventArgs { TotalManipulation = new ManipulationDelta { Translation = delta }, FinalVelocities = new ManipulationVelocities { LinearVelocity = velocity }, ManipulationOrigin = start, OriginalSource = this };
                el.ManipulationCompleted?.Invoke(el, c);
                if (c.Handled) break;
            }
        }

        public void RaiseMouse(string name, MouseButtonEventArgs e)
        {
            e.OriginalSource = e.OriginalSource ?? this;
            for (UIElement el = this; el != null && !e.Handled; el = el.Parent as UIElement)
                if (name == "Move") el.MouseMove?.Invoke(el, e);
                else (name == "Down" ? el.MouseLeftButtonDown : el.MouseLeftButtonUp)?.Invoke(el, e);
        }

        /// <summary>
        /// LostFocus reaches only this element here, while in Silverlight it bubbles to the
        /// parents.
        /// </summary>
        public void RaiseLostFocus() { LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }

        /// <summary>
        /// KeyDown and KeyUp share one args object and reach only this element, while Silverlight's
        /// key events bubble up the parents.
        /// </summary>
        public void RaiseKey(Key key)
        {
            var e = new KeyEventArgs { Key = key, OriginalSource = this };
            KeyDown?.Invoke(this, e);
            KeyUp?.Invoke(this, e);
        }

        public abstract DependencyObject Parent { get; }

        /// <summary>
        /// The layout calls do nothing here and no size is ever measured or arranged, unlike
        /// Silverlight, which runs layout; CaptureMouse always reports success.
        /// </summary>
        public void UpdateLayout() { }
        public void InvalidateArrange() { }
        public void InvalidateMeasure() { }
        public void Measure(Size availableSize) { }
        public void Arrange(Rect finalRect) { }
        public bool CaptureMouse() { return true; }
        public void ReleaseMouseCapture() { }

        /// <summary>
        /// Gives a new MatrixTransform whatever the two elements' positions, while Silverlight
        /// gives the transform between them.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual) { return new MatrixTransform(); }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Make("DataContext", typeof(object), typeof(FrameworkElement), null, false, true);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), null);

        DependencyObject parent;
        internal Dictionary<string, object> nameScope;
        ResourceDictionary resources;

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        /// <summary>
        /// Setters are copied in as local values, and only to properties without one, so setting
        /// another Style later leaves the earlier values in place; in Silverlight style values sit
        /// below local ones and go away with the style.
        /// </summary>
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); value?.Apply(this); } }
        /// <summary>
        /// With no Width set, the width comes from the parent, or 480 at the root (800 for the
        /// height below); Silverlight reports the laid-out size, which is 0 before layout.
        /// </summary>
        public double ActualWidth { get { return double.IsNaN(Width) ? (Parent as FrameworkElement)?.ActualWidth ?? 480 : Width; } }
        public double ActualHeight { get { return double.IsNaN(Height) ? (Parent as FrameworkElement)?.ActualHeight ?? 800 : Height; } }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public double MaxWidth { get; set; } = double.PositiveInfinity;
        public double MaxHeight { get; set; } = double.PositiveInfinity;
        public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
        public FlowDirection FlowDirection { get; set; }
        public Cursor Cursor { get; set; }
        public Globalization.CultureInfo Language { get; set; }
        public TriggerCollection Triggers { get; } = new TriggerCollection();
        public DependencyObject TemplatedParent { get; internal set; }

        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary()); }
            set { resources = value; }
        }

        public override DependencyObject Parent { get { return parent; } }
        internal override DependencyObject InheritanceParent { get { return parent; } }

        /// <summary>Sets the parent; the element then inherits its DataContext and name scope.</summary>
        internal void SetParent(DependencyObject p)
        {
            if (parent == p) return;
            var oldDc = DataContext;
            parent = p;
            if (ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue && !Equals(oldDc, DataContext))
                InheritedChanged(DataContextProperty);
            if (p != null && !loaded && (p as FrameworkElement)?.loaded == true) RaiseLoaded();
        }

        internal bool loaded;
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;
        public event EventHandler<BindingValidationErrorEventArgs> BindingValidationError;

        /// <summary>Raises Loaded here and in every child not yet loaded (when the tree joins a page that is shown).</summary>
        public void RaiseLoaded()
        {
            if (loaded) return;
            loaded = true;
            foreach (var c in new List<DependencyObject>(InheritanceChildren()))
                (c as FrameworkElement)?.RaiseLoaded();
            OnLoaded();
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            // SizeChanged is raised once here, from the ActualWidth and ActualHeight fallbacks,
            // instead of after each layout pass as in Silverlight.
            SizeChanged?.Invoke(this, new SizeChangedEventArgs { NewSize = new Size(ActualWidth, ActualHeight), OriginalSource = this });
        }

        internal virtual void OnLoaded() { }

        public void RaiseUnloaded()
        {
            if (!loaded) return;
            loaded = false;
            foreach (var c in new List<DependencyObject>(InheritanceChildren()))
                (c as FrameworkElement)?.RaiseUnloaded();
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        public bool IsLoaded { get { return loaded; } }

        /// <summary>Finds a named element in this element's name scope (the nearest root that has one).</summary>
        public object FindName(string name)
        {
            for (FrameworkElement e = this; e != null; e = (e.parent as FrameworkElement) ?? (e.TemplatedParent as FrameworkElement))
            {
                if (e.nameScope != null && e.nameScope.TryGetValue(name, out var o)) return o;
                if (e.resources != null && e.resources.Contains(name)) return e.resources[name];
            }
            return null;
        }

        /// <summary>Adds a name to the scope rooted here.</summary>
        public void RegisterName(string name, object o)
        {
            if (nameScope == null) nameScope = new Dictionary<string, object>();
            nameScope[name] = o;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            AttachBinding(dp, binding);
            return bindings[dp];
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            return bindings != null && bindings.TryGetValue(dp, out var b) ? b : null;
        }

        /// <summary>Looks a resource up the tree, then in App.xaml, then in the phone's theme.</summary>
        public object TryFindResource(object key)
        {
            for (FrameworkElement e = this; e != null; e = e.parent as FrameworkElement)
                if (e.resources != null && e.resources.Contains(key)) return e.resources[key];
            return Application.FindResource(key);
        }

        public virtual void OnApplyTemplate() { }

        internal override IEnumerable<DependencyObject> InheritanceChildren() { return contextMenu == null ? LogicalChildren() : System.Linq.Enumerable.Append(LogicalChildren(), contextMenu); }

        /// <summary>A context menu attached to this element: below it in the tree (it shares the
        /// element's DataContext, and the host reaches its items as the user does by holding).</summary>
        FrameworkElement contextMenu;
        internal void AttachMenu(FrameworkElement menu)
        {
            contextMenu?.SetParent(null);
            contextMenu = menu;
            menu?.SetParent(this);
        }

        /// <summary>The children in the tree (content, panel children, template root...).</summary>
        internal virtual IEnumerable<DependencyObject> LogicalChildren() { yield break; }

        /// <summary>All elements below this one, depth first.</summary>
        public IEnumerable<FrameworkElement> Descendants()
        {
            foreach (var c in new List<DependencyObject>(InheritanceChildren()))
                if (c is FrameworkElement f)
                {
                    yield return f;
                    foreach (var d in f.Descendants()) yield return d;
                }
        }

        protected virtual Size MeasureOverride(Size availableSize) { return availableSize; }
        protected virtual Size ArrangeOverride(Size finalSize) { return finalSize; }
    }

    public class BindingValidationErrorEventArgs : RoutedEventArgs { }

    public class TriggerCollection : List<object> { }

    public class Style
    {
        public Style() { }
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; } = new SetterBaseCollection();

        internal void Apply(FrameworkElement e)
        {
            BasedOn?.Apply(e);
            foreach (Setter s in Setters)
            {
                var dp = s.Property ?? DependencyProperty.Find(e.GetType(), s.PropertyName);
                if (dp != null && e.ReadLocalValue(dp) == DependencyProperty.UnsetValue) e.SetValue(dp, s.Value);
                else if (dp == null && s.PropertyName != null)
                    Markup.XamlReader.SetMember(e, s.PropertyName, s.Value, null);
            }
        }
    }

    public class SetterBaseCollection : List<SetterBase> { }
    public class SetterBase { }

    public class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        internal string PropertyName;
        public object Value { get; set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public Uri Source { get; set; }
        public List<ResourceDictionary> MergedDictionaries { get; } = new List<ResourceDictionary>();
        public new bool Contains(object key) { return Lookup(key, out _); }
        public new object this[object key]
        {
            get { return Lookup(key, out var v) ? v : null; }
            set { base[key] = value; }
        }
        internal bool Lookup(object key, out object v)
        {
            if (TryGetValue(key, out v)) return true;
            foreach (var m in MergedDictionaries) if (m.Lookup(key, out v)) return true;
            return false;
        }
    }

    public abstract class FrameworkTemplate : DependencyObject
    {
        /// <summary>The XAML of the template's content, built anew for each use.</summary>
        internal Func<object, FrameworkElement> Build;
        internal FrameworkElement Content;
    }

    public class DataTemplate : FrameworkTemplate
    {
        /// <summary>
        /// With no Build function the same Content object comes back on every call, whereas
        /// Silverlight creates new elements each time.
        /// </summary>
        public DependencyObject LoadContent() { return Build != null ? Build(null) : Content; }
    }

    public class HierarchicalDataTemplate : DataTemplate { }

    /// <summary>
    /// A class here but a struct in Silverlight, so assigning one shares the object instead of
    /// copying it.
    /// </summary>
    public class CornerRadius
    {
        public CornerRadius() { }
        public CornerRadius(double r) { TopLeft = TopRight = BottomLeft = BottomRight = r; }
        public CornerRadius(double a, double b, double c, double d) { TopLeft = a; TopRight = b; BottomRight = c; BottomLeft = d; }
        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomLeft { get; set; }
        public double BottomRight { get; set; }
    }

    public struct Thickness
    {
        public Thickness(double u) { Left = Top = Right = Bottom = u; }
        public Thickness(double l, double t, double r, double b) { Left = l; Top = t; Right = r; Bottom = b; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
        public override string ToString() { return Left + "," + Top + "," + Right + "," + Bottom; }
    }

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return X + "," + Y; }
    }

    public struct Size
    {
        public Size(double w, double h) { Width = w; Height = h; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(); } }
        /// <summary>
        /// A 0 by 0 size counts as empty and Empty is 0 by 0; Silverlight's Size.Empty has negative
        /// infinite width and height, and only that is empty.
        /// </summary>
        public bool IsEmpty { get { return Width == 0 && Height == 0; } }
    }

    public struct Rect
    {
        public Rect(double x, double y, double w, double h) { X = x; Y = y; Width = w; Height = h; }
        public Rect(Point a, Point b) { X = Math.Min(a.X, b.X); Y = Math.Min(a.Y, b.Y); Width = Math.Abs(a.X - b.X); Height = Math.Abs(a.Y - b.Y); }
        public Rect(Point p, Size s) { X = p.X; Y = p.Y; Width = s.Width; Height = s.Height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get { return X; } }
        public double Top { get { return Y; } }
        public double Right { get { return X + Width; } }
        public double Bottom { get { return Y + Height; } }
        /// <summary>
        /// A 0 by 0 rectangle counts as empty here, unlike Silverlight, where only Rect.Empty is;
        /// with no overlap, Intersect leaves a zero-sized rectangle at the larger X and Y, where
        /// Silverlight gives Rect.Empty.
        /// </summary>
        public bool IsEmpty { get { return Width == 0 && Height == 0; } }
        public bool Contains(Point p) { return p.X >= X && p.X <= Right && p.Y >= Y && p.Y <= Bottom; }
        public void Intersect(Rect r)
        {
            double x = Math.Max(X, r.X), y = Math.Max(Y, r.Y);
            Width = Math.Max(0, Math.Min(Right, r.Right) - x); Height = Math.Max(0, Math.Min(Bottom, r.Bottom) - y);
            X = x; Y = y;
        }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double v) : this(v, GridUnitType.Pixel) { }
        public GridLength(double v, GridUnitType t) { Value = v; GridUnitType = t; }
        public double Value { get; }
        public GridUnitType GridUnitType { get; }
        public static GridLength Auto { get { return new GridLength(1, GridUnitType.Auto); } }
        public bool IsStar { get { return GridUnitType == GridUnitType.Star; } }
        public bool IsAuto { get { return GridUnitType == GridUnitType.Auto; } }
    }

    public struct Duration
    {
        public Duration(TimeSpan t) { TimeSpan = t; HasTimeSpan = true; }
        public TimeSpan TimeSpan { get; }
        public bool HasTimeSpan { get; }
        public static Duration Automatic { get { return new Duration(); } }
        public static implicit operator Duration(TimeSpan t) { return new Duration(t); }
    }

    public struct FontWeight { internal int w; public override string ToString() { return w.ToString(); } }
    public static class FontWeights
    {
        public static FontWeight Normal { get { return new FontWeight { w = 400 }; } }
        public static FontWeight Bold { get { return new FontWeight { w = 700 }; } }
        public static FontWeight SemiBold { get { return new FontWeight { w = 600 }; } }
        public static FontWeight Light { get { return new FontWeight { w = 300 }; } }
    }
    public struct FontStyle { internal int s; }
    public static class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(); } }
        public static FontStyle Italic { get { return new FontStyle { s = 1 }; } }
    }
    public struct FontStretch { }
    public static class FontStretches { public static FontStretch Normal { get { return new FontStretch(); } } }

    public struct TextDecorationCollection { }
    public static class TextDecorations { public static TextDecorationCollection Underline { get { return new TextDecorationCollection(); } } }

    public sealed class Cursor { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TemplateVisualStateAttribute : Attribute
    {
        public string Name { get; set; }
        public string GroupName { get; set; }
    }

    public static class VisualStateManager
    {
        /// <summary>
        /// Always returns true and changes nothing, while Silverlight looks the state up in the
        /// control's template and returns false when none matches.
        /// </summary>
        public static bool GoToState(Controls.Control control, string stateName, bool useTransitions) { return true; }
    }

    public class VisualState : DependencyObject
    {
        public string Name { get; set; }
        public Storyboard Storyboard { get; set; }
    }
    public class VisualStateGroup : DependencyObject
    {
        public string Name { get; set; }
        public List<VisualState> States { get; } = new List<VisualState>();
    }
}

namespace System.Windows.Ink
{
    /// <summary>Nothing of it is used; the app's files import the namespace.</summary>
    public class Stroke { }
}
