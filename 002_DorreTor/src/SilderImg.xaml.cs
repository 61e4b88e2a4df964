/*
 * Shows a swipeable viewer over the image list that SilderData copies from the app-wide store,
 * starting at the item stored under "Index", and rebuilds the application bar each time a slide
 * settles on a new item. InitAppBar picks among the ap1, ap2 and ap3 bar resources by the item's
 * enterable flag and status, and relabels the third icon button, whose text then selects the
 * action in the click handler. Button and menu clicks first turn the current item into an ApiItem
 * and store it under "item", which Love reads back. Preview mode lives in the shared Vier flag and
 * is left by a tap or the back key.
 */
using Coding4Fun.Toolkit.Controls;
using DorreTor.api;
using DorreTor.data;
using DorreTor.lang;
using DorreTor.module;
using DorreTor.oauth;
using DorreTor.scroll;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using UmengSDK;

namespace DorreTor
{
  public class SilderImg : PhoneApplicationPage
  {
    private RegisType type;
    private SilderData data;
    /// <summary>
    /// The item now on screen; replaced after each completed slide and read by every handler.
    /// </summary>
    private ImgState.ISte steItem;
    /// <summary>
    /// Holds the first ap1 menu item while it is off the bar for status 0 or 4 items, so a status 1
    /// item can put it back.
    /// </summary>
    private ApplicationBarMenuItem menu;
    private Popup popup;
    internal Storyboard sb1;
    internal Storyboard menuS;
    internal Storyboard menuS2;
    internal Storyboard hideBar;
    internal DoubleAnimation hideDA;
    internal ApplicationBar ap1;
    internal ApplicationBar ap2;
    internal ApplicationBar ap3;
    internal RadSlideView sliderView;
    internal Grid visGrid;
    internal SolidColorBrush nexe;
    internal Canvas canvas;
    internal TextBlock txtDate;
    internal TextBlock txtWeek;
    internal TextBlock txtTime;
    internal Canvas canvasE;
    internal TextBlock txtDateE;
    internal TextBlock txtWeekE;
    internal TextBlock txtTimeE;
    internal RadBusyIndicator radBusy;
    private bool _contentLoaded;

    /// <summary>
    /// Order matters: data must exist before its list is indexed, and the value under "Index" must
    /// lie within that list or the lookup throws.
    /// </summary>
    public SilderImg()
    {
      this.InitializeComponent();
      this.data = new SilderData();
      this.DataContext = this.data;
      this.steItem = this.data.list[App.Current.Get<int>("Index")];
      this.sliderView.SelectedItem = this.steItem;
    }

    /// <summary>
    /// Acts only on first arrival, so returning by back keeps the bar as it was. A "from" query key
    /// selects ap3, shown only for enterable items, and skips InitAppBar.
    /// </summary>
    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
      base.OnNavigatedTo(e);
      if (e.NavigationMode != NavigationMode.New)
        return;
      if (this.NavigationContext.QueryString.ContainsKey("from"))
      {
        this.ApplicationBar = (ApplicationBar) this.Resources["ap3"];
        if (!this.steItem.enterable)
        {
          this.ApplicationBar.IsVisible = false;
          return;
        }
        else
        {
          this.ApplicationBar.IsVisible = true;
          return;
        }
      }
      this.InitAppBar();
    }

    /// <summary>
    /// Runs after a swipe finishes, so the bar always matches the item now selected.
    /// </summary>
    private void sliderView_SlideAnimationCompleted(object sender, EventArgs e)
    {
      this.steItem = this.sliderView.SelectedItem as ImgState.ISte;
      this.InitAppBar();
    }

