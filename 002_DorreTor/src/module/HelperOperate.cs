/*
 * Runs the actions behind the image-view application bar: upload to SkyDrive, favourite, puzzle,
 * detail page, download and share. Every action reads the current image from
 * App.Current.Get<ApiItem>("item"), so that entry must be set before a button is pressed.
 * ImageMainBar builds the bar, and its click handlers pick an action by comparing the sender's
 * Text with AppResource strings. The upload is a chain of async callbacks. UploadSkydrive loads
 * and re-encodes the image, LiveLogin reuses or gets a Live session kept in
 * App.Current.LiveSession, LiveFolder finds or creates the target folder, and LiveUpload sends the
 * bytes.
 */
using System;
using System.Windows;
using Microsoft.Phone.Shell;////SystemTray, ApplicationBar, ApplicationBarIconButton, 
using DorreTor.scroll;
using Microsoft.Xna.Framework.Media;////MediaLibrary
using System.Net;////WebClient
using DorreTor.oauth;
using System.Windows.Media.Imaging;////BitmapImage, BitmapImage
using Microsoft.Live;////LiveAuthClient, LiveConnectSessionStatus
using System.Collections.Generic;////List
using DorreTor.api;////ApiItem
using System.Linq;////Enumerable
using DorreTor.lang;////AppResource
using System.IO;////MemoryStream

namespace DorreTor.module
{
	public class HelperOperate
	{
        public HelperOperate()
        {
        }

        /// <summary>
        /// Loads the item's original image and passes it on as JPEG bytes. Only ImageOpened is
        /// handled, so the rest of the upload starts from that callback.
        /// </summary>
        public static void UploadSkydrive()
		{
			UmengSDK.UmengAnalytics.onEvent("107", "上传skydrive");
			BitmapImage bitmapImage = new BitmapImage();
			// None clears the default delayed creation, so the download starts when UriSource is
			// set, even though the bitmap is never shown.
			bitmapImage.CreateOptions = BitmapCreateOptions.None;
			bitmapImage.UriSource = new Uri(App.Current.Get<ApiItem>("item").image.original);
			bitmapImage.ImageOpened += delegate(object s1, RoutedEventArgs e1)
			{
				BitmapImage bitmapImage2 = s1 as BitmapImage;
				MediaLibrary mediaLibrary = new MediaLibrary();
				WriteableBitmap writeableBitmap = new WriteableBitmap(bitmapImage2);
				using (MemoryStream memoryStream = new MemoryStream())
				{
					// Re-encodes at the bitmap's full pixel size with orientation 0 and quality
					// 100.
					writeableBitmap.SaveJpeg(memoryStream, writeableBitmap.PixelWidth, writeableBitmap.PixelHeight, 0, 100);
					memoryStream.Seek(0L, SeekOrigin.Begin);
					// ToArray copies the buffer, so the bytes still exist after the stream is
					// disposed at the end of the using block.
					HelperOperate.LiveLogin(memoryStream.ToArray());
				}
			};
		}

		/// <summary>
		/// Reuses the stored session while it is valid, and otherwise signs in first. Both paths
		/// end in LiveFolder with the same bytes.
		/// </summary>
		private static void LiveLogin(byte[] buf)
		{
			SystemTray.Opacity = 0.9;
			// A session is reused only if it exists and its expiry, converted to local time, is
			// still later than DateTime.Now.
			if (App.Current.LiveSession == null || App.Current.LiveSession.Expires.ToLocalTime() <= DateTime.Now)
			{
				LiveAuthClient liveAuthClient = new LiveAuthClient("YOUR_LIVE_CLIENT_ID");
				liveAuthClient.LoginCompleted += delegate(object s, Microsoft.Live.LoginCompletedEventArgs e)
				{
					// The flow goes on only with no error and a Connected status. Any other
					// outcome shows the failure message and ends it.
					if (e.Error == null && e.Status == LiveConnectSessionStatus.Connected)
					{
						// The new session is stored before LiveFolder runs, because LiveFolder and
						// LiveUpload both read App.Current.LiveSession.
						App.Current.LiveSession = e.Session;
						HelperOperate.LiveFolder(buf);
						return;
					}
					Common.ShowMsg("上传失败", new double[0]);
				};
				// Asks for sign-in, write access to SkyDrive and offline access.
				liveAuthClient.LoginAsync(new List<string>
				{
					"wl.signin", 
					"wl.skydrive_update", 
					"wl.offline_access"
				});
				// Returning here keeps LiveFolder from running before LoginCompleted has a
				// session.
				return;
			}
			HelperOperate.LiveFolder(buf);
		}

