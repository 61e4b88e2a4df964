// Stand-in for Silverlight's media types (System.Windows.Media, .Effects, .Shapes, .Documents):
// brushes, colours, transforms (with their real arithmetic), the tree helper and the phone's
// theme resources. Nothing is rendered.
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace System.Windows.Media
{
    public enum Stretch { None, Fill, Uniform, UniformToFill }
    public enum AlignmentX { Left, Center, Right }
    public enum AlignmentY { Top, Center, Bottom }
    public enum BrushMappingMode { Absolute, RelativeToBoundingBox }

    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public static Color FromArgb(byte a, byte r, byte g, byte b) { return new Color { A = a, R = r, G = g, B = b }; }
        public override string ToString() { return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B); }

        /// <summary>Parses "#RGB", "#RRGGBB", "#AARRGGBB" or a colour name.</summary>
        public static Color Parse(string s)
        {
            s = s.Trim();
            if (!s.StartsWith("#"))
            {
                var p = typeof(Colors).GetProperty(s, Reflection.BindingFlags.Public | Reflection.BindingFlags.Static | Reflection.BindingFlags.IgnoreCase);
                if (p == null) throw new FormatException("Colour " + s);
                return (Color)p.GetValue(null);
            }
            s = s.Substring(1);
            if (s.Length == 3) s = "" + s[0] + s[0] + s[1] + s[1] + s[2] + s[2];
            if (s.Length == 6) s = "FF" + s;
            uint v = uint.Parse(s, NumberStyles.HexNumber);
            return FromArgb((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Gray { get { return Color.FromArgb(255, 128, 128, 128); } }
        public static Color DarkGray { get { return Color.FromArgb(255, 169, 169, 169); } }
        public static Color LightGray { get { return Color.FromArgb(255, 211, 211, 211); } }
        public static Color Orange { get { return Color.FromArgb(255, 255, 165, 0); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color Purple { get { return Color.FromArgb(255, 128, 0, 128); } }
        public static Color Brown { get { return Color.FromArgb(255, 165, 42, 42); } }
        public static Color Cyan { get { return Color.FromArgb(255, 0, 255, 255); } }
        public static Color Magenta { get { return Color.FromArgb(255, 255, 0, 255); } }
    }

    public abstract class Brush : DependencyObject
    {
        public double Opacity { get; set; } = 1;
        public Transform Transform { get; set; }
        public Transform RelativeTransform { get; set; }
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush() { }
        public SolidColorBrush(Color c) { Color = c; }
        public Color Color { get; set; }
        public override string ToString() { return Color.ToString(); }
    }

    public abstract class TileBrush : Brush
    {
        public Stretch Stretch { get; set; } = Stretch.Fill;
        public AlignmentX AlignmentX { get; set; }
        public AlignmentY AlignmentY { get; set; }
    }

    public class ImageBrush : TileBrush
    {
        public ImageSource ImageSource { get; set; }
        /// <summary>
        /// Neither event is raised anywhere in this class, so their handlers never run. In
        /// Silverlight they fire when the image has loaded or has failed to load.
        /// </summary>
        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
    }

    public class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public class GradientStopCollection : List<GradientStop> { }

    public abstract class GradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; set; } = new GradientStopCollection();
        public BrushMappingMode MappingMode { get; set; }
    }

    public class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; } = new Point(1, 1);
    }

    public class RadialGradientBrush : GradientBrush { }

    public abstract class ImageSource : DependencyObject { }

    public class FontFamily
    {
        public FontFamily(string source) { Source = source; }
        public string Source { get; }
    }

    public abstract class CacheMode : DependencyObject { }
    public class BitmapCache : CacheMode { }

    public abstract class Projection : DependencyObject { }
    public class PlaneProjection : Projection
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double CenterOfRotationX { get; set; }
        public double CenterOfRotationY { get; set; }
        public double GlobalOffsetX { get; set; }
        public double GlobalOffsetY { get; set; }
        public double GlobalOffsetZ { get; set; }
        public double LocalOffsetX { get; set; }
        public double LocalOffsetY { get; set; }
        public double LocalOffsetZ { get; set; }
    }

    public abstract class Geometry : DependencyObject { public Rect Bounds { get; set; } }
    public class RectangleGeometry : Geometry { public Rect Rect { get; set; } public double RadiusX { get; set; } public double RadiusY { get; set; } }
    public class EllipseGeometry : Geometry { public Point Center { get; set; } public double RadiusX { get; set; } public double RadiusY { get; set; } }
    public class PathGeometry : Geometry { }
    public class GeometryGroup : Geometry { }

    public struct Matrix
    {
        public Matrix(double m11, double m12, double m21, double m22, double offsetX, double offsetY)
        { M11 = m11; M12 = m12; M21 = m21; M22 = m22; OffsetX = offsetX; OffsetY = offsetY; }
        public double M11 { get; set; }
        public double M12 { get; set; }
        public double M21 { get; set; }
        public double M22 { get; set; }
        public double OffsetX { get; set; }
        public double OffsetY { get; set; }
        public static Matrix Identity { get { return new Matrix(1, 0, 0, 1, 0, 0); } }
        public Point Transform(Point p) { return new Point(p.X * M11 + p.Y * M21 + OffsetX, p.X * M12 + p.Y * M22 + OffsetY); }
        internal static Matrix Multiply(Matrix a, Matrix b)
        {
            return new Matrix(a.M11 * b.M11 + a.M12 * b.M21, a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21, a.M21 * b.M12 + a.M22 * b.M22,
                a.OffsetX * b.M11 + a.OffsetY * b.M21 + b.OffsetX, a.OffsetX * b.M12 + a.OffsetY * b.M22 + b.OffsetY);
        }
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public Point Transform(Point p) { return Value.Transform(p); }
        public bool TryTransform(Point p, out Point result) { result = Transform(p); return true; }
        /// <summary>
        /// Returns this same transform rather than its inverse, so the mapping is not undone. A
        /// TranslateTransform with X=10 maps (0,0) to (10,0) both ways here, where Silverlight's
        /// inverse maps it back to (-10,0).
        /// </summary>
        public virtual GeneralTransform Inverse { get { return this; } }
        internal virtual Matrix Value { get { return Matrix.Identity; } }
    }

    public abstract class Transform : GeneralTransform { }

    public class MatrixTransform : Transform { public Matrix Matrix { get; set; } = Matrix.Identity; internal override Matrix Value { get { return Matrix; } } }

    public class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty = DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);
        public double X { get { return (double)GetValue(XProperty); } set { SetValue(XProperty, value); } }
        public double Y { get { return (double)GetValue(YProperty); } set { SetValue(YProperty, value); } }
        internal override Matrix Value { get { return new Matrix(1, 0, 0, 1, X, Y); } }
    }

    public class ScaleTransform : Transform
    {
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(ScaleTransform), new PropertyMetadata(1.0));
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override Matrix Value { get { return new Matrix(ScaleX, 0, 0, ScaleY, CenterX - ScaleX * CenterX, CenterY - ScaleY * CenterY); } }
    }

    public class RotateTransform : Transform
    {
        public static readonly DependencyProperty AngleProperty = DependencyProperty.Register("Angle", typeof(double), typeof(RotateTransform), null);
        public double Angle { get { return (double)GetValue(AngleProperty); } set { SetValue(AngleProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        internal override Matrix Value
        {
            get
            {
                double r = Angle * Math.PI / 180, c = Math.Cos(r), s = Math.Sin(r);
                return new Matrix(c, s, -s, c, CenterX - c * CenterX + s * CenterY, CenterY - s * CenterX - c * CenterY);
            }
        }
    }

    /// <summary>
    /// There is no Value override, so this stays the identity matrix and AngleX and AngleY move no
    /// point. Silverlight skews points by the tangent of each angle.
    /// </summary>
    public class SkewTransform : Transform { public double AngleX { get; set; } public double AngleY { get; set; } }

    public class CompositeTransform : Transform
    {
        public static readonly DependencyProperty TranslateXProperty = DependencyProperty.Register("TranslateX", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty TranslateYProperty = DependencyProperty.Register("TranslateY", typeof(double), typeof(CompositeTransform), null);
        public static readonly DependencyProperty ScaleXProperty = DependencyProperty.Register("ScaleX", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty ScaleYProperty = DependencyProperty.Register("ScaleY", typeof(double), typeof(CompositeTransform), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RotationProperty = DependencyProperty.Register("Rotation", typeof(double), typeof(CompositeTransform), null);
        public double TranslateX { get { return (double)GetValue(TranslateXProperty); } set { SetValue(TranslateXProperty, value); } }
        public double TranslateY { get { return (double)GetValue(TranslateYProperty); } set { SetValue(TranslateYProperty, value); } }
        public double ScaleX { get { return (double)GetValue(ScaleXProperty); } set { SetValue(ScaleXProperty, value); } }
        public double ScaleY { get { return (double)GetValue(ScaleYProperty); } set { SetValue(ScaleYProperty, value); } }
        public double Rotation { get { return (double)GetValue(RotationProperty); } set { SetValue(RotationProperty, value); } }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double SkewX { get; set; }
        public double SkewY { get; set; }
        /// <summary>
        /// The matrix is built as scale, then rotation, then translation, all about the shared
        /// centre. SkewX and SkewY are left out, whereas Silverlight applies skew between the scale
        /// and the rotation.
        /// </summary>
        internal override Matrix Value
        {
            get
            {
                var m = new ScaleTransform { ScaleX = ScaleX, ScaleY = ScaleY, CenterX = CenterX, CenterY = CenterY }.Value;
                m = Matrix.Multiply(m, new RotateTransform { Angle = Rotation, CenterX = CenterX, CenterY = CenterY }.Value);
                return Matrix.Multiply(m, new Matrix(1, 0, 0, 1, TranslateX, TranslateY));
            }
        }
    }

    public class TransformCollection : List<Transform> { }

    public class TransformGroup : Transform
    {
        public TransformCollection Children { get; set; } = new TransformCollection();
        internal override Matrix Value
        {
            get { var m = Matrix.Identity; foreach (var t in Children) m = Matrix.Multiply(m, t.Value); return m; }
        }
    }

    public static class VisualTreeHelper
    {
        static List<DependencyObject> Kids(DependencyObject d)
        {
            return d is FrameworkElement f ? new List<DependencyObject>(f.LogicalChildren()) : new List<DependencyObject>();
        }
        public static int GetChildrenCount(DependencyObject reference) { return Kids(reference).Count; }
        public static DependencyObject GetChild(DependencyObject reference, int childIndex) { return Kids(reference)[childIndex]; }
        public static DependencyObject GetParent(DependencyObject reference) { return (reference as UIElement)?.Parent; }
        /// <summary>
        /// The point is ignored: whatever Descendants yields for the subtree is returned.
        /// Silverlight returns only the elements under that point, topmost first.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            var l = new List<UIElement>();
            if (subtree is FrameworkElement f) l.AddRange(f.Descendants());
            return l;
        }
    }

    public static class CompositionTarget
    {
        /// <summary>
        /// Handlers are discarded when added, so nothing runs each frame. In Silverlight this event
        /// fires once for every frame drawn.
        /// </summary>
        public static event EventHandler Rendering { add { } remove { } }
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject { }
    public class BlurEffect : Effect { public double Radius { get; set; } }
    public class DropShadowEffect : Effect
    {
        public double BlurRadius { get; set; }
        public double ShadowDepth { get; set; }
        public double Opacity { get; set; }
        public double Direction { get; set; }
        public Color Color { get; set; }
    }
}

namespace System.Windows.Shapes
{
    using System.Windows.Media;

    public abstract class Shape : FrameworkElement
    {
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(Shape), null);
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }
        public Brush Stroke { get; set; }
        /// <summary>
        /// Starts at 0 here, while Silverlight's StrokeThickness defaults to 1.
        /// </summary>
        public double StrokeThickness { get; set; }
        public Stretch Stretch { get; set; }
        public DoubleCollection StrokeDashArray { get; set; }
    }
    public class DoubleCollection : List<double> { }
    public class Rectangle : Shape { public double RadiusX { get; set; } public double RadiusY { get; set; } }
    public class Ellipse : Shape { }
    public class Line : Shape { public double X1 { get; set; } public double X2 { get; set; } public double Y1 { get; set; } public double Y2 { get; set; } }
    public class Path : Shape { public Geometry Data { get; set; } }
    public class Polygon : Shape { }
    public class Polyline : Shape { }
}

namespace System.Windows.Documents
{
    using System.Windows.Media;

    public abstract class TextElement : DependencyObject
    {
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public FontStyle FontStyle { get; set; }
        internal virtual string PlainText { get { return ""; } }
    }
    public abstract class Inline : TextElement { public TextDecorationCollection TextDecorations { get; set; } }
    public class Run : Inline { public string Text { get; set; } = ""; internal override string PlainText { get { return Text; } } }
    public class LineBreak : Inline { internal override string PlainText { get { return "\n"; } } }
    public class Span : Inline { public InlineCollection Inlines { get; } = new InlineCollection(); internal override string PlainText { get { return Inlines.Text; } } }
    public class Bold : Span { }
    public class Italic : Span { }
    public class Underline : Span { }
    public class Hyperlink : Span
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
        public event RoutedEventHandler Click;
        public void PerformClick() { Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }
    public class InlineUIContainer : Inline { public UIElement Child { get; set; } }
    public class Block : TextElement { }
    public class Paragraph : Block { public InlineCollection Inlines { get; } = new InlineCollection(); internal override string PlainText { get { return Inlines.Text; } } }
    public class BlockCollection : List<Block> { }

    public class InlineCollection : List<Inline>
    {
        internal string Text { get { var sb = new Text.StringBuilder(); foreach (var i in this) sb.Append(i.PlainText); return sb.ToString(); } }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Documents;

    public class RichTextBox : Control
    {
        public Documents.BlockCollection Blocks { get; } = new Documents.BlockCollection();
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }
}