    /// <summary>
    /// Enterable items use ap1 and set Buttons[2] by status: 0 and 4 show the privacy action and
    /// the reject message, and 1 shows love or cancel. Non-enterable items hide the current bar for
    /// status 1, otherwise switch to ap2 and show the reject message.
    /// </summary>
    private void InitAppBar()
    {
      if (this.steItem.enterable)
      {
        this.ApplicationBar = (ApplicationBar) this.Resources["ap1"];
        this.ApplicationBar.IsVisible = true;
        switch (this.steItem.status)
        {
          case 0:
            // Status 0 and 4 take the first menu item out and keep it in this.menu so a later
            // status-1 item can put it back; while it is already out, nothing more is removed.
            if (this.menu == null || this.ApplicationBar.MenuItems.Contains(this.menu))
            {
              this.menu = this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
              this.ApplicationBar.MenuItems.Remove(this.menu);
            }
            ApplicationBarIconButton applicationBarIconButton1 = this.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            applicationBarIconButton1.Text = "设为私密";
            applicationBarIconButton1.IconUri = new Uri("/icon/privacy.png", UriKind.Relative);
            Common.ShowMsg(this.steItem.reject);
            break;
          case 4:
            if (this.menu == null || this.ApplicationBar.MenuItems.Contains(this.menu))
            {
              this.menu = this.ApplicationBar.MenuItems[0] as ApplicationBarMenuItem;
              this.ApplicationBar.MenuItems.Remove(this.menu);
            }
            ApplicationBarIconButton applicationBarIconButton2 = this.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            applicationBarIconButton2.Text = "设为私密";
            applicationBarIconButton2.IconUri = new Uri("/icon/privacy.png", UriKind.Relative);
            Common.ShowMsg(this.steItem.reject);
            break;
          // A count of 1 means the first menu item is currently out, so it goes back at index 0 to
          // restore the menu order.
          case 1:
            if (this.ApplicationBar.MenuItems.Count == 1 && this.menu != null)
              this.ApplicationBar.MenuItems.Insert(0, this.menu);
            this.ApplicationBar.IsVisible = true;
            ApplicationBarIconButton applicationBarIconButton3 = this.ApplicationBar.Buttons[2] as ApplicationBarIconButton;
            // Shows the undo action when the user's love status is already set.
            if (this.steItem.user.love.status)
            {
              applicationBarIconButton3.Text = AppResource.Cancel;
              applicationBarIconButton3.IconUri = new Uri("/icon/love_cancel.png", UriKind.Relative);
              break;
            }
            applicationBarIconButton3.Text = AppResource.BarLove;
            applicationBarIconButton3.IconUri = new Uri("/icon/love.png", UriKind.Relative);
            break;
          // Other statuses leave the bar untouched during preview; enterable is already true on
          // this branch, so otherwise the bar is shown.
          default:
            if (this.data.Vier)
            {
              break;
            }
            if (!this.steItem.enterable)
            {
              this.ApplicationBar.IsVisible = false;
              break;
            }
            this.ApplicationBar.IsVisible = true;
            break;
        }
      }
      else
      {
        // Status 1 hides whichever bar is current instead of switching to ap2.
        if (this.steItem.status == 1)
        {
          this.ApplicationBar.IsVisible = false;
          return;
        }
        this.ApplicationBar = (ApplicationBar) this.Resources["ap2"];
        this.ApplicationBar.IsVisible = true;
        Common.ShowMsg(this.steItem.reject);
      }
    }

    /// <summary>
    /// Downloads the original-size image asynchronously and saves it to the media library; the
    /// caller starts the busy indicator, and the callback stops it whatever the outcome.
    /// </summary>
    private void DowloadImg(ApiItem item)
    {
      try
      {
        MediaLibrary library = new MediaLibrary();
        WebClient webClient = new WebClient();
        webClient.OpenReadCompleted += (OpenReadCompletedEventHandler) ((s1, e1) =>
        {
          this.radBusy.IsRunning = false;
          // A failed or cancelled download is reported as not saved; e1.Result is read only on
          // success.
          if (e1.Error != null || e1.Cancelled)
          {
            Common.ShowSaveMessage(false);
            return;
          }
          using (Stream stream = e1.Result)
          {
            if (stream.Length != 0L)
            {
              // The saved picture is named after the hash code of item.image.big.
              library.SavePicture(item.image.big.GetHashCode().ToString(), stream);
              UmengAnalytics.onEvent("107", "下载");
              Common.ShowSaveMessage(true);
              // After a successful save, the dlview URL is requested and its response ignored.
              HttpHelper.Request(item.dlview, (HttpHelper.ComplateDelegate) ((request, response, obj) =>
              {
              }), new object[0]);
            }
            else
              Common.ShowSaveMessage(false);
          }
        });
        // Exceptions while setting up the request are caught and dropped without a message.
        webClient.OpenReadAsync(new Uri(item.image.original, UriKind.Absolute));
      }
      catch
      {
      }
    }