		/// <summary>
		/// Lists the root of the user's SkyDrive and uploads into the "DorreTor HD" entry. If no
		/// entry has that name, it creates the folder first and uses the id the POST returns.
		/// </summary>
		private static void LiveFolder(byte[] buf)
		{
			LiveConnectClient client = new LiveConnectClient(App.Current.LiveSession);
			client.GetCompleted += delegate(object s, Microsoft.Live.LiveOperationCompletedEventArgs e)
			{
				if (e.Error == null)
				{
					// Looks for a top-level entry named exactly "DorreTor HD". If there are
					// duplicates, the first one wins. Each entry must carry a "name" key, or the
					// cast throws.
					object obj = (e.Result["data"] as IList<object>).FirstOrDefault((object o) => "DorreTor HD".Equals((o as IDictionary<string, object>)["name"]));
					if (obj == null)
					{
						LiveConnectClient liveConnectClient = new LiveConnectClient(App.Current.LiveSession);
						liveConnectClient.PostCompleted += delegate(object s2, Microsoft.Live.LiveOperationCompletedEventArgs e2)
						{
							if (e2.Error == null)
							{
								HelperOperate.LiveUpload((string)e2.Result["id"], buf);
								return;
							}
							Common.ShowMsg("上传失败", new double[0]);
						};
						Dictionary<string, object> dictionary = new Dictionary<string, object>();
						dictionary.Add("name", "DorreTor HD");
						// Posting a body with only a name to me/skydrive creates a folder at the
						// root. The reply's "id" becomes the upload target.
						liveConnectClient.PostAsync("me/skydrive", dictionary);
						return;
					}
					HelperOperate.LiveUpload((string)(obj as IDictionary<string, object>)["id"], buf);
					return;
				}
				// A failed listing shows the failure message, and nothing is created or uploaded.
				Common.ShowMsg("上传失败", new double[0]);
			};
			client.GetAsync("me/skydrive/files");
		}

		/// <summary>
		/// A null, empty or whitespace folder id skips the upload with no message.
		/// </summary>
		private static void LiveUpload(string folder, byte[] buf)
		{
			bool flag = !string.IsNullOrWhiteSpace(folder);
			if (flag)
			{
				LiveConnectClient client = new LiveConnectClient(App.Current.LiveSession);
				// The stream given as user state is closed here, after both success and failure.
				client.UploadCompleted += delegate(object s2, Microsoft.Live.LiveOperationCompletedEventArgs e2)
				{
					bool flag2 = e2.Error == null;
					if (flag2)
					{
						UmengSDK.UmengAnalytics.onEvent("107", "上传skydrive成功");
						Common.ShowMsg("上传成功", new double[0]);
					}
					else
					{
						UmengSDK.UmengAnalytics.onEvent("107", "上传skydrive失败");
						Common.ShowMsg("上传失败", new double[0]);
					}
					(e2.UserState as Stream).Close();
				};
				client.UploadProgressChanged += delegate(object s2, LiveUploadProgressChangedEventArgs e2)
				{
					// Shows one less than the reported percentage, so 100 shows as 99 and 0 shows
					// as -1.
					string text = string.Format(AppResource.DetailUploadPercent, e2.ProgressPercentage - 1);
					MyStatic.WaitState(text, 0.5);
				};
				MemoryStream memoryStream = new MemoryStream(buf);
				// The file is named after the item number plus ".jpg", and true overwrites a file
				// of the same name. The stream is also passed as user state so that
				// UploadCompleted can close it.
				client.UploadAsync(folder, App.Current.Get<ApiItem>("item").number + ".jpg", true, memoryStream, memoryStream);
			}
		}

