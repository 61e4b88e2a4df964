// Stand-in for Silverlight's dependency property system (System.Windows): values per object,
// metadata defaults, PropertyChangedCallbacks, DataContext inheritance and bindings.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback callback) { PropertyChangedCallback = callback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback callback) { DefaultValue = defaultValue; PropertyChangedCallback = callback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
        internal bool Inherits;
    }

    public struct DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty p, object oldValue, object newValue)
        { Property = p; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; }
        public object OldValue { get; }
        public object NewValue { get; }
    }

    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        static readonly Dictionary<(Type, string), DependencyProperty> all = new Dictionary<(Type, string), DependencyProperty>();

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public bool IsAttached { get; private set; }
        internal PropertyMetadata Metadata;

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return Make(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Make(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal static DependencyProperty Make(string name, Type propertyType, Type ownerType, PropertyMetadata md, bool attached, bool inherits = false)
        {
            var dp = new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, IsAttached = attached, Metadata = md ?? new PropertyMetadata((object)null) };
            if (dp.Metadata.DefaultValue == null && propertyType.IsValueType)
                dp.Metadata.DefaultValue = Activator.CreateInstance(propertyType);
            dp.Metadata.Inherits = inherits;
            lock (all) all[(ownerType, name)] = dp;
            return dp;
        }

        /// <summary>Finds a registered property by its owner (or the owner's bases) and name.</summary>
        public static DependencyProperty Find(Type ownerType, string name)
        {
            for (var t = ownerType; t != null; t = t.BaseType)
            {
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                lock (all) if (all.TryGetValue((t, name), out var dp)) return dp;
            }
            return null;
        }

        /// <summary>A property for a plain CLR property, so that a binding can target it: the value set
        /// through the property system is written to the CLR property.</summary>
        internal static DependencyProperty Shadow(Type type, Reflection.PropertyInfo pi)
        {
            var found = Find(type, pi.Name);
            if (found != null) return found;
            return Make(pi.Name, pi.PropertyType, pi.DeclaringType,
                new PropertyMetadata(null, (d, e) => { if (pi.CanWrite) pi.SetValue(d, e.NewValue); }), false);
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal Dictionary<DependencyProperty, BindingExpression> bindings;

        public Dispatcher Dispatcher { get { return Dispatcher.Current; } }

        public bool CheckAccess() { return Dispatcher.CheckAccess(); }

        /// <summary>The element a value is inherited from (the logical/visual parent).</summary>
        internal virtual DependencyObject InheritanceParent { get { return null; } }

        public object GetValue(DependencyProperty dp)
        {
            if (values.TryGetValue(dp, out var v)) return v;
            if (dp.Metadata.Inherits)
            {
                var p = InheritanceParent;
                if (p != null) return p.GetValue(dp);
            }
            return dp.Metadata.DefaultValue;
        }

        /// <summary>
        /// For a bound property this stub gives whatever local value is stored, never the
        /// BindingExpression that Silverlight returns.
        /// </summary>
        public object ReadLocalValue(DependencyProperty dp)
        {
            return values.TryGetValue(dp, out var v) ? v : DependencyProperty.UnsetValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (bindings != null && bindings.TryGetValue(dp, out var be) && !be.Updating)
            {
                if (be.Binding.Mode == BindingMode.TwoWay) { SetLocal(dp, value); be.UpdateSource(value); return; }
                bindings.Remove(dp);
            }
            SetLocal(dp, value);
        }

        internal void SetLocal(DependencyProperty dp, object value)
        {
            value = Markup.ValueConverter.Convert(value, dp.PropertyType);
            object old = GetValue(dp);
            values[dp] = value;
            if (!Equals(old, value)) Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            object old = GetValue(dp);
            values.Remove(dp);
            bindings?.Remove(dp);
            object now = GetValue(dp);
            if (!Equals(old, now)) Changed(dp, old, now);
        }

        internal void Changed(DependencyProperty dp, object old, object now)
        {
            dp.Metadata.PropertyChangedCallback?.Invoke(this, new DependencyPropertyChangedEventArgs(dp, old, now));
            OnPropertyChanged(dp, old, now);
            if (dp.Metadata.Inherits) InheritedChanged(dp);
        }

        internal virtual void OnPropertyChanged(DependencyProperty dp, object old, object now) { }

        /// <summary>Tells the children that an inherited value changed (e.g. DataContext).</summary>
        internal virtual void InheritedChanged(DependencyProperty dp)
        {
            if (bindings != null && dp == FrameworkElement.DataContextProperty)
                foreach (var b in new List<BindingExpression>(bindings.Values)) b.Refresh();
            foreach (var c in InheritanceChildren())
                if (!c.values.ContainsKey(dp)) c.InheritedChanged(dp);
        }

        internal virtual IEnumerable<DependencyObject> InheritanceChildren() { yield break; }

        internal void AttachBinding(DependencyProperty dp, Binding binding)
        {
            if (bindings == null) bindings = new Dictionary<DependencyProperty, BindingExpression>();
            var be = new BindingExpression(this, dp, binding);
            bindings[dp] = be;
            be.Refresh();
        }
    }
}
