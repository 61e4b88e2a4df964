// Stand-in for the phone (the host's part, and no more): reads the app's WMAppManifest.xml,
// creates its Application, raises Launching, navigates to the default page, runs the UI thread,
// and carries out the user's and the OS's actions, one command a line, printing what changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Scheduler;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;

namespace DorreTor.Stubs.PhoneHost
{
    public class Phone
    {
        public const string Help = "commands: show | tap NAME [LINK] | item LIST N [NAME|TEXT] | scroll LIST | pivot NAME N | text NAME VALUE | key NAME KEY | action NAME | " +
            "appbar TEXT | back | answer ok|cancel | choose FILE | submit BROWSER field=value... | drag NAME X Y DX DY | " +
            "flick NAME VX VY | hold NAME | deactivate | activate | agent | tiles | tile N | pictures | wait MS | quit";

        readonly Assembly app;
        readonly TextWriter output;
        readonly Queue<string> pending = new Queue<string>();
        readonly XElement manifest;
        Application application;
        IDictionary<string, object> tombstone;
        List<(Uri uri, IDictionary<string, object> state)> journal;
        int toasts, shellToasts, popups;

        /// <summary>Where the input comes from when no line is queued (the console).</summary>
        public Func<string> ReadLine;
        public bool Closed { get; private set; }