		/// <summary>
		/// Button and menu texts double as dispatch keys in Bar_Click and MenuItem_Click, so
		/// changing one of these resource strings changes where a click goes. Any exception while
		/// building returns an empty bar instead.
		/// </summary>
		public static ApplicationBar ImageMainBar()
		{
			try
			{
				ApplicationBar applicationBar = new ApplicationBar();
				applicationBar.Opacity = 0.75;
                ApplicationBarIconButton item = new ApplicationBarIconButton(new Uri("/icon/picmore.png", UriKind.Relative)) { Text = AppResource.MainEtc };
                item.Click += new EventHandler(HelperOperate.Bar_Click);
				applicationBar.Buttons.Add(item);
                ApplicationBarIconButton item2 = new ApplicationBarIconButton(new Uri("/icon/love.png", UriKind.Relative)) { Text = AppResource.BarLove };
                item2.Click += new EventHandler(HelperOperate.Bar_Click);
				applicationBar.Buttons.Add(item2);
                ApplicationBarIconButton item3 = new ApplicationBarIconButton(new Uri("/icon/puzzle.png", UriKind.Relative)) { Text = AppResource.Puzzle };
                item3.Click += new EventHandler(HelperOperate.Bar_Click);
				applicationBar.Buttons.Add(item3);
                ApplicationBarIconButton item4 = new ApplicationBarIconButton(new Uri("/icon/down.png", UriKind.Relative)) { Text = AppResource.BarDownload };
                item4.Click += new EventHandler(HelperOperate.Bar_Click);
				applicationBar.Buttons.Add(item4);
                ApplicationBarMenuItem item5 = new ApplicationBarMenuItem(AppResource.MenuShare);
                item5.Click += new EventHandler(HelperOperate.MenuItem_Click);
				applicationBar.MenuItems.Add(item5);
                ApplicationBarMenuItem item6 = new ApplicationBarMenuItem(AppResource.DetailUploadToSkydrive);
                item6.Click += new EventHandler(HelperOperate.MenuItem_Click);
				applicationBar.MenuItems.Add(item6);
				return applicationBar;
			}
			catch
			{
			}
			return new ApplicationBar();
		}

		/// <summary>
		/// Without a valid login it only shows login tips. Otherwise it calls Fav, then sets the
		/// icon and text from love.status as read right after the call: true shows the cancel icon
		/// and text, false shows the love ones.
		/// </summary>
		public static void LoveImg(ApplicationBarIconButton bar)
		{
			UmengSDK.UmengAnalytics.onEvent("116", "浏览页中收藏");
			bool flag = !App.Current.oAuth.available();
			if (flag)
			{
				Common.ShowLoginTips(AppResource.BarLove, null);
			}
			else
			{
				ApiItem apiItem = App.Current.Get<ApiItem>("item");
				App.Current.oAuth.Fav(apiItem, null);
				bool status = apiItem.user.love.status;
				if (status)
				{
                    bar.IconUri = new Uri("/icon/love_cancel.png", UriKind.Relative);
					bar.Text = AppResource.Cancel;
				}
				else
				{
                    bar.IconUri = new Uri("/icon/love.png", UriKind.Relative);
					bar.Text = AppResource.BarLove;
				}
			}
		}

		/// <summary>
		/// Loads the item's big image and stores the bitmap under "img" before navigating to the
		/// puzzle page. Exceptions in loading or navigating are swallowed, so a failure does
		/// nothing.
		/// </summary>
		public static void Puzzle()
		{
			UmengSDK.UmengAnalytics.onEvent("115", "拼图游戏");
			try
			{
				BitmapImage bitmapImage = new BitmapImage();
				bitmapImage.CreateOptions = BitmapCreateOptions.None;
				bitmapImage.UriSource = new Uri(App.Current.Get<ApiItem>("item").image.big);
				bitmapImage.ImageOpened += delegate(object s1, RoutedEventArgs e1)
				{
					try
					{
						App.Current.Put("img", s1 as BitmapImage);
						Common.NaviToPage("/Puzzle.xaml");
					}
					catch
					{
					}
				};
			}
			catch
			{
			}
		}