    /// <summary>
    /// Without a valid login, records LoveLoginBack as the pending action and shows the login tips;
    /// otherwise favourites the ApiItem that the click handler stored under "item".
    /// </summary>
    private void Love()
    {
      if (!App.Current.oAuth.available())
      {
        App.Current.oAuth.Choose = ChooseType.LoveLoginBack;
        Common.ShowLoginTips(AppResource.BarLove, this.ApplicationBar);
      }
      else
        App.Current.oAuth.Fav(App.Current.Get<ApiItem>("item"), this.ApplicationBar);
    }

    /// <summary>
    /// Copies the fields that ISte and ApiItem share into a new ApiItem; status, share_id,
    /// image_id, reject and the remove and vip_cloud URLs are not carried over.
    /// </summary>
    private ApiItem GetApiItem(ImgState.ISte ste)
    {
      return new ApiItem()
      {
        author = ste.author,
        clickto = ste.clickto,
        contact = ste.contact,
        counts = ste.counts,
        detail = ste.detail,
        dlview = ste.dlview,
        echo_message = ste.echo_message,
        enterable = ste.enterable,
        group_id = ste.group_id,
        image = ste.image,
        key = ste.key,
        Colors = ste.Colors,
        number = ste.number,
        share = ste.share,
        user = ste.user
      };
    }

    /// <summary>
    /// Asks for login first; the share itself runs only with a valid login.
    /// </summary>
    private void Share()
    {
      if (!App.Current.oAuth.available())
      {
        Common.ShowLoginTips(AppResource.EtcShare, (ApplicationBar) null);
      }
      else
      {
        JsonTryParse.ShareType();
      }
    }

    /// <summary>
    /// Enters preview: sets Vier, hides the bar and starts sb1, then fills a clock overlay chosen
    /// by UI culture.
    /// </summary>
    private void ViewImg()
    {
      UmengAnalytics.onEvent("107", "锁屏预览");
      this.data.Vier = true;
      this.ApplicationBar.IsVisible = false;
      this.sb1.Begin();
      try
      {
        // Any UI culture whose name lacks "zh-" uses the English canvas.
        if (CultureInfo.CurrentUICulture.Name.ToLower().IndexOf("zh-") == -1)
        {
          this.canvasE.Visibility = Visibility.Visible;
          this.txtWeekE.Text = DateTime.Now.DayOfWeek.ToString();
          string str = DateTime.Now.Day.ToString();
          // The day is zero-padded, so on the 5th str is "5" and becomes "05"; GetMouth gets the
          // month number.
          this.txtDateE.Text = MyStatic.GetMouth(System.Convert.ToInt32(DateTime.Now.Month.ToString())) + " " + (str.Length == 1 ? "0" + str.ToString() : str.ToString());
          // Keeps the part before the first space, so "3:07 PM" gives "3:07".
          this.txtTimeE.Text = DateTime.Now.ToShortTimeString().Split(' ')[0];
        }
        else
        {
          this.canvas.Visibility = Visibility.Visible;
          // DayOfWeek converts to 0 for Sunday, which matches index 0 of DayNames.
          this.txtWeek.Text = CultureInfo.CurrentUICulture.DateTimeFormat.DayNames[System.Convert.ToInt32(DateTime.Now.DayOfWeek)];
          // Substring(5) drops the first five characters of the converted short date; a shorter
          // result throws and lands in the catch.
          this.txtDate.Text = DorreTor.data.Convert.Instance.ConvertMethod(DateTime.Now.ToShortDateString()).Substring(5);
          // When a marker is separated from the time by a space, the second piece is taken; a
          // single piece is used whole.
          string[] strArray = DateTime.Now.ToShortTimeString().Split(' ');
          if (strArray.Length == 1)
            this.txtTime.Text = strArray[0];
          else
            this.txtTime.Text = strArray[1];
        }
      }
      catch
      {
        // Any failure fills both canvases with fixed sample text.
        this.txtWeek.Text = "星期一";
        this.txtDate.Text = "八月十六日";
        this.txtTime.Text = "10:11";
        this.txtWeekE.Text = "Wednesday";
        this.txtDateE.Text = "August 15";
        this.txtTimeE.Text = "10:58";
      }
    }

