// Plain stand-ins for the third-party servers DorreTor and its SDKs call. They answer in the
// shapes the code parses and log what they receive (the log line is written by StubServer):
//   clientapi.selrovio.example/analyze.php     start-up statistics (reply ignored by the app)
//   collector.example/apppromote/api/collector AppAlliance click reports (001)
//   api.adserver.example/wp_v1.php             prirelor welcome-image campaigns, image, stats (003)
//   ad.example (https)                         ElviRix ad units, ad content, show/click (005)
//   graph.qq.com, api.weibo.com (https)        QQ and Weibo shares
//   www.faqsite.example                        the help page
//   www.wallpaper.example/wp.html              the update page (opened by the app's WebBrowserTask)
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace DorreTor.Stubs.Server
{
    public static class ThirdParty
    {
        /// <summary>What each stand-in counted, by "host what" (e.g. "adserver view 1").</summary>
        public static readonly Dictionary<string, int> Counts = new();

        static void Count(string what)
        {
            lock (Counts) Counts[what] = Counts.GetValueOrDefault(what) + 1;
        }

        public static Reply Handle(Req r)
        {
            switch (r.Host)
            {
                case "clientapi.selrovio.example":
                    Count("analyze");
                    return Reply.Json(new { state = 0 });
                case "collector.example":
                    if (!r.Path.StartsWith("/apppromote/api/collector")) break;
                    Count("collector");
                    return Reply.Json(new { state = 0, received = r.Body.Length });
                case "api.adserver.example": return Prirelor(r);
                case "ad.example": return ElviRix(r);
                case "graph.qq.com":
                    if (r.Path != "/share/add_share") break;
                    Count("qq share");
                    // Only checks that access_token and openid are non-empty, so any values pass
                    // here, whereas QQ's real share API also rejects a token it did not issue.
                    return string.IsNullOrEmpty(r.F("access_token")) || string.IsNullOrEmpty(r.F("openid"))
                        ? Reply.Json(new { ret = 100001, msg = "missing access_token or openid" })
                        : Reply.Json(new { ret = 0, msg = "ok" });
                case "api.weibo.com":
                    if (r.Path != "/2/statuses/upload_url_text.json") break;
                    Count("weibo share");
                    // Only checks that access_token is non-empty and echoes status back, whereas
                    // Weibo's real API also validates the token and posts the picture at the given
                    // URL.
                    return string.IsNullOrEmpty(r.F("access_token"))
                        ? Reply.Json(new { error = "miss required parameter (access_token)", error_code = "10016" })
                        : Reply.Json(new { id = DateTime.UtcNow.Ticks / 10000, text = r.F("status") ?? "", created_at = DateTime.UtcNow.ToString("R") });
                case "www.faqsite.example":
                    return Reply.Html(Page("DorreTor 帮助",
                        $"<p>客户端版本 {WebUtility.HtmlEncode(r.Q("version") ?? "")} ({WebUtility.HtmlEncode(r.Q("version_code") ?? "")})</p>" +
                        "<h3>如何设置壁纸？</h3><p>打开壁纸，点“下载”，再到手机的图片中心设为锁屏或背景。</p>" +
                        "<h3>收藏有上限吗？</h3><p>普通用户可收藏 100 张，VIP 不限。</p>" +
                        "<h3>如何同步收藏？</h3><p>登录后在“我的收藏”中点“同步”，此功能为 VIP 功能。</p>"));
                case "www.wallpaper.example":
                    if (r.Path != "/wp.html") break;
                    return Reply.Html(Page("DorreTor 下载", "<p>请到应用商店更新 DorreTor。</p>"));
            }
            return Reply.NotFound(r.Host + r.Path);
        }

        static string Page(string title, string body) =>
            $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"/><title>{WebUtility.HtmlEncode(title)}</title></head><body><h1>{WebUtility.HtmlEncode(title)}</h1>{body}</body></html>";

        // ---- prirelor (003): one current campaign, its image, view/click stats ----
        const string Ads = "http://api.adserver.example";

        /// <summary>Whether a campaign runs now, and how its link opens (a test may change them).</summary>
        public static bool Campaign = true;
        public static string CampaignLinkType = "1";

        static Reply Prirelor(Req r)
        {
            if (r.Path == "/wp_v1.php")
            {
                Count("adserver pages");
                int w = Size(r.Q("screen_width"), 480), h = Size(r.Q("screen_height"), 800);
                long now = (long)(DateTime.Now - new DateTime(1970, 1, 1)).TotalSeconds;   // the SDK's own clock
                if (!Campaign) return Reply.Json(new { url = "", pages = new object[0] });
                return Reply.Json(new
                {
                    url = "",
                    pages = new[]
                    {
                        new
                        {
                            id = 1, app_id = 1, title = "欢迎使用 DorreTor", type = 1,
                            network = new { is_wifi = true, is_3g = true, is_2g = true },
                            show_mode = 0, load_type = 0, statable = 1, clickable = 1,
                            // link type "1" opens in the app's web page, "2" in the phone's browser
                            click_data = new { type = "link", link = new { type = CampaignLinkType, url = Ads + "/landing.html?id=1" }, custom = "", callback = 0 },
                            status = 1, start_time = now - 86400, end_time = now + 30 * 86400,
                            show_image = $"{Ads}/image/1.jpg?w={w}&h={h}",
                            stat = new { view = Ads + "/stat.php?t=view&id=1", click = Ads + "/stat.php?t=click&id=1" },
                            delay_time = 3, view_info = "campaign-1",
                        },
                    },
                });
            }
            if (r.Path.StartsWith("/image/"))
            {
                Count("adserver image");
                return Reply.Jpeg(Jpeg.Grey(Size(r.Q("w"), 480), Size(r.Q("h"), 800), 96));
            }
            if (r.Path == "/stat.php")
            {
                Count($"adserver {r.Q("t")} {r.Q("id")}");
                return Reply.Json(new { state = 0 });
            }
            if (r.Path == "/landing.html") return Reply.Html(Page("活动页面", $"<p>campaign {WebUtility.HtmlEncode(r.Q("id") ?? "")}</p>"));
            return Reply.NotFound(r.Host + r.Path);
        }

        static int Size(string s, int dflt) => int.TryParse(s, out int v) && v > 0 && v <= 4096 ? v : double.TryParse(s, out double d) && d > 0 && d <= 4096 ? (int)d : dflt;

        // ---- ElviRix (005): the unit's ad list (XML), ad content, show and click ----
        const string Elvi = "https://ad.example";

        /// <summary>The unit's rotation interval in seconds, and one more &lt;Ad&gt; element for the
        /// unit's list (a test may change them).</summary>
        public static int ElviRixInterval = 60;
        public static string ElviRixExtraAd = "";

        static Reply ElviRix(Req r)
        {
            switch (r.Path)
            {
                case "/unit/ads":
                    Count("elvirix ads");
                    string unit = WebUtility.HtmlEncode(r.Q("UnitId") ?? "");
                    var x = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><AdsResponse>");
                    x.Append($"<Unit AdType=\"Banner\" AutoRefreshInterval=\"{ElviRixInterval}\" IsAutoCollapse=\"false\" IsDebug=\"false\" IsAutoRefresh=\"true\"><Tag>{unit}</Tag></Unit><Ads>");
                    x.Append($"<Ad AdId=\"1001\" AdType=\"Banner\" Width=\"480\" Height=\"80\"><Content ContentType=\"Image\">{Elvi}/content/1001.jpg</Content>");
                    x.Append($"<Click Method=\"WebPage\">{Elvi}/landing/1001.html</Click><Tag>image ad</Tag></Ad>");
                    x.Append($"<Ad AdId=\"1002\" AdType=\"Banner\" Width=\"480\" Height=\"80\"><Content ContentType=\"Html\">{Elvi}/content/1002.html</Content>");
                    x.Append("<Click Method=\"StorePage\">8f3b2a10-0000-4000-8000-000000000002</Click><Tag>html ad</Tag></Ad>");
                    x.Append(ElviRixExtraAd).Append("</Ads></AdsResponse>");
                    return Reply.Xml(x.ToString());
                case "/ad/show":
                case "/ad/click":
                    Count($"elvirix {r.Path[4..]} {r.F("AdId")}");
                    return Reply.Xml($"<Result Status=\"OK\" AdId=\"{WebUtility.HtmlEncode(r.F("AdId") ?? "")}\"/>");
                case "/content/1001.jpg":
                    return Reply.Jpeg(Jpeg.Grey(480, 80, 160));
                case "/content/1002.html":
                    return Reply.Html("<!DOCTYPE html><html><body style=\"margin:0\"><div style=\"width:480px;height:80px\">ElviRix 广告</div></body></html>");
            }
            if (r.Path.StartsWith("/landing/")) return Reply.Html(Page("广告", $"<p>{WebUtility.HtmlEncode(r.Path)}</p>"));
            return Reply.NotFound(r.Host + r.Path);
        }
    }
}
