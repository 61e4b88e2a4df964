/*
 * Keeps five paged lists of items for a user, one for each GenType (Love, Down, Share, Puzzle,
 * Tag), each with its own next-page url. Each Request method fetches a url, either as a POST with
 * all=1 or as a plain request depending on the SwalSwitch setting, and passes the response body to
 * LoveMethod with its GenType. LoveMethod parses the body on the UI thread, appends the items to
 * the matching list and stores the next link. It raises urlEmpty when that list has no further
 * page. Callers page through a list by passing the matching stored url back to its Request method.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DorreTor.api;
using DorreTor.module;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using DorreTor.oauth;

namespace DorreTor.data
{
    public class UserGenData
    {
        /// <summary>
        /// Carries the GenType whose url ran out, so one handler can serve all five lists.
        /// </summary>
        public delegate void UrlEmpty(GenType type);
        /// <summary>
        /// Url为空
        /// </summary>
        public event UrlEmpty urlEmpty;

        /// <summary>
        /// ObservableCollections created in the constructor; this class only appends to them.
        /// </summary>
        public IList<ApiItem> LoveData { get; set; }
        public IList<ApiItem> DownData { get; set; }
        public IList<ApiItem> ShareData { get; set; }
        public IList<ApiItem> PuzzleData { get; set; }
        public IList<ApiItem> TagData { get; set; }

        /// <summary>
        /// Next-page urls that LoveMethod sets from each response's link.next; they become null
        /// after the last page.
        /// </summary>
        public string Love_Url { get; set; }
        public string Down_Url { get; set; }
        public string Share_Url { get; set; }
        public string Puzzle_Url { get; set; }
        public string Tags_Url { get; set; }

        /// <summary>
        /// Set only in the Love case, where it gets the same value as Love_Url.
        /// </summary>
        public string nextUrl { get; set; }

        public UserGenData()
        {
            LoveData = new ObservableCollection<ApiItem>();
            DownData = new ObservableCollection<ApiItem>();
            ShareData = new ObservableCollection<ApiItem>();
            PuzzleData = new ObservableCollection<ApiItem>();
            TagData = new ObservableCollection<ApiItem>();
        }

        /// <summary>
        /// 解析Love的Json数据
        /// </summary>
        /// <param name="response"></param>
        /// <param name="te">Love</param>
        public void LoveMethod(string response, GenType te)
        {
            // Parsing and list updates run on the UI dispatcher because the lists are bound to the
            // UI, while the responses arrive from network callbacks. A body that fails to parse
            // (love is null) changes nothing, and exceptions raised inside are swallowed.
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    ApiLove love = JsonTryParse.Parse<ApiLove>(response);
                    if (love != null)
                    {
                        // All five types share the ApiLove shape; te only chooses which url, which
                        // list and which urlEmpty argument are used. Any other GenType value is
                        // ignored.
                        switch (te)
                        {
                            case GenType.Love:
                                // A missing link leaves no next page, so Love_Url is cleared.
                                nextUrl = Love_Url = (love.link != null) ? love.link.next : null;
                                // A page with no data still updates the url, so an empty last page
                                // still raises urlEmpty.
                                if ((love.data != null) && (love.data.Count > 0))
                                {
                                    foreach (var item in love.data)
                                    {
                                        LoveData.Add(item);
                                    }
                                }
                                // Raised after the items are appended, so a handler sees the whole
                                // list.
                                if (string.IsNullOrEmpty(Love_Url) && urlEmpty != null)
                                {
                                    urlEmpty(GenType.Love);
                                }
                                break;
                            case GenType.Down:

                                // A missing next link clears Down_Url, so urlEmpty fires on the
                                // last page.
                                if (love.link != null && love.link.next != null)
                                {
                                    Down_Url = love.link.next;
                                }
                                else
                                {
                                    Down_Url = null;
                                }
                                // Items are appended even on the last page, before urlEmpty fires
                                // below.
                                if ((love.data != null) && (love.data.Count > 0))
                                {
                                    foreach (var item in love.data)
                                    {
                                        DownData.Add(item);
                                    }
                                }

                                if (string.IsNullOrEmpty(Down_Url) && urlEmpty != null)
                                {
                                    urlEmpty(GenType.Down);
                                }
                                break;
                            // Same steps as Down, applied to Puzzle_Url and PuzzleData.
                            case GenType.Puzzle:
                                if (love.link != null && love.link.next != null)
                                {
                                    Puzzle_Url = love.link.next;
                                }
                                else
                                {
                                    Puzzle_Url = null;
                                }
                                if ((love.data != null) && (love.data.Count > 0))
                                {
                                    foreach (var item in love.data)
                                    {
                                        PuzzleData.Add(item);
                                    }
                                }
                                if (string.IsNullOrEmpty(Puzzle_Url) && urlEmpty != null)
                                {
                                    urlEmpty(GenType.Puzzle);
                                }
                                break;
                            // Same steps as Down, applied to Share_Url and ShareData.
                            case GenType.Share:
                                if (love.link != null && love.link.next != null)
                                {
                                    Share_Url = love.link.next;
                                }
                                else
                                {
                                    Share_Url = null;
                                }
                                if ((love.data != null) && (love.data.Count > 0))
                                {
                                    foreach (var item in love.data)
                                    {
                                        ShareData.Add(item);
                                    }
                                }
                                if (string.IsNullOrEmpty(Share_Url) && urlEmpty != null)
                                {
                                    urlEmpty(GenType.Share);
                                }
                                break;
                            // Same steps as Down, applied to Tags_Url and this class's TagData
                            // list of ApiItem.
                            case GenType.Tag:
                                if (love.link != null && love.link.next != null)
                                {
                                    Tags_Url = love.link.next;
                                }
                                else
                                {
                                    Tags_Url = null;
                                }
                                if ((love.data != null) && (love.data.Count > 0))
                                {
                                    foreach (var item in love.data)
                                    {
                                        TagData.Add(item);
                                    }
                                }
                                if (string.IsNullOrEmpty(Tags_Url) && urlEmpty != null)
                                {
                                    urlEmpty(GenType.Tag);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                catch
                {

                }
            }));
        }


        /// <summary>
        /// An empty url, which is what the stored url becomes after the last page, makes the call
        /// return at once.
        /// </summary>
        public void RequestLove(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            // SwalSwitch defaults to true when unset, which selects the plain request; only an
            // explicit false switches to the POST.
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {
                // all=1 is the only form field the POST sends.
                IDictionary<string, string> items = new Dictionary<string, string>();
                items.Add("all", "1");
                // Each call creates its own HttpPost, so its BackJson handler is attached once and
                // serves only this request.
                HttpPost post = new HttpPost();
                post.BackJson += (response) =>
                {
                    LoveMethod(response, GenType.Love);
                };
                post.PostUrl(url, items);
            }
            else
            {
                // The extra argument is an empty array. Callbacks with a null request are skipped,
                // and exceptions from the hand-off to LoveMethod are swallowed.
                HttpHelper.Request(url, (request, response, args) =>
                {
                    {
                        try
                        {
                            if (request != null)
                            {
                                LoveMethod(response, GenType.Love);
                            }
                        }
                        catch
                        {

                        }
                    }
                }, new object[0]);
            }
        }

        /// <summary>
        /// 下载m
        /// </summary>
        /// <param name="url"></param>
        public void RequestDown(string url)
        {
            // Same flow as RequestLove, with the results going to DownData and Down_Url.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {
                IDictionary<string, string> items = new Dictionary<string, string>();
                items.Add("all", "1");
                HttpPost post = new HttpPost();
                post.BackJson += (response) =>
                {
                    LoveMethod(response, GenType.Down);
                };
                post.PostUrl(url, items);
            }
            else
            {
                HttpHelper.Request(url, (request, response, args) =>
                {
                    {

                        try
                        {
                            if (request != null)
                            {
                                LoveMethod(response, GenType.Down);
                            }
                        }
                        catch
                        {

                        }
                    }
                }, new object[0]);
            }

        }

        /// <summary>
        /// share
        /// </summary>
        /// <param name="url"></param>
        public void RequestShare(string url)
        {
            // Same flow as RequestLove, with the results going to ShareData and Share_Url.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {
                IDictionary<string, string> items = new Dictionary<string, string>();
                items.Add("all", "1");
                HttpPost post = new HttpPost();
                post.BackJson += (response) =>
                {
                    LoveMethod(response, GenType.Share);
                };
                post.PostUrl(url, items);
            }
            else
            {

                HttpHelper.Request(url, (request, response, args) =>
                {
                    {

                        try
                        {
                            if (request != null)
                            {
                                LoveMethod(response, GenType.Share);
                            }
                        }
                        catch
                        {

                        }
                    }
                }, new object[0]);
            }
        }

        /// <summary>
        /// Same flow as RequestLove, with the results going to PuzzleData and Puzzle_Url; an empty
        /// url returns at once.
        /// </summary>
        public void RequestPuzzle(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {
                IDictionary<string, string> items = new Dictionary<string, string>();
                items.Add("all", "1");
                HttpPost post = new HttpPost();
                post.BackJson += (response) =>
                {
                    LoveMethod(response, GenType.Puzzle);
                };
                post.PostUrl(url, items);
            }
            else
            {
                HttpHelper.Request(url, (request, response, args) =>
                {
                    {

                        try
                        {
                            if (request != null)
                            {
                                LoveMethod(response, GenType.Puzzle);
                            }
                        }
                        catch
                        {

                        }
                    }
                }, new object[0]);
            }
        }

        /// <summary>
        /// Same flow as RequestLove, with the results going to this class's TagData and Tags_Url;
        /// an empty url returns at once.
        /// </summary>
        public void RequestTags(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
            {
                IDictionary<string, string> items = new Dictionary<string, string>();
                items.Add("all", "1");
                HttpPost post = new HttpPost();
                post.BackJson += (response) =>
                {
                    LoveMethod(response, GenType.Tag);
                };
                post.PostUrl(url, items);
            }
            else
            {
                HttpHelper.Request(url, (request, response, args) =>
                {
                    {

                        try
                        {
                            if (request != null)
                            {
                                LoveMethod(response, GenType.Tag);
                            }
                        }
                        catch
                        {

                        }
                    }
                }, new object[0]);
            }

        }
    }
}