    /// <summary>
    /// Loads the original image in the background; only once it opens is the bitmap stored under
    /// "img" and the puzzle page opened, so an image that never opens leads nowhere.
    /// </summary>
    private void PlayerGame(ApiItem item)
    {
      UmengAnalytics.onEvent("115", "拼图游戏");
      try
      {
        BitmapImage bitmapImage = new BitmapImage() { UriSource = new Uri(item.image.original, UriKind.Absolute), CreateOptions = BitmapCreateOptions.BackgroundCreation };
        bitmapImage.ImageOpened += (EventHandler<RoutedEventArgs>) ((s1, e1) =>
        {
          try
          {
            App.Current.Put("img", s1 as BitmapImage);
            Common.NaviToPage("/Puzzle.xaml");
          }
          catch
          {
          }
        });
      }
      catch
      {
      }
    }

    /// <summary>
    /// Back first leaves preview mode, then closes an open popup; each case cancels the navigation,
    /// and both can happen on one press.
    /// </summary>
    protected override void OnBackKeyPress(CancelEventArgs e)
    {
      base.OnBackKeyPress(e);
      if (this.data.Vier)
      {
        this.data.Vier = false;
        this.ApplicationBar.IsVisible = true;
        e.Cancel = true;
      }
      if (this.popup == null || !this.popup.IsOpen)
        return;
      this.popup.IsOpen = false;
      this.popup = (Popup) null;
      e.Cancel = true;
    }

