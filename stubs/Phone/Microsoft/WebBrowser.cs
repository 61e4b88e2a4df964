// Stand-in for the phone's WebBrowser control (Microsoft.Phone.Controls): Navigate loads the page
// over HTTP (through the proxy), or from isolated storage for a relative uri, and raises
// Navigating/Navigated/LoadCompleted; each window.external.notify('…') in a loaded page raises
// ScriptNotify with its argument; the host can submit the page's form (the user typing into it)
// or follow one of its links (the user tapping it). No HTML is rendered and no script is run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(string value) { Value = value; }
        public string Value { get; }
    }

    public class NavigatingEventArgs : System.ComponentModel.CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; }
    }

    public class WebBrowser : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(WebBrowser),
            new PropertyMetadata((d, e) => { var w = (WebBrowser)d; if (!w.setting && e.NewValue != null) w.Navigate((Uri)e.NewValue); }));
        static readonly CookieContainer cookies = new CookieContainer();
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = cookies, UseCookies = true, AllowAutoRedirect = true });
        bool setting;
        int generation;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        /// <summary>
        /// Stored but never read: no script runs, and ScriptNotify is raised whether this is true
        /// or false, unlike the phone's control, which raises ScriptNotify only when it is true.
        /// </summary>
        public bool IsScriptEnabled { get; set; }
        public bool IsGeolocationEnabled { get; set; }
        /// <summary>
        /// Ignored in this stub: a relative uri is opened from the root of isolated storage,
        /// whereas the phone's control resolves it against this base folder.
        /// </summary>
        public string Base { get; set; }
        /// <summary>The HTML of the page shown now.</summary>
        public string Html { get; private set; } = "";

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event LoadCompletedEventHandler LoadCompleted;
        public event NavigationFailedEventHandler NavigationFailed;
        public event EventHandler<NotifyEventArgs> ScriptNotify;

        /// <summary>The browser's cookies (shared by every WebBrowser, as on the phone).</summary>
        public static CookieContainer Cookies { get { return cookies; } }

        public void Navigate(Uri uri) { Navigate(uri, null, null); }

        public void Navigate(Uri uri, byte[] postData, string additionalHeaders)
        {
            var nav = new NavigatingEventArgs(uri);
            Navigating?.Invoke(this, nav);
            if (nav.Cancel) return;
            if (!uri.IsAbsoluteUri) { LoadStored(uri); return; }
            if (uri.Scheme != "http" && uri.Scheme != "https") return;
            var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null) req.Content = new ByteArrayContent(postData);
            foreach (var line in (additionalHeaders ?? "").Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                int c = line.IndexOf(':');
                if (c <= 0) continue;
                var k = line.Substring(0, c).Trim(); var v = line.Substring(c + 1).Trim();
                if (k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) { if (req.Content != null) req.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(v); }
                else req.Headers.TryAddWithoutValidation(k, v);
            }
            Load(req);
        }

        void Load(HttpRequestMessage req)
        {
            int gen = ++generation;
            var d = Dispatcher;
            System.Windows.Threading.Dispatcher.RequestStarted();
            http.SendAsync(req).ContinueWith(t =>
            {
                string body = null; Uri final = req.RequestUri; Exception err = null;
                try
                {
                    var resp = t.Result;
                    final = resp.RequestMessage?.RequestUri ?? final;
                    body = resp.Content.ReadAsStringAsync().Result;
                    if (!resp.IsSuccessStatusCode) err = new WebException(((int)resp.StatusCode).ToString());
                }
                catch (Exception e) { err = e.InnerException ?? e; }
                d.BeginInvoke(() =>
                {
                    System.Windows.Threading.Dispatcher.RequestEnded();
                    if (gen != generation) return;
                    if (err != null && body == null)
                    {
                        NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(final, err));
                        return;
                    }
                    Shown(final, body);
                });
            });
        }

        /// <summary>A relative uri is a page in the app's isolated storage, as on the phone.</summary>
        void LoadStored(Uri uri)
        {
            int gen = ++generation;
            string html = null;
            try
            {
                using (var iso = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                using (var r = new System.IO.StreamReader(iso.OpenFile(uri.OriginalString, System.IO.FileMode.Open))) html = r.ReadToEnd();
            }
            catch (Exception) { }
            Dispatcher.BeginInvoke(() =>
            {
                if (gen != generation) return;
                if (html == null) NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, new System.IO.FileNotFoundException(uri.OriginalString)));
                else Shown(uri, html);
            });
        }

        void Shown(Uri uri, string html)
        {
            Html = html ?? "";
            setting = true; Source = uri; setting = false;
            var e = new NavigationEventArgs(this, uri);
            Navigated?.Invoke(this, e);
            LoadCompleted?.Invoke(this, e);
            foreach (var v in Notifications(Html)) ScriptNotify?.Invoke(this, new NotifyEventArgs(v));
        }

        public void NavigateToString(string html)
        {
            Shown(new Uri("about:blank"), html);
        }

        /// <summary>The arguments of each window.external.notify('…') call in the page, in order.</summary>
        public static IEnumerable<string> Notifications(string html)
        {
            foreach (Match m in Regex.Matches(html ?? "", @"window\.external\.notify\(\s*(?:'((?:[^'\\]|\\.)*)'|""((?:[^""\\]|\\.)*)"")\s*\)"))
                yield return Regex.Unescape(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
        }

        /// <summary>The user fills in the page's (first) form and submits it.</summary>
        public void SubmitForm(IDictionary<string, string> values)
        {
            var form = Regex.Match(Html, @"<form\b([^>]*)>(.*?)</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (!form.Success) throw new InvalidOperationException("The page has no form");
            string Attr(string tag, string name)
            {
                var m = Regex.Match(tag, name + @"\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
                return !m.Success ? null : WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value);
            }
            var fields = new List<KeyValuePair<string, string>>();
            foreach (Match input in Regex.Matches(form.Groups[2].Value, @"<(input|textarea|select)\b[^>]*>", RegexOptions.IgnoreCase))
            {
                var name = Attr(input.Value, "name");
                if (name == null) continue;
                fields.Add(new KeyValuePair<string, string>(name, values.TryGetValue(name, out var v) ? v : Attr(input.Value, "value") ?? ""));
            }
            foreach (var kv in values) if (!fields.Any(f => f.Key == kv.Key)) fields.Add(kv);
            var action = new Uri(Source, Attr(form.Groups[1].Value, "action") ?? Source.ToString());
            var method = (Attr(form.Groups[1].Value, "method") ?? "get").ToLowerInvariant();
            var body = string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)));
            if (method == "post")
                Navigate(action, Encoding.UTF8.GetBytes(body), "Content-Type: application/x-www-form-urlencoded");
            else
                Navigate(new Uri(action.GetLeftPart(UriPartial.Path) + "?" + body));
        }

        /// <summary>The user taps the page's link whose text (or address) contains the given text.</summary>
        public void FollowLink(string text)
        {
            foreach (Match m in Regex.Matches(Html, @"<a\b[^>]*href\s*=\s*(?:""([^""]*)""|'([^']*)')[^>]*>(.*?)</a>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                var href = WebUtility.HtmlDecode(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value);
                var label = WebUtility.HtmlDecode(Regex.Replace(m.Groups[3].Value, "<[^>]*>", "")).Trim();
                if (label.Contains(text) || href.Contains(text)) { Navigate(new Uri(Source, href)); return; }
            }
            throw new InvalidOperationException("The page has no link " + text);
        }

        /// <summary>Each InvokeScript call, as name(args…), for the host and tests to see.</summary>
        public readonly List<string> Invoked = new List<string>();

        /// <summary>No script runs: eval of String(document.title) answers the page's title; other calls answer null.</summary>
        public object InvokeScript(string scriptName, params string[] args)
        {
            Invoked.Add(scriptName + "(" + string.Join(", ", args ?? new string[0]) + ")");
            if (scriptName == "eval" && args?.Length == 1 && args[0] == "String(document.title)")
                return WebUtility.HtmlDecode(Regex.Match(Html, @"<title>(.*?)</title>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Groups[1].Value);
            return null;
        }
        /// <summary>
        /// Gives the HTML as it was loaded, while the phone's control gives the page's current
        /// markup, including any changes made by script.
        /// </summary>
        public string SaveToString() { return Html; }
        /// <summary>
        /// Empty body: nothing is cleared and the shared Cookies keep every cookie, unlike the
        /// phone's control, which deletes the browser's cookies.
        /// </summary>
        public void ClearCookiesAsync() { }
    }

    public delegate void LoadCompletedEventHandler(object sender, NavigationEventArgs e);
}
