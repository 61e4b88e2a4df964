// HTML pages of the replacement DorreTor server, shown in the app's WebBrowser: login, register,
// account (binding QQ/Weibo, standing in for their OAuth) and the VIP shop. The pages talk to
// the app through window.external.notify('{"method":...,"args":[...]}') (see oauth/ScriptNotify.cs).
// The shop is a billing stand-in: paying never succeeds, so nobody becomes VIP through it.
using System.Linq;
using System.Net;

namespace DorreTor.Stubs.Server
{
    static class Html
    {
        static string H(string s) => WebUtility.HtmlEncode(s ?? "");
        static string U(string a, params object[] kv) => AppServer.U(a, kv);
        /// <summary>A URL for an attribute; its &amp;s stay raw so that plain page readers keep them.</summary>
        static string A(string url) => url.Replace("\"", "%22").Replace("<", "%3C").Replace(">", "%3E");

        public static string Page(string title, string body, string script = "") =>
            "<!DOCTYPE html><html><head><meta charset=\"utf-8\"/><meta name=\"viewport\" content=\"width=device-width\"/>" +
            $"<title>{H(title)}</title>{(script.Length > 0 ? "<script type=\"text/javascript\">" + script + "</script>" : "")}</head>" +
            $"<body><h1>{H(title)}</h1>{body}</body></html>";

        /// <summary>
        /// window.external.notify with the message as a JavaScript string literal: the JSON text
        /// {"method":M,"args":[...]} with \ and ' escaped for the literal (args[0] of
        /// login_succeeded is itself the user JSON, so its quotes appear as \\" in the page).
        /// </summary>
        public static string Notify(string method, params string[] args)
        {
            string json = Reply.ToJson(new { method, args });
            return "window.external.notify('" + json.Replace("\\", "\\\\").Replace("'", "\\'").Replace("</", "<\\/") + "');";
        }

        static string Form(string action, string fields, string submit) =>
            $"<form method=\"post\" action=\"{A(action)}\">{fields}<input type=\"submit\" name=\"submit\" value=\"{H(submit)}\"/></form>";

        const string NamePassword =
            "<p>用户名 <input type=\"text\" name=\"name\"/></p><p>密码 <input type=\"password\" name=\"password\"/></p>";

        static Reply LoggedIn(Store s, User u, string cookie, string title) =>
            new Reply
            {
                Type = "text/html; charset=utf-8", SetCookie = cookie,
                Body = System.Text.Encoding.UTF8.GetBytes(Page(title, $"<p>{H(u.Name)}，欢迎回来。</p>",
                    Notify("login_succeeded", Reply.ToJson(Call.UserJson(s, u, cookie)), "true"))),
            };

        public static Reply Login(Store s, Req r)
        {
            string name = r.F("name") ?? r.Q("name"), password = r.F("password") ?? r.Q("password");
            string form = Form(U("login"), NamePassword, "登录") + $"<p><a href=\"{A(U("register"))}\">注册新用户</a></p>";
            if (name == null) return Reply.Html(Page("登录", form));
            string cookie = s.Login(name, password ?? "");
            if (cookie == null)
                return Reply.Html(Page("登录失败", "<p class=\"error\">用户名或密码错误</p>" + form, Notify("login_failed", "用户名或密码错误")));
            return LoggedIn(s, s.UserByCookie(cookie), cookie, "登录成功");
        }

        public static Reply Register(Store s, Req r)
        {
            string name = r.F("name"), password = r.F("password");
            string form = Form(U("register"), NamePassword, "注册");
            if (!r.IsPost) return Reply.Html(Page("注册", form));
            var (u, cookie) = s.Register(name, password);
            if (u == null) return Reply.Html(Page("注册失败", "<p class=\"error\">用户名已被使用，或用户名、密码为空</p>" + form));
            return LoggedIn(s, u, cookie, "注册成功");
        }

        static Reply NeedLogin() => Reply.Html(Page("请先登录", $"<p>请先登录。</p><p><a href=\"{A(U("login"))}\">登录</a></p>"));

        public static Reply Account(Store s, Req r, User me)
        {
            if (me == null) return NeedLogin();
            string cookie = s.CookieOf(me);
            if (r.IsPost && r.F("source") != null)
            {
                s.Bind(me, r.F("source"));
                return LoggedIn(s, me, cookie, "绑定成功");
            }
            string Bound(string src, string label) => me.Oauth.Any(o => o.Source == src)
                ? $"<p>{label}：已绑定</p>"
                : Form(U("account", "lwc", cookie), $"<input type=\"hidden\" name=\"source\" value=\"{src}\"/><input type=\"hidden\" name=\"lwc\" value=\"{cookie}\"/>", "绑定" + label);
            string vip = me.Vip ? $"VIP，到期日 {H(me.VipDeadline)}" : "普通用户";
            return Reply.Html(Page("我的账号", $"<p>用户名：{H(me.Name)}</p><p>{vip}</p>" + Bound("tencent", "QQ") + Bound("weibo", "新浪微博")));
        }

        public static Reply GoodsList(Store s, User me)
        {
            if (me == null) return NeedLogin();
            string cookie = s.CookieOf(me);
            return Reply.Html(Page("开通VIP", string.Concat(s.Goods.Select(g =>
                $"<p><a href=\"{A(U("buy", "gid", g.Id, "lwc", cookie))}\">{H(g.Title)}</a> {H(g.Price)} 元 — {H(g.Desc)}</p>"))));
        }

        public static Reply Buy(Store s, Req r, User me)
        {
            var g = s.Goods.FirstOrDefault(x => x.Id.ToString() == r.Q("gid"));
            if (g == null) return Reply.Html(Page("商品不存在", "<p>没有这个商品。</p>"));
            if (me == null) return NeedLogin();
            if (r.IsPost)
            {
                lock (s.Sync) s.Purchases.Add($"{me.Id}:{g.Id}");
                return Reply.Html(Page("支付未完成",
                    "<p class=\"error\">支付服务不可用：没有扣款，VIP 未开通。</p>",
                    Notify("toast", "支付未完成")));
            }
            return Reply.Html(Page(g.Title, $"<p>{H(g.Desc)}</p><p>价格：{H(g.Price)} 元</p>" +
                Form(U("buy", "gid", g.Id, "lwc", s.CookieOf(me)), $"<input type=\"hidden\" name=\"pay\" value=\"1\"/><input type=\"hidden\" name=\"lwc\" value=\"{s.CookieOf(me)}\"/>", "立即支付")));
        }
    }
}