    /// <summary>
    /// Dispatch goes by the button's visible Text, so labels set in InitAppBar and the XAML must
    /// match these literals exactly. The current item is stored under "item" before any case runs,
    /// and every exception inside is swallowed.
    /// </summary>
    private void ApplicationBarIconButton_Click(object sender, EventArgs e)
    {
      try
      {
        ApplicationBarIconButton applicationBarIconButton = sender as ApplicationBarIconButton;
        ApiItem apiItem = this.GetApiItem(this.steItem);
        App.Current.Put("item", apiItem);
        string text1;
        switch ((text1 = applicationBarIconButton.Text) ?? string.Empty)
        {
          case "更多":
            Common.NaviToPage("/MoreDetailInfo.xaml");
            break;
          case "预览":
            this.ViewImg();
            break;
          case "拼图":
            this.PlayerGame(apiItem);
            break;
          case "收藏":
          case "取消":
            this.Love();
            break;
          case "下载":
            this.radBusy.IsRunning = true;
            this.radBusy.Content = AppResource.DetailDownloading;
            this.DowloadImg(apiItem);
            break;
          case "设为私密":
            // VIP users post the share_id to the item's vip_cloud URL; others are asked whether to
            // buy and, on OK, sent to the VIP page.
            if (App.Current.oAuth.oAuth.is_vip)
            {
              Dictionary<string, string> parameters1 = new Dictionary<string, string>();
              parameters1.Add("share_id", this.steItem.share_id);
              HttpPost httpPost1 = new HttpPost();
              httpPost1.BackJson += (PostBackJson) (backJson =>
              {
                ApiResult apiResult1 = JsonTryParse.Parse<ApiResult>(backJson);
                if (apiResult1 != null && apiResult1.state == 0)
                  Common.ShowMsg("已经添加到私有相册中");
                else if (apiResult1 != null)
                  Common.ShowMsg(apiResult1.info);
              });
              httpPost1.PostUrl(this.steItem.vip_cloud, parameters1);
              break;
            }
            if (MessageBox.Show("此功能为付费会员功能，购买后才能使用，是否购买？", "提示", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
              break;
            Common.NaviToPage("/vip_page.xaml");
            break;
          case "删除":
            string url1 = string.Empty;
            Dictionary<string, string> parameters2 = new Dictionary<string, string>();
            // Status -1 items are removed through the API root's upload remove URL by image_id;
            // all others through their own remove URL by share_id.
            if (this.steItem.status == -1)
            {
              url1 = App.Current.ApiRoot.user.cloud.album.upload.remove;
              parameters2.Add("image_id", this.steItem.image_id);
            }
            else
            {
              url1 = this.steItem.remove;
              parameters2.Add("share_id", this.steItem.share_id);
            }
            HttpPost httpPost2 = new HttpPost();
            httpPost2.BackJson += (PostBackJson) (json =>
            {
              ApiResult apiResult = JsonTryParse.Parse<ApiResult>(json);
              // As in the private-album callback, a null parse result shows nothing.
              if (apiResult != null && apiResult.state == 0)
              {
                // On success the "New" flag is set through the dispatcher before the message
                // shows.
                this.Dispatcher.BeginInvoke((Action) (() => App.Current.Put("New", true)));
                Common.ShowMsg("删除成功");
              }
              else if (apiResult != null)
                Common.ShowMsg(apiResult.info);
            });
            httpPost2.PostUrl(url1, parameters2);
            break;
          case "上传到skydrive":
            HelperOperate.UploadSkydrive();
            break;
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Menu items are also matched by Text; a null text or an unmatched label does nothing.
    /// </summary>
    private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
    {
      try
      {
        ApplicationBarMenuItem applicationBarMenuItem = sender as ApplicationBarMenuItem;
        ApiItem apiItem = this.GetApiItem(this.steItem);
        App.Current.Put("item", apiItem);
        string text;
        if ((text = applicationBarMenuItem.Text) != null)
        {
          switch (text)
          {
            case "分享":
              this.Share();
              break;
            case "上传到skydrive":
              HelperOperate.UploadSkydrive();
              break;
          }
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Any tap on the slide view leaves preview and shows the bar, even outside preview.
    /// </summary>
    private void sliderView_Tap(object sender, System.Windows.Input.GestureEventArgs e)
    {
      this.data.Vier = false;
      this.ApplicationBar.IsVisible = true;
    }

    /// <summary>
    /// Loads the page XAML once, guarded by _contentLoaded, then binds each named element to its
    /// field; a name missing from the XAML leaves its field null.
    /// </summary>
    [System.Diagnostics.DebuggerNonUserCode]
    public void InitializeComponent()
    {
      if (this._contentLoaded)
        return;
      this._contentLoaded = true;
      Application.LoadComponent(this, new Uri("/DorreTor;component/pages/SilderImg.xaml", UriKind.Relative));
      this.sb1 = (Storyboard) this.FindName("sb1");
      this.menuS = (Storyboard) this.FindName("menuS");
      this.menuS2 = (Storyboard) this.FindName("menuS2");
      this.hideBar = (Storyboard) this.FindName("hideBar");
      this.hideDA = (DoubleAnimation) this.FindName("hideDA");
      this.ap1 = (ApplicationBar) this.FindName("ap1");
      this.ap2 = (ApplicationBar) this.FindName("ap2");
      this.ap3 = (ApplicationBar) this.FindName("ap3");
      this.sliderView = (RadSlideView) this.FindName("sliderView");
      this.visGrid = (Grid) this.FindName("visGrid");
      this.nexe = (SolidColorBrush) this.FindName("nexe");
      this.canvas = (Canvas) this.FindName("canvas");
      this.txtDate = (TextBlock) this.FindName("txtDate");
      this.txtWeek = (TextBlock) this.FindName("txtWeek");
      this.txtTime = (TextBlock) this.FindName("txtTime");
      this.canvasE = (Canvas) this.FindName("canvasE");
      this.txtDateE = (TextBlock) this.FindName("txtDateE");
      this.txtWeekE = (TextBlock) this.FindName("txtWeekE");
      this.txtTimeE = (TextBlock) this.FindName("txtTimeE");
      this.radBusy = (RadBusyIndicator) this.FindName("radBusy");
    }
  }
}
