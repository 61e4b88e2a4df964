/*
 * A view model for one request's chat thread, with posts and a strip of top users' faces in one
 * list. The constructor loads the first page, and LoveScrollCommand appends later pages when not
 * busy. request parses each reply as ApiRequestImgChat and records its api as sendUrl. It then
 * moves Url to the next page and updates rData on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using DorreTor.api;
using DorreTor.ctrls;
using DorreTor.data;
using DorreTor.module;
using System.Windows.Controls;
using ScrollViewerMonitor;

namespace DorreTor
{
    /// <summary>
    /// 机情墙 聊天脑残数据
    /// </summary>
    public class RequestImgDataChat : NotifyBaseClass
    {
        public delegate void Comput();

        public event Comput _Comput;

        /// <summary>
        /// Typed as object because it holds both the post entries and a FaceListControl.
        /// </summary>
        public IList<object> rData { get; set; }

        public DelegateCommand LoveScrollCommand { get; set; }

        /// <summary>
        /// The address for the next page. After a non-empty reply it becomes link.next, or api when
        /// there is no next link.
        /// </summary>
        public string Url { get; set; }

        public string sendUrl { get; set; }

        public RequestImgDataChat(string postUrl)
        {
            rData = new ObservableCollection<object>();
            Url = postUrl;
            // The first load starts before LoveScrollCommand is assigned.
            request(Url, true);
            LoveScrollCommand = new DelegateCommand((obj) =>
            {
                // The Busy guard keeps page loads from overlapping.
                if (Busy)
                {
                    return;
                }
                // A blank Url means there is nothing to load, so scrolling does nothing.
                if (string.IsNullOrWhiteSpace(Url))
                    return;
                request(Url, false);
            });
        }

        /// <summary>
        /// b true replaces the list from the first page; false appends the next page. Busy is
        /// cleared once the response has been handled, whether or not data arrived.
        /// </summary>
        public void request(string url, bool b)
        {
            Busy = true;
            HttpHelper.Request(url, (request, response, arg) =>
            {
                if (response != null)
                {
                    ApiRequestImgChat its = JsonTryParse.Parse<ApiRequestImgChat>(response);
                    // sendUrl is refreshed from every parsed reply, even one with no posts.
                    if (its != null)
                        sendUrl = its.api;
                    if (its != null && its.data != null && its.data.Count > 0)
                    {
                        // With no next link, Url stays at api, so the next scroll load requests
                        // that address again.
                        Url = its.api;
                        if (its.link != null && its.link.next != null)
                        {
                            Url = its.link.next;//有分页请求下一个
                        }
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            try
                            {
                                #region b
                                if (b)
                                {
                                    if (rData != null && rData.Count > 0)
                                    {
                                        rData.Clear();
                                    }
                                    // With tops, for example posts [a, b, c] and two tops, rData
                                    // becomes a, a strip of two 80x80 faces, b, c. Removing a
                                    // afterwards keeps it from being listed twice.
                                    if (its.tops != null && its.tops.Length > 0)
                                    {
                                        rData.Add(its.data[0]);
                                        FaceListControl top = new FaceListControl();
                                        foreach (var item in its.tops)
                                        {
                                            Image img = new Image();
                                            img.Margin = new Thickness(5);
                                            img.Width = 80;
                                            img.Height = 80;
                                            // A face that is not an absolute URI throws here. The
                                            // catch below keeps the items added so far and Busy is
                                            // still cleared.
                                            img.Source = new BitmapImage(new Uri(item.face));
                                            top.wPanel.Children.Add(img);
                                        }
                                        rData.Add(top);
                                        its.data.RemoveAt(0);
                                    }
                                    foreach (var item in its.data)
                                    {
                                        rData.Add(item);
                                    }
                                }
                                else
                                {
                                    // Appends the page in place when b is false.
                                    foreach (var item in its.data)
                                    {
                                        rData.Add(item);
                                    }
                                }
                                #endregion

                            }
                            catch
                            {
                            }
                            // Sits after the catch, so Busy is cleared even when building the list
                            // failed.
                            Busy = false;
                        });
                    }
                    else
                    {
                        // A reply with no posts changes nothing except clearing Busy.
                        Deployment.Current.Dispatcher.BeginInvoke(() => Busy = false);
                    }
                }
                else
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() => Busy = false);
                }
            });
        }
    }
}
