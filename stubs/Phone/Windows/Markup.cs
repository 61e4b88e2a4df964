// Stand-in for Silverlight's XAML reader (System.Windows.Markup): builds an element tree from XAML
// text at run time. Elements are found by their xmlns (the presentation namespace, or
// clr-namespace: looked up across loaded assemblies whatever assembly= says); attribute values are
// converted to the property's type; children go into the content property; x:Name goes into the
// root's name scope; event attributes hook the component's method of that name; {Binding},
// {StaticResource} and {TemplateBinding} are evaluated; templates are built anew for each use.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>
    /// XAML errors are raised here as this type, with the line number in the message; Silverlight
    /// reports them as XamlParseException.
    /// </summary>
    public class XamlException : Exception
    {
        public XamlException(string message, Exception inner) : base(message, inner) { }
    }

    public static class XamlReader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Media.Effects",
            "System.Windows.Shapes", "System.Windows.Documents", "System.Windows.Data", "System.Windows.Input" };
        static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        /// <summary>Builds the tree that the XAML describes; its root holds the name scope.</summary>
        public static object Load(string xaml)
        {
            var root = XElement.Parse(xaml, LoadOptions.SetLineInfo);
            var ctx = new Context { Component = null };
            return ctx.Build(root, null);
        }

        /// <summary>Fills an existing object (an x:Class component) from its XAML.</summary>
        internal static void LoadInto(object component, string xaml)
        {
            var root = XElement.Parse(xaml, LoadOptions.SetLineInfo);
            var ctx = new Context { Component = component };
            ctx.Fill(component, root);
        }

        /// <summary>The default template of a control type, from its assembly's Themes/generic.xaml.</summary>
        internal static ControlTemplate DefaultTemplate(Type type, Control control)
        {
            var s = Application.GetResourceStreamOf(type.Assembly, "Themes/generic.xaml");
            if (s == null) return null;
            string text; using (var r = new IO.StreamReader(s)) text = r.ReadToEnd();
            var dict = Load(text) as ResourceDictionary;
            if (dict == null) return null;
            foreach (var v in dict.Values)
                if (v is Style st && st.TargetType == type)
                {
                    // Only the Template setter of the matching style is used. Silverlight applies
                    // every setter of a control's default style, not only its template.
                    foreach (Setter set in st.Setters)
                        if (set.PropertyName == "Template" || set.Property == Control.TemplateProperty) return set.Value as ControlTemplate;
                }
            return null;
        }

        public static Type ResolveType(string ns, string name)
        {
            string key = ns + "|" + name;
            lock (typeCache) if (typeCache.TryGetValue(key, out var cached)) return cached;
            Type found = null;
            IEnumerable<string> spaces;
            if (ns.StartsWith("clr-namespace:"))
            {
                var n = ns.Substring("clr-namespace:".Length);
                int semi = n.IndexOf(';');
                spaces = new[] { semi >= 0 ? n.Substring(0, semi) : n };
            }
            else spaces = PresentationNamespaces.Concat(new[] { "Microsoft.Phone.Controls", "Microsoft.Phone.Shell" });
            foreach (var sp in spaces)
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.IsDynamic) continue;
                    var t = a.GetType(sp + "." + name, false);
                    if (t != null) { found = t; break; }
                }
                if (found != null) break;
            }
            if (found == null && (ns.EndsWith("mscorlib") || ns.Contains("clr-namespace:System;")))
                found = Type.GetType("System." + name);
            if (found == null && LoadReferences()) return ResolveType(ns, name);
            lock (typeCache) typeCache[key] = found;
            return found;
        }

        static bool referencesLoaded;

        /// <summary>Loads the assemblies the loaded ones reference (once), so their types can be found.</summary>
        static bool LoadReferences()
        {
            if (referencesLoaded) return false;
            referencesLoaded = true;
            lock (typeCache) typeCache.Clear();
            var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
            var queue = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic));
            while (queue.Count > 0)
                foreach (var r in queue.Dequeue().GetReferencedAssemblies())
                    if (seen.Add(r.Name))
                        try { queue.Enqueue(Assembly.Load(r)); } catch (Exception) { }
            return true;
        }

        /// <summary>Sets a member by name (property or attached property) from a value or XAML text.</summary>
        internal static bool SetMember(object target, string name, object value, Context ctx)
        {
            var t = target.GetType();
            var pi = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
            if (pi == null) pi = t.GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == name);
            var dp = target is DependencyObject ? DependencyProperty.Find(t, name) : null;
            if (value is Binding b)
            {
                if (target is DependencyObject d)
                {
                    dp = dp ?? (pi != null ? DependencyProperty.Shadow(t, pi) : null);
                    if (dp != null) { d.AttachBinding(dp, b); return true; }
                }
                return false;
            }
            if (pi != null && pi.CanWrite)
            {
                pi.SetValue(target, ValueConverter.Convert(value, pi.PropertyType));
                return true;
            }
            if (pi != null && value is IEnumerable items && !(value is string))
            {
                var coll = pi.GetValue(target);
                foreach (var i in items) Add(coll, i, null);
                return true;
            }
            if (dp != null && target is DependencyObject dep) { dep.SetValue(dp, value); return true; }
            return false;
        }

        internal static void Add(object collection, object item, object key)
        {
            if (collection is IDictionary dict) { dict[key ?? KeyOf(item)] = item; return; }
            if (collection is IList list) { list.Add(item); return; }
            var add = collection.GetType().GetMethods().FirstOrDefault(m => m.Name == "Add" && m.GetParameters().Length == 1);
            if (add == null) throw new InvalidOperationException("Cannot add to " + collection.GetType());
            add.Invoke(collection, new[] { ValueConverter.Convert(item, add.GetParameters()[0].ParameterType) });
        }

        /// <summary>
        /// A resource without x:Key that is not a Style becomes its own key in this stub.
        /// Silverlight rejects such a dictionary entry with a parse error.
        /// </summary>
        static object KeyOf(object item)
        {
            if (item is Style s) return s.TargetType;
            return item;
        }

        internal static string ContentPropertyOf(Type t)
        {
            for (var x = t; x != null; x = x.BaseType)
            {
                var a = x.GetCustomAttribute<ContentPropertyAttribute>(false);
                if (a != null) return a.Name;
                switch (x.FullName)
                {
                    case "System.Windows.Controls.Panel": return "Children";
                    case "System.Windows.Controls.UserControl":
                    case "System.Windows.Controls.ContentControl": return "Content";
                    case "System.Windows.Controls.Border":
                    case "System.Windows.Controls.Primitives.Popup": return "Child";
                    case "System.Windows.Controls.ItemsControl": return "Items";
                    case "System.Windows.Controls.TextBlock":
                    case "System.Windows.Documents.Span":
                    case "System.Windows.Documents.Paragraph": return "Inlines";
                    case "System.Windows.Documents.Run": return "Text";
                    case "System.Windows.Media.Animation.Storyboard": return "Children";
                    case "System.Windows.Style": return "Setters";
                    case "System.Windows.Media.TransformGroup": return "Children";
                    case "System.Windows.Media.GradientBrush": return "GradientStops";
                    case "System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames":
                    case "System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames":
                    case "System.Windows.Media.Animation.ColorAnimationUsingKeyFrames": return "KeyFrames";
                    case "System.Windows.Controls.RichTextBox": return "Blocks";
                    case "System.Windows.VisualStateGroup": return "States";
                }
            }
            return null;
        }

        internal class Context
        {
            public object Component;
            /// <summary>The element whose name scope takes x:Name (the component or the loaded root).</summary>
            FrameworkElement scopeRoot;
            readonly List<object> stack = new List<object>();
            public object TemplatedParent;

            public object Build(XElement e, object parent)
            {
                var t = ResolveType(e.Name.NamespaceName == "" ? Presentation : e.Name.NamespaceName, e.Name.LocalName);
                if (t == null) throw new XamlException("XAML line " + ((System.Xml.IXmlLineInfo)e).LineNumber + ": unknown element " + e.Name, null);
                if (t == typeof(string)) return e.Value;
                if (t.IsPrimitive || t == typeof(double)) return ValueConverter.Convert(e.Value, t);
                if (typeof(FrameworkTemplate).IsAssignableFrom(t)) return Template(t, e);
                var o = Activator.CreateInstance(t);
                Fill(o, e);
                return o;
            }

            FrameworkTemplate Template(Type t, XElement e)
            {
                var tpl = (FrameworkTemplate)Activator.CreateInstance(t);
                var tt = e.Attribute("TargetType");
                if (tt != null && tpl is ControlTemplate ct) ct.TargetType = TypeFromText(tt.Value, e);
                var body = e.Elements().FirstOrDefault();
                if (body == null) return tpl;
                var component = Component;
                var resources = new List<object>(stack);
                tpl.Build = templatedParent =>
                {
                    var c = new Context { Component = component, TemplatedParent = templatedParent };
                    c.stack.AddRange(resources);
                    return c.Build(body, null) as FrameworkElement;
                };
                return tpl;
            }

            public void Fill(object o, XElement e)
            {
                if (scopeRoot == null) scopeRoot = o as FrameworkElement;
                stack.Add(o);
                try
                {
                    if (o is FrameworkElement fe && TemplatedParent != null) fe.TemplatedParent = TemplatedParent as DependencyObject;
                    if (o is Storyboard sb) sb.scope = scopeRoot;
                    // Resources first, so that {StaticResource} in attributes and children can find them.
                    foreach (var pe in e.Elements().Where(c => c.Name.LocalName.EndsWith(".Resources")))
                        Property(o, pe);
                    foreach (var a in e.Attributes()) Attribute(o, a, e);
                    string content = ContentPropertyOf(o.GetType());
                    var children = new List<object>();
                    foreach (var node in e.Nodes())
                    {
                        if (node is XElement c)
                        {
                            if (c.Name.LocalName.Contains('.'))
                            {
                                if (!c.Name.LocalName.EndsWith(".Resources")) Property(o, c);
                                continue;
                            }
                            var child = Build(c, o);
                            var key = c.Attribute(XName.Get("Key", X))?.Value ?? c.Attribute(XName.Get("Name", X))?.Value;
                            if (o is ResourceDictionary rd) { rd[key ?? KeyOf(child)] = child; continue; }
                            if (o is Setter && child != null) { ((Setter)o).Value = child; continue; }
                            children.Add(child);
                        }
                        else if (node is XText text && text.Value.Trim() != "" && content != null)
                            children.Add(text.Value.Trim());
                    }
                    if (children.Count > 0)
                    {
                        if (content == null) throw new InvalidOperationException("XAML: " + o.GetType().Name + " takes no content");
                        SetContent(o, content, children);
                    }
                }
                finally { stack.RemoveAt(stack.Count - 1); }
            }

            void SetContent(object o, string content, List<object> children)
            {
                var pi = o.GetType().GetProperty(content);
                var current = pi.GetValue(o);
                bool isCollection = current != null && !(current is string) && (current is IList || current is IDictionary || current.GetType().GetMethod("Add") != null) && !(current is UIElement);
                if (o is TextBlock tb && children.Count == 1 && children[0] is string s) { tb.Text = s; return; }
                if (isCollection && !(pi.CanWrite && children.Count == 1 && pi.PropertyType.IsInstanceOfType(children[0])))
                {
                    foreach (var c in children) Add(current, c is string str && current is IList<Documents.Inline> ? new Documents.Run { Text = str } : c, null);
                }
                else SetMember(o, content, children[0], this);
            }

            void Property(object o, XElement pe)
            {
                try { PropertyCore(o, pe); }
                catch (Exception ex) when (!(ex is XamlException))
                {
                    throw new XamlException("XAML line " + ((System.Xml.IXmlLineInfo)pe).LineNumber + " <" + pe.Name.LocalName + ">: " + ex.Message, ex);
                }
            }

            void PropertyCore(object o, XElement pe)
            {
                var name = pe.Name.LocalName;
                var owner = name.Substring(0, name.IndexOf('.'));
                var prop = name.Substring(name.IndexOf('.') + 1);
                var values = new List<object>();
                foreach (var c in pe.Elements())
                {
                    var v = Build(c, o);
                    // In a resource dictionary an element's x:Name is its key when it has no x:Key.
                    var key = c.Attribute(XName.Get("Key", X))?.Value
                              ?? (prop == "Resources" ? c.Attribute(XName.Get("Name", X))?.Value : null);
                    values.Add(key != null ? new KeyValuePair<object, object>(key, v) : v);
                }
                var ownerType = ResolveType(pe.Name.NamespaceName, owner);
                if (ownerType != null && !ownerType.IsInstanceOfType(o))
                {
                    // an attached property: Owner.Prop on another element
                    if (values.Count > 0) SetAttached(o, ownerType, prop, values[0] is KeyValuePair<object, object> kv ? kv.Value : values[0]);
                    return;
                }
                var pi = o.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy)
                         ?? o.GetType().GetProperties().FirstOrDefault(p => p.Name == prop);
                if (pi == null) return;
                var current = pi.GetValue(o);
                bool single = values.Count == 1 && !(values[0] is KeyValuePair<object, object>) && pi.CanWrite && (current == null || pi.PropertyType.IsInstanceOfType(values[0]));
                if (single && !(current is ResourceDictionary) && !(current is IList && !(values[0] is IList) && !pi.PropertyType.IsInstanceOfType(values[0])))
                    SetMember(o, prop, values[0], this);
                else
                {
                    if (current == null && pi.CanWrite) { current = Activator.CreateInstance(pi.PropertyType); pi.SetValue(o, current); }
                    foreach (var v in values)
                        if (v is KeyValuePair<object, object> kv) Add(current, kv.Value, kv.Key);
                        else Add(current, v, null);
                }
            }

            void SetAttached(object o, Type ownerType, string prop, object value)
            {
                var dp = DependencyProperty.Find(ownerType, prop);
                if (dp != null && o is DependencyObject d)
                {
                    if (value is Binding b) d.AttachBinding(dp, b);
                    else d.SetValue(dp, value);
                    return;
                }
                var set = ownerType.GetMethod("Set" + prop, BindingFlags.Public | BindingFlags.Static);
                if (set != null)
                {
                    var ps = set.GetParameters();
                    set.Invoke(null, new[] { o, ValueConverter.Convert(value, ps[1].ParameterType) });
                }
            }

            void Attribute(object o, XAttribute a, XElement e)
            {
                try { AttributeCore(o, a, e); }
                catch (Exception ex) when (!(ex is XamlException))
                {
                    throw new XamlException("XAML line " + ((System.Xml.IXmlLineInfo)e).LineNumber + " <" + e.Name.LocalName + " " + a.Name.LocalName + "=\"" + a.Value + "\">: " + ex.Message, ex);
                }
            }

            void AttributeCore(object o, XAttribute a, XElement e)
            {
                if (a.IsNamespaceDeclaration) return;
                var ns = a.Name.NamespaceName;
                var name = a.Name.LocalName;
                if (ns == X)
                {
                    if (name == "Name") Name(o, a.Value);
                    return;
                }
                if (ns != "" && !ns.StartsWith("clr-namespace:") && ns != Presentation) return; // d:, mc: and the like
                if (name == "Name" && o is FrameworkElement) { Name(o, a.Value); return; }
                object value = Value(a.Value, e);
                if (name.Contains('.'))
                {
                    var owner = name.Substring(0, name.IndexOf('.'));
                    var ownerType = ResolveType(ns == "" ? e.GetDefaultNamespace().NamespaceName : ns, owner)
                                    ?? ResolveType(Presentation, owner);
                    if (ownerType != null) SetAttached(o, ownerType, name.Substring(name.IndexOf('.') + 1), value);
                    return;
                }
                if (o is Setter setter)
                {
                    if (name == "Property") setter.PropertyName = a.Value;
                    else if (name == "Value") setter.Value = value;
                    return;
                }
                if (o is Style style && name == "TargetType") { style.TargetType = TypeFromText(a.Value, e); return; }
                var ev = o.GetType().GetEvent(name);
                if (ev != null)
                {
                    Hook(o, ev, a.Value);
                    return;
                }
                // A merged dictionary's Source is skipped, so nothing is read from the named file.
                // Silverlight loads the resource dictionary that the URI points to.
                if (o is ResourceDictionary && name == "Source") return;
                SetMember(o, name, value, this);
            }

            void Hook(object o, EventInfo ev, string method)
            {
                // Under Load there is no component, so event attributes are skipped without error.
                // Silverlight's XamlReader.Load throws a parse error for XAML that names event
                // handlers.
                if (Component == null) return;
                var mi = Component.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (mi == null) throw new InvalidOperationException("XAML: " + Component.GetType().Name + " has no handler " + method);
                ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, Component, mi));
            }

            void Name(object o, string name)
            {
                if (o is FrameworkElement fe) fe.Name = name;
                (scopeRoot ?? o as FrameworkElement)?.RegisterName(name, o);
            }

            Type TypeFromText(string text, XElement e)
            {
                text = text.Trim('{', '}').Replace("x:Type ", "");
                string prefix = "", local = text;
                if (text.Contains(':')) { prefix = text.Substring(0, text.IndexOf(':')); local = text.Substring(text.IndexOf(':') + 1); }
                var ns = e.GetNamespaceOfPrefix(prefix)?.NamespaceName ?? Presentation;
                return ResolveType(prefix == "" ? Presentation : ns, local);
            }

            object Value(string text, XElement e)
            {
                if (!text.StartsWith("{") || text.StartsWith("{}")) return text.StartsWith("{}") ? text.Substring(2) : text;
                var inner = text.Substring(1, text.Length - 2).Trim();
                int sp = inner.IndexOf(' ');
                var kind = sp < 0 ? inner : inner.Substring(0, sp);
                var rest = sp < 0 ? "" : inner.Substring(sp + 1).Trim();
                switch (kind)
                {
                    case "StaticResource": return Resource(rest);
                    case "x:Null": return null;
                    case "TemplateBinding": return new Binding(rest) { RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent) };
                    case "Binding": return MakeBinding(rest, e);
                    case "x:Type": return TypeFromText(rest, e);
                    default: return text;
                }
            }

            Binding MakeBinding(string args, XElement e)
            {
                var b = new Binding();
                foreach (var part in SplitArgs(args))
                {
                    int eq = part.IndexOf('=');
                    if (eq < 0) { b.Path = new PropertyPath(part.Trim()); continue; }
                    var k = part.Substring(0, eq).Trim();
                    var v = part.Substring(eq + 1).Trim();
                    // Keys not listed here, such as UpdateSourceTrigger, ValidatesOnExceptions or
                    // NotifyOnValidationError, are dropped without error. Silverlight honours them
                    // on the binding.
                    switch (k)
                    {
                        case "Path": b.Path = new PropertyPath(v); break;
                        case "Mode": b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), v); break;
                        case "Converter": b.Converter = Value(v, e) as IValueConverter; break;
                        case "ConverterParameter": b.ConverterParameter = Value(v, e); break;
                        case "ElementName": b.ElementName = v; break;
                        case "Source": b.Source = Value(v, e); break;
                        case "StringFormat": b.StringFormat = v.Trim('\''); break;
                        case "FallbackValue": b.FallbackValue = v; break;
                        case "TargetNullValue": b.TargetNullValue = v; break;
                        case "RelativeSource": b.RelativeSource = new RelativeSource(v.Contains("Self") ? RelativeSourceMode.Self : RelativeSourceMode.TemplatedParent); break;
                    }
                }
                return b;
            }

            static IEnumerable<string> SplitArgs(string s)
            {
                int depth = 0, start = 0;
                for (int i = 0; i < s.Length; i++)
                {
                    if (s[i] == '{') depth++;
                    else if (s[i] == '}') depth--;
                    else if (s[i] == ',' && depth == 0) { yield return s.Substring(start, i - start); start = i + 1; }
                }
                if (start < s.Length) yield return s.Substring(start);
            }

            object Resource(string key)
            {
                for (int i = stack.Count - 1; i >= 0; i--)
                {
                    if (stack[i] is FrameworkElement f && f.Resources.Lookup(key, out var v)) return v;
                    if (stack[i] is ResourceDictionary rd && rd.Lookup(key, out var v2)) return v2;
                    if (stack[i] is Application app && app.Resources.Lookup(key, out var v3)) return v3;
                }
                var r = Application.FindResource(key);
                if (r == null) throw new InvalidOperationException("XAML: no resource " + key);
                return r;
            }
        }
    }

    /// <summary>Converts XAML text (and other values) to a property's type.</summary>
    public static class ValueConverter
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;

        static double[] Numbers(string s)
        {
            return s.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, inv)).ToArray();
        }

        public static object Convert(object value, Type t)
        {
            if (value == null || t == null) return value;
            if (t.IsInstanceOfType(value)) return value;
            var u = Nullable.GetUnderlyingType(t);
            if (u != null) t = u;
            if (t.IsInstanceOfType(value)) return value;
            if (value is string s)
            {
                s = s.Trim();
                if (t.IsEnum) return Enum.Parse(t, s, true);
                if (t == typeof(double)) return s == "Auto" ? double.NaN : double.Parse(s, inv);
                if (t == typeof(bool)) return bool.Parse(s);
                if (t == typeof(Thickness)) { var n = Numbers(s); return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]); }
                if (t == typeof(CornerRadius)) { var n = Numbers(s); return n.Length == 1 ? new CornerRadius(n[0]) : new CornerRadius(n[0], n[1], n[2], n[3]); }
                if (t == typeof(GridLength))
                {
                    if (s == "Auto") return GridLength.Auto;
                    if (s.EndsWith("*")) return new GridLength(s == "*" ? 1 : double.Parse(s.TrimEnd('*'), inv), GridUnitType.Star);
                    return new GridLength(double.Parse(s, inv));
                }
                if (t == typeof(Color)) return Color.Parse(s);
                if (typeof(Brush).IsAssignableFrom(t)) return new SolidColorBrush(Color.Parse(s));
                if (t == typeof(Point)) { var n = Numbers(s); return new Point(n[0], n[1]); }
                if (t == typeof(Size)) { var n = Numbers(s); return new Size(n[0], n[1]); }
                if (t == typeof(Rect)) { var n = Numbers(s); return new Rect(n[0], n[1], n[2], n[3]); }
                if (t == typeof(Uri)) return new Uri(s, UriKind.RelativeOrAbsolute);
                if (typeof(ImageSource).IsAssignableFrom(t)) return new BitmapImage(new Uri(s, UriKind.RelativeOrAbsolute));
                if (t == typeof(FontFamily)) return new FontFamily(s);
                if (t == typeof(FontWeight)) return typeof(FontWeights).GetProperty(s).GetValue(null);
                if (t == typeof(FontStyle)) return typeof(FontStyles).GetProperty(s)?.GetValue(null) ?? new FontStyle();
                if (t == typeof(TimeSpan)) return TimeSpan.Parse(s, inv);
                // "Forever" gives Duration.Automatic in this stub. Silverlight turns "Forever"
                // into Duration.Forever, which is a different value from Automatic.
                if (t == typeof(Duration)) return s == "Automatic" || s == "Forever" ? Duration.Automatic : new Duration(TimeSpan.Parse(s, inv));
                if (t == typeof(KeyTime)) return KeyTime.FromTimeSpan(TimeSpan.Parse(s, inv));
                // Only "Forever" or a count such as "3x" works here; "3x" gives 3 repeats.
                // Silverlight also accepts a duration such as "0:0:5", which makes double.Parse
                // throw a FormatException here.
                if (t == typeof(RepeatBehavior)) return s == "Forever" ? RepeatBehavior.Forever : new RepeatBehavior(double.Parse(s.TrimEnd('x'), inv));
                if (t == typeof(PropertyPath)) return new PropertyPath(s);
                if (t == typeof(Input.InputScope)) { var i = new Input.InputScope(); i.Names.Add(new Input.InputScopeName((Input.InputScopeNameValue)Enum.Parse(typeof(Input.InputScopeNameValue), s, true))); return i; }
                if (t == typeof(CacheMode)) return new BitmapCache();
                if (t == typeof(object)) return s;
                if (t == typeof(Type)) return XamlReader.ResolveType("http://schemas.microsoft.com/winfx/2006/xaml/presentation", s);
                // Path markup, dash arrays, text decorations, cursors and font stretches all come
                // out as null here, so the property is set to null. Silverlight parses each of
                // them; for example, "M0,0 L10,10" becomes a path geometry.
                if (typeof(Geometry).IsAssignableFrom(t) || t == typeof(Shapes.DoubleCollection) || t == typeof(TextDecorationCollection) || t == typeof(Cursor) || t == typeof(FontStretch)) return null;
                if (typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(s, t, inv);
                return value;
            }
            if (t == typeof(string)) return value.ToString();
            if (t.IsEnum && value is IConvertible && !(value is bool)) return Enum.ToObject(t, value);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(t) && t != typeof(string)) return System.Convert.ChangeType(value, t, inv);
            if (typeof(Brush).IsAssignableFrom(t) && value is Color c) return new SolidColorBrush(c);
            return value;
        }
    }
}

namespace System.Windows
{
}
