/*
 * Backs the detail view of the item stored in App under "item": the constructor takes its big
 * image and its four counts. RequestInfo fetches the item's detail url, parses the JSON reply as
 * ApiDetail and hands it to the UI dispatcher. There ComplateRequest fills Info and Tags, then
 * raises ComplateDetailEvent. Busy, from the Face base, stops a second request from starting while
 * one is out. Setting HasInfo to false empties the shown info first.
 */
using System.Collections.Generic;
using DorreTor.api;
using DorreTor.ctrls;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.scroll;
using System.Net;
using System.Windows.Controls;
using System.Runtime.Serialization.Json;
using UmengSDK;
using System.IO;
using System.Text;
namespace DorreTor
{
    public class MorInfoData : Face
    {
        private delegate void ComplateRequestDelegate(ApiDetail detail);
        public delegate void ComplateDetailDelegate();
        private ComplateRequestDelegate ComplateRequestDele;
        public string VisImg { set; get; }
        public List<Loved> Loved { set; get; }
        public MorInfoData()
        {
            ComplateRequestDele = ComplateRequest;
            Loved = new List<Loved>();
            ApiItem item = App.Current.Get<ApiItem>("item");
            VisImg = item.image.big;
            // Each count becomes a Loved entry with an icon path; only the loved entry gets Vis 1,
            // the others 0.
            Loved.Add(new Loved { Count = item.counts.loved.ToString(), Title = "/icon/tags/love.png", Vis = 1 });  
            Loved.Add(new Loved { Count = item.counts.share.ToString(), Title = "/icon/tags/down.png", Vis = 0 });
            Loved.Add(new Loved { Count = item.counts.down.ToString(), Title = "/icon/tags/node.png", Vis = 0 });
            Loved.Add(new Loved { Count = item.counts.puzzle.ToString(), Title = "/icon/tags/puzzle.png", Vis = 0 });
        }
        //基本信息
        public IList<TagItem> Tags { get; set; }
        string info;
        bool hasInfo;
        public string Info
        {
            set
            {
                info = value;
                this.NotifyPropertyChanged(p => p.Info);
            }
            get
            {
                return info;
            }
        }
        public bool HasInfo
        {
            get
            {
                return hasInfo;
            }
            set
            {
                hasInfo = value;
                // Only false acts, emptying Info and Tags; true is just stored.
                if (!hasInfo)
                {
                    Info = "";
                    Tags.Clear();
                }
            }
        }
        /// <summary>
        /// Goes through HasInfo, so the earlier info and tags are cleared before the reply adds
        /// them again.
        /// </summary>
        public void RequestInfo(ApiItem item)
        {
            if (Busy) return;
            UmengAnalytics.onEvent("107", "信息");
            HasInfo = false;
            // With an empty or blank detail url no request is sent and Busy stays false, so the
            // info simply stays cleared.
            if (!string.IsNullOrWhiteSpace(item.detail))
            {
                MyStatic.WaitState(AppResource.Wait, 0);
                Busy = true;
                string url = item.detail;
                HttpHelper.Request(url, (HttpWebRequest request, string response, object[] args) =>
                {
                    bool all = true;
                    if (response != null)
                    {
                        using (Stream s = new MemoryStream(Encoding.UTF8.GetBytes(response)))
                        {
                            //json
                            DataContractJsonSerializer js = new DataContractJsonSerializer(typeof(ApiDetail));
                            ApiDetail detail = js.ReadObject(s) as ApiDetail;
                            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(
                                ComplateRequestDele, detail);
                            // Marks that ComplateRequest will clear Busy, so the fallback below is
                            // skipped.
                            all = false;
                        }
                    }
                    // Reached when response is null; Busy is still cleared on the dispatcher so a
                    // later request can run.
                    if (all)
                    {
                        System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Busy = false;
                        });
                    }
                });
            }
        }

        private void ComplateRequest(ApiDetail detail)
        {
            // Runs through the dispatcher. With detail.number 12, Info becomes the DetailImgNum
            // text, a colon and 12.
            hasInfo = true;
            Busy = false;
                    Info = string.Format("{0}:{1}", AppResource.DetailImgNum, detail.number);
                    foreach (var tag in detail.tags)
                    {
                        Tags.Add(tag);
                    }
                    if (ComplateDetailEvent != null)
                    {
                        // Raised after Tags is filled, so listeners see the full tag list.
                        ComplateDetailEvent();
                    }
        }

        public event ComplateDetailDelegate ComplateDetailEvent;
    }
}