		public static void MoreInfo()
		{
			Common.NaviToPage("/MoreDetailInfo.xaml");
		}

		/// <summary>
		/// The item is captured once, so the callback saves the image that was current when the
		/// download started. On error or cancel the wait state clears and the failure message
		/// shows.
		/// </summary>
		public static void DownloadImg()
		{
            MyStatic.WaitState("请稍候...", 0.5);
			ApiItem item = App.Current.Get<ApiItem>("item");
			WebClient webClient = new WebClient();
			webClient.OpenReadCompleted += delegate(object s1, OpenReadCompletedEventArgs e1)
			{
				if (e1.Error != null || e1.Cancelled)
				{
					MyStatic.Cancel();
					Common.ShowSaveMessage(false);
					return;
				}
				MediaLibrary mediaLibrary = new MediaLibrary();
				// The picture name is the hash code of the big-image URL as text.
				mediaLibrary.SavePicture(item.image.big.GetHashCode().ToString(), e1.Result);
                Common.ShowSaveMessage(true);
				// Requests the item's dlview URL and ignores the reply.
				HttpHelper.Request(item.dlview, delegate (HttpWebRequest request, string response, object[] obj)
				{
				}, new object[0]);
                MyStatic.Cancel();
			};
			webClient.OpenReadAsync(new Uri(item.image.big));
		}

		/// <summary>
		/// Without a valid login, it sets Choose to ShareLoginBack before it opens the login page.
		/// Otherwise it shares at once through JsonTryParse.ShareType.
		/// </summary>
		public static void ShareTo()
		{
			bool flag = !App.Current.oAuth.available();
			if (flag)
			{
				App.Current.oAuth.Choose = ChooseType.ShareLoginBack;
				Common.NaviToPage("/WebBrowserLogin.xaml?tag=login");
			}
			else
			{
				JsonTryParse.ShareType();
			}
		}

		/// <summary>
		/// A menu item whose text matches neither resource string does nothing.
		/// </summary>
		private static void MenuItem_Click(object sender, EventArgs e)
		{
			ApplicationBarMenuItem applicationBarMenuItem = sender as ApplicationBarMenuItem;
			bool flag = applicationBarMenuItem.Text == AppResource.MenuShare;
			if (flag)
			{
				HelperOperate.ShareTo();
			}
			else
			{
				bool flag2 = applicationBarMenuItem.Text == AppResource.DetailUploadToSkydrive;
				if (flag2)
				{
					HelperOperate.UploadSkydrive();
				}
			}
		}

		/// <summary>
		/// Dispatch compares the button's current Text. The love button, once labelled Cancel,
		/// still goes to LoveImg.
		/// </summary>
		private static void Bar_Click(object sender, EventArgs e)
		{
			ApplicationBarIconButton applicationBarIconButton = sender as ApplicationBarIconButton;
			bool flag = applicationBarIconButton.Text == AppResource.BarLove || applicationBarIconButton.Text == AppResource.Cancel;
			if (flag)
			{
				HelperOperate.LoveImg(applicationBarIconButton);
			}
			else
			{
				bool flag2 = applicationBarIconButton.Text == AppResource.Puzzle;
				if (flag2)
				{
					HelperOperate.Puzzle();
				}
				else
				{
					bool flag3 = applicationBarIconButton.Text == AppResource.MainEtc;
					if (flag3)
					{
						HelperOperate.MoreInfo();
					}
					else
					{
						// A button whose text matches none of these resource strings does nothing.
						bool flag4 = applicationBarIconButton.Text == AppResource.BarDownload;
						if (flag4)
						{
							HelperOperate.DownloadImg();
						}
					}
				}
			}
		}
    }
}
