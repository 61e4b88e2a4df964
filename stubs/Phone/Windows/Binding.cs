// Stand-in for Silverlight's data binding (System.Windows.Data): {Binding} evaluated against the
// inherited DataContext (or Source / ElementName), following INotifyPropertyChanged, with
// converters and TwoWay updates.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public enum UpdateSourceTrigger { Default, Explicit, PropertyChanged }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object FallbackValue { get; set; }
        public object TargetNullValue { get; set; }
        public UpdateSourceTrigger UpdateSourceTrigger { get; set; }
        public RelativeSource RelativeSource { get; set; }
    }

    public enum RelativeSourceMode { TemplatedParent = 1, Self = 2 }

    public class RelativeSource
    {
        public RelativeSource() { }
        public RelativeSource(RelativeSourceMode mode) { Mode = mode; }
        public RelativeSourceMode Mode { get; set; }
    }

    public class BindingExpression
    {
        readonly DependencyObject target;
        readonly DependencyProperty property;
        public Binding Binding { get; }
        internal bool Updating;
        readonly List<INotifyPropertyChanged> watched = new List<INotifyPropertyChanged>();
        object leaf; PropertyInfo leafProp;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        { this.target = target; this.property = property; Binding = binding; }

        object Root()
        {
            if (Binding.Source != null) return Binding.Source;
            if (Binding.RelativeSource != null)
                return Binding.RelativeSource.Mode == RelativeSourceMode.Self ? target : (target as FrameworkElement)?.TemplatedParent;
            if (Binding.ElementName != null) return (target as FrameworkElement)?.FindName(Binding.ElementName);
            return target.GetValue(FrameworkElement.DataContextProperty);
        }

        /// <summary>Evaluates the path again and sets the target.</summary>
        public void Refresh()
        {
            foreach (var w in watched) w.PropertyChanged -= SourceChanged;
            watched.Clear();
            leaf = null; leafProp = null;
            object v = Root();
            bool ok = v != null || Binding.Source != null;
            string path = Binding.Path?.Path ?? "";
            if (path != "" && path != ".")
            {
                foreach (var part in path.Split('.'))
                {
                    if (v == null) { ok = false; break; }
                    if (v is INotifyPropertyChanged n) { n.PropertyChanged += SourceChanged; watched.Add(n); }
                    // Each part is looked up as a plain member name, so an indexer part such as
                    // "Items[0]" finds nothing and gives FallbackValue, unlike Silverlight, which
                    // supports indexers in binding paths.
                    var pi = v.GetType().GetProperty(part, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                    if (pi != null) { leaf = v; leafProp = pi; v = pi.GetValue(v); continue; }
                    var fi = v.GetType().GetField(part);
                    if (fi != null) { v = fi.GetValue(v); continue; }
                    if (v is DependencyObject d && DependencyProperty.Find(v.GetType(), part) is DependencyProperty dp) { v = d.GetValue(dp); continue; }
                    ok = false; v = null; break;
                }
            }
            if (!ok) v = Binding.FallbackValue;
            else
            {
                if (v == null && Binding.TargetNullValue != null) v = Binding.TargetNullValue;
                if (Binding.Converter != null)
                    v = Binding.Converter.Convert(v, property.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentCulture);
                else if (Binding.StringFormat != null && v != null)
                    v = string.Format("{0:" + Binding.StringFormat.Trim('{', '}').Replace("0:", "") + "}", v);
            }
            // A value of the wrong type fails the binding, as Silverlight's does: the default shows.
            try { v = Markup.ValueConverter.Convert(v, property.PropertyType); }
            catch (Exception) { v = null; }
            if (v != null && !property.PropertyType.IsInstanceOfType(v) && !(Nullable.GetUnderlyingType(property.PropertyType)?.IsInstanceOfType(v) ?? false)) v = null;
            if (v == null && property.PropertyType.IsValueType) v = property.Metadata.DefaultValue;
            Updating = true;
            try { target.SetLocal(property, v); }
            finally { Updating = false; }
        }

        void SourceChanged(object sender, PropertyChangedEventArgs e)
        {
            if (target.Dispatcher.CheckAccess()) Refresh();
            else target.Dispatcher.BeginInvoke(Refresh);
        }

        internal void UpdateSource(object value)
        {
            if (leafProp == null || !leafProp.CanWrite) return;
            if (Binding.Converter != null)
                value = Binding.Converter.ConvertBack(value, leafProp.PropertyType, Binding.ConverterParameter, CultureInfo.CurrentCulture);
            Updating = true;
            try { leafProp.SetValue(leaf, Markup.ValueConverter.Convert(value, leafProp.PropertyType)); }
            finally { Updating = false; }
        }
    }

    public static class BindingOperations
    {
        public static void SetBinding(DependencyObject target, DependencyProperty dp, Binding binding)
        {
            target.AttachBinding(dp, binding);
        }
    }
}

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public PropertyPath(object parameter) { Parameter = parameter; Path = (parameter as DependencyProperty)?.Name ?? parameter?.ToString(); }
        public string Path { get; private set; }
        internal object Parameter;
    }
}