        /// <summary>Sets the phone's storage folder; a fresh folder is a fresh install. Call before anything else.</summary>
        public static void UseStorage(string folder)
        {
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "isostore"));
            Microsoft.Xna.Framework.Media.MediaLibrary.Folder = Path.Combine(folder, "Pictures");
            ShellTile.File = Path.Combine(folder, "tiles.json");
        }

        public Phone(Assembly app, TextWriter output)
        {
            this.app = app;
            this.output = output;
            var dir = Path.GetDirectoryName(app.Location);
            // The app's own assemblies come from its folder, as from its package on the phone.
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) =>
            {
                var path = Path.Combine(dir, new AssemblyName(e.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };
            manifest = XElement.Load(Path.Combine(dir, "WMAppManifest.xml"));
            Directory.SetCurrentDirectory(dir);
        }

        public Application Application { get { return application; } }
        public PhoneApplicationFrame Frame { get { return FindFrame(); } }
        public PhoneApplicationPage Page { get { return Frame?.Content as PhoneApplicationPage; } }

        void Say(string text) { lock (output) output.WriteLine(text); }

        /// <summary>The next input line: a queued one, else one read from the console.</summary>
        public string NextLine()
        {
            if (pending.Count > 0) return pending.Dequeue();
            return ReadLine?.Invoke();
        }

        /// <summary>Starts the app as the phone does: Launching, then the manifest's default page.</summary>
        public void Start(bool settle = true)
        {
            Dispatcher.Current.Own();
            Dispatcher.UnhandledException += e => Say("error: " + e.GetType().Name + ": " + e.Message + At(e));
            MessageBox.Ask = AskMessageBox;
            TaskHost.Shown = task => Say("task: " + Describe(task));
            CreateApp();
            PhoneApplicationService.Current.RaiseLaunching();
            var page = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Frame.Navigate(new Uri("/" + page, UriKind.Relative));
            if (settle) Settle();
        }

        static string At(Exception e)
        {
            var line = (e.StackTrace ?? "").Split('\n').FirstOrDefault(l => l.Contains(" in ")) ?? (e.StackTrace ?? "").Split('\n').FirstOrDefault() ?? "";
            return " " + line.Trim();
        }

        void CreateApp()
        {
            var type = app.GetTypes().First(t => typeof(Application).IsAssignableFrom(t) && !t.IsAbstract);
            application = (Application)Activator.CreateInstance(type);
            var frame = FindFrame();
            frame.Navigated += (s, e) => Say("page: " + e.Uri + (e.NavigationMode == System.Windows.Navigation.NavigationMode.New ? "" : " (" + e.NavigationMode + ")"));
            frame.NavigationFailed += (s, e) => Say("navigation failed: " + e.Uri + ": " + e.Exception.Message);
        }

        PhoneApplicationFrame FindFrame()
        {
            if (application == null) return null;
            if (application.RootVisual is PhoneApplicationFrame f) return f;
            return application.GetType().GetProperties().Select(p => p.GetValue(application) as PhoneApplicationFrame).FirstOrDefault(x => x != null);
        }

        MessageBoxResult AskMessageBox(string text, string caption, MessageBoxButton button)
        {
            Say("messagebox: " + (string.IsNullOrEmpty(caption) ? "" : caption + ": ") + text + (button == MessageBoxButton.OKCancel ? " [ok/cancel]" : " [ok]"));
            var line = NextLine();
            // On the phone, MessageBox.Show blocks the UI thread until a button is pressed. Here
            // the box is answered by the next input line. Any line other than an answer is queued
            // again, after any lines still waiting, and the box counts as OK.
            if (line != null && line.Trim().StartsWith("answer"))
                return line.Contains("cancel") ? MessageBoxResult.Cancel : MessageBoxResult.OK;
            if (line != null) pending.Enqueue(line);
            return MessageBoxResult.OK;
        }

        /// <summary>Runs each line as a command.</summary>
        public void Run(params string[] lines)
        {
            foreach (var l in lines) pending.Enqueue(l);
            while (pending.Count > 0 && !Closed) Execute(pending.Dequeue());
        }

        /// <summary>Runs the UI thread until nothing has happened for a moment (network replies
        /// included) and no timer that has not ticked yet is about to (a delayed start); timers that
        /// already ticked meanwhile repeat, and are not waited for.</summary>
        public void Settle(int quietMs = 300, int maxMs = 12000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(maxMs);
            var ticks = Dispatcher.Current.Timers.ToDictionary(t => t, t => t.Ticks);
            long last = -1;
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < end)
            {
                Dispatcher.Current.Pump(TimeSpan.FromMilliseconds(30));
                long now = Dispatcher.Current.Executed;
                if (now != last || Dispatcher.PendingRequests > 0) { last = now; quietSince = DateTime.UtcNow; continue; }
                if ((DateTime.UtcNow - quietSince).TotalMilliseconds < quietMs) continue;
                bool waiting = false;
                foreach (var t in Dispatcher.Current.Timers)
                {
                    if (!ticks.TryGetValue(t, out var n)) { ticks[t] = n = t.Ticks; }
                    if (t.Ticks == n && t.Due <= DateTime.UtcNow.AddMilliseconds(2500)) waiting = true;
                }
                if (!waiting) break;
            }
            Report();
        }

        void Report()
        {
            lock (Popup.Shown)
                for (; popups < Popup.Shown.Count; popups++)
                    if (Popup.Shown[popups].Child is FrameworkElement c && Summary(c) is var text && text != Describe(c.DataContext)) Say("popup: " + text);
            lock (Coding4Fun.Toolkit.Controls.ToastPrompt.Shown)
                for (; toasts < Coding4Fun.Toolkit.Controls.ToastPrompt.Shown.Count; toasts++)
                    Say("toast: " + Coding4Fun.Toolkit.Controls.ToastPrompt.Shown[toasts]);
            lock (ShellToast.Shown)
                for (; shellToasts < ShellToast.Shown.Count; shellToasts++)
                    Say("shell toast: " + ShellToast.Shown[shellToasts].Title + " " + ShellToast.Shown[shellToasts].Content);
        }

        public void Execute(string line)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) return;
            var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                Command(parts[0], parts.Skip(1).ToArray(), line);
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Say("error: " + e.GetType().Name + ": " + e.Message + At(e));
            }
            if (!Closed) Settle();
        }

        void Command(string cmd, string[] a, string line)
        {
            switch (cmd)
            {
                case "show": Say(Show()); return;
                case "tap":
                    // tap BROWSER LINK: the user taps a link in the page the browser shows.
                    if (a.Length > 1 && Find(a[0]) is WebBrowser page) page.FollowLink(line.Substring(line.IndexOf(a[0], 3) + a[0].Length).Trim());
                    else Tap(Find(a[0]));
                    return;
                case "hold": (Find(a[0]) as UIElement).RaiseGesture("Hold", new System.Windows.Input.GestureEventArgs()); Listener(a[0])?.RaiseHold(Find(a[0]), new Point()); return;
                case "item": Item(a); return;
                case "scroll": ((Telerik.Windows.Controls.RadDataBoundListBox)Find(a[0])).RequestData(); return;
                case "pivot": ((Selector)Find(a[0])).SelectedIndex = int.Parse(a[1]); return;
                case "text": SetText(Find(a[0]), line.Substring(line.IndexOf(a[0], 5) + a[0].Length).TrimStart()); return;
                case "action": ((Telerik.Windows.Controls.RadTextBox)Find(a[0])).TapActionButton(); return;
                case "key": ((UIElement)Find(a[0])).RaiseKey((Key)Enum.Parse(typeof(Key), a[1], true)); return;
                case "appbar": AppBar(line.Substring(7).Trim()); return;
                case "back": Back(); return;
                case "answer": Answer(a.Length > 0 && a[0] == "ok"); return;
                case "choose": Choose(line.Substring(7).Trim()); return;
                case "submit": Submit(a); return;
                case "drag": Drag(a); return;
                case "flick": Flick(a); return;
                case "deactivate": Deactivate(); return;
                case "activate": Activate(); return;
                case "agent": Agent(); return;
                case "tiles": Tiles(); return;
                case "tile": LaunchTile(int.Parse(a[0])); return;
                case "pictures": Pictures(); return;
                case "wait": Dispatcher.Current.Pump(TimeSpan.FromMilliseconds(int.Parse(a[0]))); return;
                case "quit": Quit(); return;
                case "help": Say(Help); return;
                default: Say("unknown command: " + cmd + "\n" + Help); return;
            }
        }

        // ---- what is on the screen ----

        /// <summary>The roots the user can reach now: the page, then open popups, windows and prompts.</summary>
        IEnumerable<FrameworkElement> Roots()
        {
            foreach (var p in Popup.Open.ToList()) yield return p;
            foreach (var w in Telerik.Windows.Controls.RadWindow.Open.ToList()) yield return w;
            lock (Coding4Fun.Toolkit.Controls.MessagePrompt.Open)
                foreach (var p in Coding4Fun.Toolkit.Controls.MessagePrompt.Open.OfType<FrameworkElement>().ToList()) yield return p;
            foreach (var m in CustomMessageBox.Open.ToList()) yield return m;
            if (Page != null) yield return Page;
        }

        public object Find(string name)
        {
            foreach (var root in Roots())
            {
                if (root.Name == name) return root;
                var o = root.FindName(name);
                if (o != null) return o;
                var d = root.Descendants().FirstOrDefault(x => x.Name == name);
                if (d != null) return d;
            }
            // An element nobody named (a prompt's text box, say): the first of that type on top.
            foreach (var root in Roots())
            {
                var d = root.Descendants().FirstOrDefault(x => string.IsNullOrEmpty(x.Name) && x.GetType().Name == name && !Hidden(x) && !(x is Control c && !c.IsEnabled));
                if (d != null) return d;
            }
            throw new ArgumentException("nothing named " + name + " on the screen");
        }

        public string Show()
        {
            var sb = new StringBuilder();
            var page = Page;
            sb.AppendLine("page " + Frame?.CurrentSource + " (" + page?.GetType().FullName + ")");
            foreach (var root in Roots())
            {
                if (root != page) sb.AppendLine("open " + Describe(root) + (string.Join(" | ", Loose(root)) is var shown && shown != "" ? " \"" + shown + "\"" : ""));
                foreach (var e in root.Descendants())
                {
                    if (!string.IsNullOrEmpty(e.Name)) sb.AppendLine("  " + Element(e));
                    // A user control's texts outside its named elements.
                    else if (e is UserControl && !Hidden(e) && string.Join(" | ", Loose(e)) is var t && t != "") sb.AppendLine("  (" + e.GetType().Name + ") \"" + t + "\"");
                }
            }
            if (page?.ApplicationBar != null && page.ApplicationBar.IsVisible)
            {
                var items = page.ApplicationBar.Buttons.Cast<IApplicationBarMenuItem>().Concat(page.ApplicationBar.MenuItems.Cast<IApplicationBarMenuItem>());
                sb.AppendLine("  appbar: " + string.Join(" | ", items.Select(i => i.Text + (i.IsEnabled ? "" : " (disabled)"))));
            }
            var pi = page == null ? null : SystemTray.GetProgressIndicator(page);
            if (pi != null && pi.IsVisible) sb.AppendLine("  tray: " + pi.Text);
            return sb.ToString().TrimEnd();
        }

        static bool Hidden(FrameworkElement e)
        {
            for (DependencyObject x = e; x is UIElement u; x = u.Parent)
                if (u.Visibility == Visibility.Collapsed) return true;
            return false;
        }

        string Element(FrameworkElement e)
        {
            var s = e.Name + " " + e.GetType().Name + (Hidden(e) ? " (hidden)" : "");
            if (e.Parent is Canvas && e.ReadLocalValue(Canvas.LeftProperty) is double x && e.GetValue(Canvas.TopProperty) is double y) s += " at " + x + "," + y;
            var text = Text(e);
            if (!string.IsNullOrEmpty(text)) s += " \"" + text + "\"";
            if (e is Image img && img.Source is BitmapImage b && b.UriSource != null) s += " " + b.UriSource;
            if (e is WebBrowser web && web.Source != null) s += " " + web.Source;
            // The text of the page it shows, on a line of its own.
            if (e is WebBrowser w && Regex.Replace(WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(w.Html, @"<(script|title)\b.*?</\1>", "", RegexOptions.Singleline), "<[^>]*>", " ")), @"\s+", " ").Trim() is var page && page != "")
                s += "\n    page: " + page;
            if (e is Selector sel && sel.SelectedIndex >= 0) s += " selected=" + sel.SelectedIndex;
            if (e is ItemsControl list && !(e is Pivot))
            {
                var containers = list.ItemContainers;
                s += " items=" + containers.Count;
                for (int i = 0; i < containers.Count && i < 30; i++) s += "\n    [" + i + "] " + Summary(containers[i]) + (list is Telerik.Windows.Controls.RadDataBoundListBox r && r.CheckedItems.Contains(containers[i].DataContext) ? " (checked)" : "");
                // An empty Telerik list shows its EmptyContentTemplate (a message, say).
                if (containers.Count == 0 && e is Telerik.Windows.Controls.RadDataBoundListBox rl && rl.EmptyContentTemplate?.LoadContent() is FrameworkElement empty)
                    s += " empty: " + Summary(empty);
            }
            return s;
        }

        static string Text(FrameworkElement e)
        {
            switch (e)
            {
                case TextBlock t: return t.Text;
                case TextBox t: return t.Text;
                case ContentControl c when c.Content is string str: return str;
                case ContentControl c when c.Content != null && !(c.Content is UIElement): return c.Content.ToString();
                case Coding4Fun.Toolkit.Controls.Tile t: return t.Title?.ToString();
                // A named panel with nothing named inside: the texts it shows.
                case Panel p when !p.Descendants().Any(d => !string.IsNullOrEmpty(d.Name)): return string.Join(" | ", Loose(p));
                default: return null;
            }
        }

        /// <summary>The texts shown inside an element that no named element inside it holds.</summary>
        static IEnumerable<string> Loose(FrameworkElement e)
        {
            foreach (var t in e.Descendants().OfType<TextBlock>())
            {
                bool named = false;
                for (FrameworkElement x = t; x != e && x != null && !named; x = x.Parent as FrameworkElement) named = !string.IsNullOrEmpty(x.Name);
                if (!named && !Hidden(t) && !string.IsNullOrWhiteSpace(t.Text)) yield return t.Text.Trim();
            }
        }

        static string Summary(FrameworkElement container)
        {
            var texts = new List<string>();
            var t = Text(container);
            if (!string.IsNullOrEmpty(t)) texts.Add(t);
            foreach (var d in container.Descendants())
            {
                if (Hidden(d)) continue;
                var x = d is TextBlock tb ? tb.Text : d is TextBox tx ? tx.Text : d is Coding4Fun.Toolkit.Controls.Tile tile ? tile.Title?.ToString() : null;
                if (!string.IsNullOrWhiteSpace(x)) texts.Add(x.Trim());
                else if (d is Image img && img.Source is BitmapImage b && b.UriSource != null && texts.Count < 8) texts.Add(b.UriSource.ToString());
            }
            if (texts.Count == 0) texts.Add(Describe(container.DataContext));
            return string.Join(" | ", texts);
        }

        static string Describe(object o)
        {
            switch (o)
            {
                case null: return "(nothing)";
                case WebBrowserTask w: return "web browser " + (w.Uri?.ToString() ?? w.URL);
                case MarketplaceDetailTask m: return "marketplace detail " + m.ContentIdentifier;
                case MarketplaceReviewTask _: return "marketplace review";
                case PhoneCallTask p: return "phone call " + p.PhoneNumber;
                case EmailComposeTask em: return "e-mail to " + em.To + " " + em.Subject;
                case ShareLinkTask sl: return "share link " + sl.LinkUri + " " + sl.Title;
                case PhotoChooserTask _: return "photo chooser (choose FILE)";
                case Coding4Fun.Toolkit.Controls.MessagePrompt mp: return "prompt: " + mp.Title + " " + mp.Message + " [ok/cancel]";
                case CustomMessageBox cm: return "message box: " + cm.Caption + " " + cm.Message + " [" + cm.LeftButtonContent + "/" + cm.RightButtonContent + "]";
                case FrameworkElement fe: return fe.GetType().Name + (string.IsNullOrEmpty(fe.Name) ? "" : " " + fe.Name);
                default: return o.ToString();
            }
        }

        // ---- the user's actions ----

        void Tap(object target)
        {
            var el = target as UIElement ?? throw new ArgumentException("cannot tap " + target);
            // The finger comes down on it and lifts.
            el.RaiseMouse("Down", new MouseButtonEventArgs());
            el.RaiseMouse("Up", new MouseButtonEventArgs());
            el.RaiseGesture("Tap", new System.Windows.Input.GestureEventArgs { OriginalSource = el });
        }

        GestureListener Listener(string name)
        {
            // The toolkit's listener hears the touches on its element and on everything inside it.
            for (var d = Find(name) as DependencyObject; d != null; d = (d as UIElement)?.Parent)
                if (d.GetValue(GestureService.GestureListenerProperty) is GestureListener l) return l;
            return null;
        }

        void Item(string[] a)
        {
            var list = (ItemsControl)Find(a[0]);
            int n = int.Parse(a[1]);
            if (list is Telerik.Windows.Controls.RadListPicker picker) { picker.Pick(n); return; }
            var containers = list.ItemContainers;
            if (n < 0 || n >= containers.Count) throw new ArgumentException(a[0] + " has " + containers.Count + " items");
            FrameworkElement target = containers[n];
            if (a.Length > 2)
                target = target.Descendants().FirstOrDefault(d => d.Name == a[2])
                         ?? target.Descendants().FirstOrDefault(d => string.IsNullOrEmpty(d.Name) && (Text(d) == a[2] || d.GetType().Name == a[2]))   // a button by its text or type
                         ?? throw new ArgumentException("item " + n + " has nothing named " + a[2]);
            Tap(target);
        }

        static void SetText(object target, string value)
        {
            switch (target)
            {
                case PasswordBox p: p.Password = value; break;
                case TextBox t: t.Text = value; break;
                default: throw new ArgumentException("cannot type into " + target);
            }
        }

        void AppBar(string text)
        {
            var bar = Page?.ApplicationBar ?? throw new ArgumentException("no application bar");
            if (!bar.IsVisible) { Say("the application bar is hidden"); return; }
            var item = bar.Buttons.Cast<object>().Concat(bar.MenuItems.Cast<object>()).OfType<ApplicationBarMenuItem>()
                .FirstOrDefault(i => string.Equals(i.Text, text, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException("no application bar item " + text);
            item.PerformClick();
        }

        void Back()
        {
            // A prompt or window that is open closes first, as the back key does.
            if (CustomMessageBox.Open.Count > 0 || Coding4Fun.Toolkit.Controls.MessagePrompt.Open.Count > 0 || Telerik.Windows.Controls.RadWindow.Open.Count > 0)
            {
                Answer(false);
                return;
            }
            if (!Frame.PressBack())
            {
                Say("app closed");
                Quit();
            }
        }

        void Answer(bool ok)
        {
            var box = CustomMessageBox.Open.LastOrDefault();
            if (box != null) { box.Answer(ok ? CustomMessageBoxResult.LeftButton : CustomMessageBoxResult.RightButton); return; }
            Coding4Fun.Toolkit.Controls.MessagePrompt prompt;
            lock (Coding4Fun.Toolkit.Controls.MessagePrompt.Open)
                prompt = Coding4Fun.Toolkit.Controls.MessagePrompt.Open.OfType<Coding4Fun.Toolkit.Controls.MessagePrompt>().LastOrDefault();
            if (prompt != null) { prompt.Answer(ok); return; }
            var window = Telerik.Windows.Controls.RadWindow.Open.LastOrDefault();
            if (window != null) { window.IsOpen = false; return; }
            Say("nothing to answer");
        }

        void Choose(string file)
        {
            var chooser = TaskHost.PendingChooser ?? throw new ArgumentException("no chooser is waiting");
            var ms = new MemoryStream(File.ReadAllBytes(file));
            chooser(ms, Path.GetFileName(file));
        }

        void Submit(string[] a)
        {
            var browser = (WebBrowser)Find(a[0]);
            var values = new Dictionary<string, string>();
            foreach (var kv in a.Skip(1))
            {
                int eq = kv.IndexOf('=');
                values[kv.Substring(0, eq)] = kv.Substring(eq + 1);
            }
            browser.SubmitForm(values);
        }

        void Drag(string[] a)
        {
            var el = (UIElement)Find(a[0]);
            var start = new Point(double.Parse(a[1]), double.Parse(a[2]));
            var delta = new Point(double.Parse(a[3]), double.Parse(a[4]));
            var listener = Listener(a[0]);
            // The listener of the element or of one it sits in hears the drag; the element itself
            // feels a finger down, moved and lifted: the mouse events, then the manipulation.
            listener?.RaiseDrag(el, start, delta);
            var end = new Point(start.X + delta.X, start.Y + delta.Y);
            el.RaiseMouse("Down", new MouseButtonEventArgs { Position = start });
            el.RaiseMouse("Move", new MouseButtonEventArgs { Position = end });
            el.RaiseMouse("Up", new MouseButtonEventArgs { Position = end });
            el.RaiseManipulation(start, delta, new Point());
        }

        void Flick(string[] a)
        {
            var el = (UIElement)Find(a[0]);
            var v = new Point(double.Parse(a[1]), double.Parse(a[2]));
            el.RaiseMouse("Down", new MouseButtonEventArgs());
            var listener = Listener(a[0]);
            listener?.RaiseFlick(el, v);
            el.RaiseManipulation(new Point(), new Point(Math.Sign(v.X) * 100, Math.Sign(v.Y) * 100), v);
        }

        // ---- what the OS does ----

        void Deactivate()
        {
            // Here every deactivation ends in tombstoning. The phone may instead keep a
            // deactivated app dormant in memory and later resume it with its instance preserved,
            // which this host never does (Activate always passes false).
            PhoneApplicationService.Current.RaiseDeactivated();
            var pages = Frame.Deactivate();
            IsolatedStorageSettings.ApplicationSettings.Save();
            // The process ends: what survives is the State and the journal with each page's State,
            // serialized as the phone does.
            tombstone = Tombstoned(PhoneApplicationService.Current.State);
            journal = pages.Select(p => (p.uri, p.state == null ? null : Tombstoned(p.state))).ToList();
            Say("deactivated (tombstoned)");
        }

        static IDictionary<string, object> Tombstoned(IDictionary<string, object> state)
        {
            return state.ToDictionary(kv => kv.Key, kv => Tombstoned(kv.Value));
        }

        static object Tombstoned(object value)
        {
            if (value == null) return null;
            var s = new System.Runtime.Serialization.DataContractSerializer(value.GetType());
            using (var ms = new MemoryStream())
            {
                s.WriteObject(ms, value);
                ms.Position = 0;
                return s.ReadObject(ms);
            }
        }

        /// <summary>Back from tombstoning: a new process, a new App, the service's saved State, the journal with the last page anew.</summary>
        void Activate()
        {
            if (tombstone == null) throw new InvalidOperationException("not deactivated");
            IsolatedStorageSettings.Reset();
            CreateApp();
            PhoneApplicationService.Current.Adopt(tombstone);
            PhoneApplicationService.Current.RaiseActivated(false);
            Frame.Resume(journal);
            tombstone = null;
            Say("activated");
        }

        void Agent()
        {
            var agent = manifest.Descendants("BackgroundServiceAgent").First();
            var asm = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(x => x.GetName().Name == agent.Attribute("Source").Value)
                      ?? Assembly.Load(agent.Attribute("Source").Value);
            // The OS runs only an agent whose task the app has registered.
            var task = ScheduledActionService.GetActions<ScheduledTask>().FirstOrDefault();
            if (task == null) { Say("agent: no scheduled task registered"); return; }
            var instance = (ScheduledTaskAgent)Activator.CreateInstance(asm.GetType(agent.Attribute("Type").Value));
            Say("agent: " + task.Name);
            BackgroundAgent.Done = (done, completed) => Say(completed ? "agent: complete" : "agent: aborted");
            instance.Invoke(task);
        }

        void Tiles()
        {
            foreach (var t in ShellTile.ActiveTiles)
            {
                var d = t.Data as StandardTileData;
                Say("tile " + t.NavigationUri + (d == null ? " " + t.Data : ": title=" + d.Title + " count=" + d.Count + " image=" + d.BackgroundImage +
                    " back=" + d.BackTitle + " " + d.BackContent + " " + d.BackBackgroundImage));
            }
        }

        /// <summary>The user taps tile N (as `tiles` lists them): the app is closed and starts anew at the tile's page.</summary>
        void LaunchTile(int n)
        {
            var tile = ShellTile.ActiveTiles.ElementAtOrDefault(n) ?? throw new ArgumentException("no tile " + n);
            PhoneApplicationService.Current?.RaiseClosing();
            IsolatedStorageSettings.ApplicationSettings.Save();
            IsolatedStorageSettings.Reset();
            CreateApp();
            PhoneApplicationService.Current.RaiseLaunching();
            var page = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            Frame.Navigate(tile.NavigationUri.OriginalString == "/" ? new Uri("/" + page, UriKind.Relative) : tile.NavigationUri);
        }

        void Pictures()
        {
            var lib = new Microsoft.Xna.Framework.Media.MediaLibrary();
            Say("pictures: " + lib.Pictures.Count);
            foreach (var p in lib.Pictures)
                using (var s = p.GetImage()) Say("  " + p.Name + " " + s.Length + " bytes");
        }

        public void Quit()
        {
            if (Closed) return;
            Closed = true;
            try
            {
                PhoneApplicationService.Current?.RaiseClosing();
                IsolatedStorageSettings.ApplicationSettings.Save();
                application?.RaiseExit();
            }
            catch (Exception e) { Say("error: " + e.Message); }
        }
    }
}
