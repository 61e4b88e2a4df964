/*
 * Drives the image details view. It keeps the list of items being browsed plus a current index,
 * and loads each item's picture in stages through three reusable BitmapImages. request() resets
 * state and starts the small and big downloads for the item stored under "item" in app state. The
 * thumbnail shows until the big image opens, and Source() later fetches the full original with
 * progress reporting. Next and Prev move the index, publish the new item, then call request().
 * RequestInfo fetches counts and tags and finishes on the UI thread in ComplateRequest, which
 * raises ComplateDetailEvent; RequestAd builds link entries from an item's clickto data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using DorreTor.api;
using System.Collections.ObjectModel;
using Microsoft.Phone.Shell;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.ctrls;
using DorreTor.scroll;

namespace DorreTor.data
{
    public class DetailsData : Face
    {
        /// <summary>
        /// Items being browsed; AddItem fills a fresh copy from app state, while InitList replaces
        /// it with the caller's list object.
        /// </summary>
        public IList<ApiItem> list;
        //AD
        public IList<AdData> Ad { get; set; }
        private int bar = 1;
        public DetailsData()
        {
            Ad = new List<AdData>();
            AddItem();
            // BackgroundCreation decodes off the UI thread; each image's ImageOpened handler
            // decides whether it becomes the displayed Image.
            thumb =new BitmapImage();
            thumb.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            thumb.ImageOpened += new EventHandler<RoutedEventArgs>(image_ImageOpened);

            original = new BitmapImage();
            original.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            original.ImageOpened += new EventHandler<RoutedEventArgs>(original_ImageOpened);

            source = new BitmapImage();
            source.CreateOptions = BitmapCreateOptions.BackgroundCreation;
            source.ImageOpened += new EventHandler<RoutedEventArgs>(source_ImageOpened);
            source.DownloadProgress += new EventHandler<DownloadProgressEventArgs>(source_DownloadProgress);

            nextthumb = new BitmapImage();
            nextthumb.CreateOptions = BitmapCreateOptions.BackgroundCreation;

            Tags = new ObservableCollection<TagItem>();
            // Kept as a typed delegate so Dispatcher.BeginInvoke can pass the parsed detail to
            // ComplateRequest.
            ComplateRequestDele = ComplateRequest;

            ImageEvent += DetailsData_ImageEvent;
        }

        public void AddItem()
        {
            list = new ObservableCollection<ApiItem>();
            // Copies the list stored under "list" in app state; a missing or empty entry leaves
            // the collection empty.
            var mList = App.Current.Get<IList<ApiItem>>("list");
            if (mList != null && mList.Count > 0)
            {
                foreach (var apiItem in mList)
                {
                    list.Add(apiItem);
                }
            }
        }

        public bool RequestAd(ApiItem item)
        {
            // Cleared first so entries from the previously shown item never carry over.
            Ad.Clear();
            //AD
            if (item.clickto != null)
            {
                foreach (var clicktos in item.clickto)
                {
                    if (clicktos.apps != null)
                    {
                        // The app title wins over the name when present; each clickto entry adds
                        // at most one app link, wp7_app taking precedence over wp7_store.
                        var name = string.IsNullOrEmpty(clicktos.apps.title) ? clicktos.apps.name : clicktos.apps.title;
                        if (!string.IsNullOrWhiteSpace(clicktos.apps.wp7_app))
                        {
                            Ad.Add(new AdData { Name = name, Analyze = clicktos.analyze, Key = "wp7_app", Link = clicktos.apps.wp7_app });
                        }
                        else if (!string.IsNullOrWhiteSpace(clicktos.apps.wp7_store))
                        {
                            Ad.Add(new AdData { Name = name, Analyze = clicktos.analyze, Key = "wp7_store", Link = clicktos.apps.wp7_store });
                        }
                    }
                    if (clicktos.urls != null)
                    {
                        // Every URL entry is added with its own key and the analyze value of the
                        // clickto entry it came from.
                        foreach (var urls in clicktos.urls)
                        {
                            Ad.Add(new AdData { Name = urls.name, Analyze = clicktos.analyze, Key = urls.key, Link = urls.link });
                        }
                    }
                }
            }
            // True when at least one entry was built, e.g. one app link plus two URLs gives three
            // entries and true.
            return Ad.Count > 0;
        }
        private bool vier;
        public bool Vier
        {
            get { return vier; }
            set
            {
                // Notifies only on an actual change, as OpenGrid does.
                if (vier != value)
                {
                    vier = value;
                    this.NotifyPropertyChanged(p => p.Vier);
                }
            }
        }

        private bool openGrid;
        public bool OpenGrid
        {
            get { return openGrid; }
            set
            {
                if (openGrid != value)
                {
                    openGrid = value;
                    this.NotifyPropertyChanged(p => p.OpenGrid);
                }
            }
        }

        public int Bar
        {
            get { return bar; }
            set
            {
                if (bar != value)
                {
                    bar = value;
                }
            }
        }

        //接受ImageEvent事件
        void DetailsData_ImageEvent(State state)
        {
            if (state == State.NP)
            {
                SetNNPP();
            }
        }

        public BitmapImage SaveSource
        {
            get { return source; }
        }


        public bool showProgress;
        public bool ShowProgress
        {
            set
            {
                showProgress = value;
                this.NotifyPropertyChanged(p => p.ShowProgress);
            }
            get { return showProgress; }
        }

        private int sourceProgress;

        public int SourceProgress
        {
            set
            {
                sourceProgress = value;
                this.NotifyPropertyChanged(p => p.SourceProgress);
                // IsIndeterminate is derived from the progress, so it is notified here too: 0
                // gives an indeterminate bar, 37 a determinate one.
                this.NotifyPropertyChanged(p => p.IsIndeterminate);
            }
            get { return sourceProgress; }
        }
        public bool IsIndeterminate
        {
            get
            {
                return sourceProgress == 0;
            }
        }

        void source_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            SourceProgress = e.Progress;
        }

        void source_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Progress completes and hides even if the user has moved on; the image is shown only
            // if the item it was requested for is still current.
            SourceProgress = 100;
            ShowProgress = false;
            if (sourceIndex == current)
            {
                Image = sender as BitmapImage;
            }
        }

        void image_ImageOpened(object sender, RoutedEventArgs e)
        {
            // The thumbnail is shown only while the big image has not opened yet, so a late
            // thumbnail cannot replace it.
            if (!showimage)
            {
                Image = sender as BitmapImage;
            }
        }

        bool showimage = false;
        void original_ImageOpened(object sender, RoutedEventArgs e)
        {
            // Marks the big image as shown and hides the tray indicator that request() turned on.
            showimage = true;
            Image = sender as BitmapImage;
            pi.IsVisible = false;
        }

        private bool busy2 = false;
        public bool Busy2
        {
            set
            {
                if (busy2 != value)
                {
                    busy2 = value;
                    this.NotifyPropertyChanged(p => p.Busy2);
                }

            }
            get { return busy2; }
        }

        //享元模式
        Microsoft.Phone.Shell.ProgressIndicator pi = new Microsoft.Phone.Shell.ProgressIndicator();
        /// <summary>
        /// Index of the item whose full image was last requested, -1 when none has been for the
        /// current item; compared with current when the image opens.
        /// </summary>
        int sourceIndex = -1;
        int current = -1;
        BitmapImage thumb;
        BitmapImage original;
        BitmapImage source;
        BitmapImage nextthumb; 
        public void SetNNPP()
        {
        }


        private void request()
        {
            // The HasInfo setter clears Info and Tags, so details of the previous item disappear.
            HasInfo = false;
            ShowProgress = false;
            // Reset so the next Source() call fetches the full image for this item.
            sourceIndex = -1;
            Image = null;

            // Reads the item from app state, so Next and Prev store it before calling here, and
            // InitList relies on the caller having stored it.
            var item = App.Current.Get<ApiItem>("item");
            Busy2 = false;
            showimage = false;
            thumb.UriSource = new Uri(item.image.small);
            original.UriSource = new Uri(item.image.big);

            // One indicator instance is reused and reattached to the system tray for every item.
            Microsoft.Phone.Shell.SystemTray.ProgressIndicator = pi;
            pi.IsIndeterminate = true;
            pi.IsVisible = true;
        }

        public void ShowRequest()
        {
            HasInfo = false;
        }

        public override void Source()
        {
            Source(false);
        }

        public void Source(bool already)
        {
            // Without already, the full image is fetched once per item; passing true forces a
            // reload.
            if (already || sourceIndex == -1)
            {
                SourceProgress = 0;
                var item = App.Current.Get<ApiItem>("item");
                // The dlview URL is requested once per distinct URL app-wide, tracked in
                // SourceIds, and its response is ignored.
                if (!App.Current.SourceIds.ContainsKey(item.dlview))
                {
                    App.Current.SourceIds[item.dlview] = 0;
                    HttpHelper.Request(item.dlview, null); 
                }
                // Tags the pending download with the current index so source_ImageOpened can drop
                // it after navigation.
                sourceIndex = current;
                source.UriSource = new Uri(item.image.original);
                UmengSDK.UmengAnalytics.onEvent("107", "放大");
            }
        }

        private bool Move(int step)
        {
            return false;
        }

        /// <summary>
        /// Throws when current is outside the list, e.g. after InitList with an item the list lacks
        /// (IndexOf gives -1); check HasNext and HasPrev before Next and Prev.
        /// </summary>
        public ApiItem Current { get { return list[current]; } }
        public bool HasNext { get { return current < list.Count - 1; } }
        public bool HasPrev { get { return current > 0; } }

        /// <summary>
        /// Shows item from items; Next and Prev step through the list, each showing its item.
        /// </summary>
        public void InitList(IList<ApiItem> items, ApiItem item)
        {
            list = items;
            current = items.IndexOf(item);
            request();
        }

        /// <summary>
        /// Order matters: the index moves first, Current is stored as "item", and only then does
        /// request() read it.
        /// </summary>
        public void Next() { current++; App.Current.Put("item", Current); request(); }
        public void Prev() { current--; App.Current.Put("item", Current); request(); }
        public void RequestInfo() { RequestInfo(Current); }

        public string NextUrl { get; set; }
        //请求  大量
        public void RequestNextData()
        {
            if (Busy) return;
            UmengSDK.UmengAnalytics.onEvent("107", "请求下页");
            if (!string.IsNullOrWhiteSpace(NextUrl))
            {
                Busy = true;
                HttpHelper.Request(NextUrl, (request, response, args) =>
                {
                    if (response != null)
                    {
                        var list = JsonTryParse.Parse<ApiList>(response);
                        if (list != null)
                            NextUrl = list.link.next;
                    }
                    // Only the next-page link is taken from the response; Busy is cleared on the
                    // dispatcher whether or not the request succeeded.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        Busy = false;
                    });
                });
            }
        }

        public IList<TagItem> Tags { get; set; }
        private string info;
        public string Info
        {
            set
            {
                info = value;
                this.NotifyPropertyChanged(p => p.Info);
            }
            get { return info; }
        }
        private string count;
        public string Count
        {
            set
            {
                count = value;
                this.NotifyPropertyChanged(p => p.Count);
            }
            get { return count; }
        }

        private bool hasInfo;
        /// <summary>
        /// Setting false clears Info and Tags; setting true changes only the flag.
        /// </summary>
        public bool HasInfo
        {
            get { return hasInfo; }
            set
            {
                hasInfo = value;
                if (!hasInfo)
                {
                    Info = "";
                    Tags.Clear();
                }
            }
        }

        //请求 详细信息
        public void RequestInfo(ApiItem item)
        {

            if (Busy) return;
            UmengSDK.UmengAnalytics.onEvent("107", "信息");

            // Writes the field, not the property, so the current Info and Tags stay until the
            // response arrives.
            hasInfo = false;
            if (!String.IsNullOrWhiteSpace(item.detail))
            {
                MyStatic.WaitState("",0);
                Busy = true;
                HttpHelper.Request(item.detail, (request, response, args) =>
                {
                    // Exactly one path clears Busy: ComplateRequest when a response arrives, the
                    // block below when it is null.
                    bool loadingFailed = true;
                    if (response != null)
                    {
                        var detail = JsonTryParse.Parse<ApiDetail>(response);
                        Deployment.Current.Dispatcher.BeginInvoke(ComplateRequestDele, detail);
                        loadingFailed = false;
                    }
                    if (loadingFailed)
                    {
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            Busy = false;
                        });
                    }
                });
            }
        }

        private ComplateRequestDelegate ComplateRequestDele;
        private delegate void ComplateRequestDelegate(ApiDetail detail);
        private void ComplateRequest(ApiDetail detail)
        {
            hasInfo = true;
            Busy = false;
            Info = String.Format("{0}:{1}", AppResource.DetailImgNum, detail.number);
            // Four label: value pairs joined by spaces with a trailing ": ", e.g. counts 5, 2, 0,
            // 1 give "<download>: 5 <lock>: 2 <puzzle>: 0 <share>: 1: ".
            Count = String.Format("{0} {1} {2} {3}: ", AppResource.BarDownload + ": " + detail.counts.down,
                AppResource.BarLock + ": " + detail.counts.loved,
                AppResource.Puzzle + ": " + detail.counts.puzzle,
                AppResource.OauthShare + ": " + detail.counts.share);

            // Tags are appended without clearing; request() clears them through HasInfo before
            // each new item.
            foreach (TagItem item in detail.tags)
            {
                Tags.Add(item);
            }
            // Listeners hear of completion only after Info, Count and Tags are set.
            if (mg != null) mg();
        }


        public delegate void ComplateDetailDelegate();
        private ComplateDetailDelegate mg;

        public event ComplateDetailDelegate ComplateDetailEvent
        {
            add { mg += value; }
            remove { mg -= value; }
        }
    }
}
