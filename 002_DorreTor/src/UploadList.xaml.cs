/*
 * UploadList is the page listing one album's uploads. It reads the album from the app store key
 * "tagItem" and binds a UlData to the page. It loads the first page on new navigation and reloads
 * on Back when the "New" flag is set. The list's data requests fetch NextUrl, and tapping an item
 * hands the whole list to the slide viewer. The app bar does three things: it picks a photo and
 * routes it by format and size, it deletes the album, and it toggles a multi-select mode for
 * deleting items. That mode swaps the app bar button in slot 1.
 */
using System.Linq;
using System.Windows;
using DorreTor.api;
using DorreTor.module;
using DorreTor.oauth;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System;
using System.ComponentModel;
using DorreTor.data;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;
using System.IO;
using System.Windows.Resources;
using System.Windows.Threading;

namespace DorreTor
{
	public partial class UploadList : PhoneApplicationPage
	{
		UlData data;
		/// <summary>
		/// If cate is null, no first page is requested on new navigation.
		/// </summary>
		api.ApiUploadCate.Items cate;

		/// <summary>
		/// These hold the app bar buttons that start at indexes 1 and 2. Slot 1 shows bar1 normally
		/// and bar2 while check mode is on.
		/// </summary>
		IApplicationBarIconButton bar1, bar2;

		public UploadList()
		{
			InitializeComponent();

			cate = App.Current.Get<api.ApiUploadCate.Items>("tagItem");

			data = new UlData();
			data.empty += new UlData.Emuty(data_empty);
			DataContext = data;


			InitBar();
		}

		void InitBar()
		{
			try
			{
				// Both buttons are captured before index 2 is removed, so only bar1 shows at
				// first. Any failure here, such as too few buttons, is swallowed.
				bar1 = ApplicationBar.Buttons[1] as ApplicationBarIconButton;
				bar2 = ApplicationBar.Buttons[2] as ApplicationBarIconButton;
				ApplicationBar.Buttons.RemoveAt(2);
			}
			catch { }
		}

		public DataTemplate GetTemplate(string msg)
		{
			// msg goes as-is into the Text attribute of the XAML, so it has to be valid attribute
			// text.
			string cont = @"<DataTemplate      
            xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation""     
            xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">  
               <TextBlock Text=""" + msg + @""" HorizontalAlignment=""Center"" VerticalAlignment=""Center""/>
            </DataTemplate>";

			return (DataTemplate)System.Windows.Markup.XamlReader.Load(cont);
		}

		void data_empty()
		{
			try
			{
				// Once the last page has arrived, the list gets a "no photos" empty template and
				// OnDemandManual virtualization.
				radList.EmptyContentTemplate = GetTemplate("没有照片");
				radList.DataVirtualizationMode = DataVirtualizationMode.OnDemandManual;
			}
			catch { }
		}

		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			try
			{
				if (e.NavigationMode == NavigationMode.New)
				{
					if (cate != null)
					{
						data.Title = cate.name;
						data.RequestImgs(cate.detail);
					}
				}
				else if (e.NavigationMode == NavigationMode.Back)
				{
					// UploadPrivacy sets "New" to true after a successful upload. It is cleared
					// here so the reload happens only once. The list is emptied so the first page
					// is not appended after the old items.
					bool flag = App.Current.Get<bool>("New");
					if (flag)
					{//有新增数据
						App.Current.Put("New", false);
						data.tList.Clear();
						data.RequestImgs(cate.detail);
					}
				}
			}
			catch { }
		}

		#region 列表事件

		private void radList_DataRequested(object sender, EventArgs e)
		{
			// Loads the page after the last one received. After the final page NextUrl is empty
			// and nothing is fetched.
			data.RequestImgs(data.NextUrl);
		}

		private void radList_ItemTap(object sender, ListBoxItemTapEventArgs e)
		{
			try
			{
				var one = radList.SelectedItem as ImgState.ISte;
				if (one == null) return;

				// The next URL, the list, the tapped item and its index are stored so
				// SilderImg.xaml can page through the same data.
				App.Current.Put("next", data.NextUrl);
				App.Current.Put("list", data.tList);
				App.Current.Put("item", one);
				App.Current.Put("Index", data.tList.IndexOf(one));

				Common.NaviToPage(@"/SilderImg.xaml");
			}
			catch { }
		}
		#endregion

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			Microsoft.Phone.Tasks.PhotoChooserTask photoChooserTask = new Microsoft.Phone.Tasks.PhotoChooserTask();
			photoChooserTask.Completed += (s1, e1) =>
			{
				try
				{
					//检查是否JPG格式
					ImageInfo info;
					// The chosen photo is written to "crop_img" in isolated storage, replacing any
					// older copy, and then reopened to read its format and size. UploadPrivacy
					// later reads and deletes this file.
					using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
					{
						if (isf.FileExists("crop_img"))
						{
							isf.DeleteFile("crop_img");
						}

						//拷贝文件
						using (IsolatedStorageFileStream fileStream =
							new IsolatedStorageFileStream("crop_img", System.IO.FileMode.Create, isf))
						{
							e1.ChosenPhoto.CopyTo(fileStream);
						}

						using (IsolatedStorageFileStream fileStream =
							new IsolatedStorageFileStream("crop_img", System.IO.FileMode.Open, isf))
						{
							info = ImageHelper.handle(fileStream);
						}
					}

					// Only JPEG images go on to the size check.
					if (info.format != ImageType.Jpeg)
					{
						Common.ShowMsg("您当前上传的图片不是JPG格式的");
						return;
					}

					// The image must be at least 480 wide and 800 high. Exactly 480x800 goes
					// straight to DetialUpload, 720x1280 goes to CropImage with IdFrom set to
					// false, and 480x640 gets the size message.
					if (info != null && info.height >= 800 && info.width >= 480)
					{
						App.Current.Put("cate", cate);

						if (info.height == 800 && info.width == 480)
						{
							this.Dispatcher.BeginInvoke(() =>
							   {
								   Common.NaviToPage(@"/DetialUpload.xaml");
							   });
						}
						else
						{
							this.Dispatcher.BeginInvoke(() =>
							{
								//剪切
								App.Current.Put("IdFrom", false);
								Common.NaviToPage(@"/CropImage.xaml");
							});
						}
					}
					else
					{
						MessageBox.Show("图片尺寸不符合:" + info.width + " : " + info.height);
					}
				}
				catch { }
			};
			photoChooserTask.ShowCamera = true;
			photoChooserTask.Show();


		}

		private void ApplicationBarMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				// tList holds only the pages loaded so far, and any item in it blocks deleting the
				// album.
				if (data.tList.Count != 0)
				{
					Common.ShowMsg("该专辑下有图片，不能删除！");
					return;
				}

				if (MessageBox.Show("确定删除？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
				{
					var http = new HttpPost();
					http.BackJson += new PostBackJson((backJson) =>
					{
						// A state of 0 means success and the page goes back. The server's info
						// text is shown whatever the state.
						var result = JsonTryParse.Parse<ApiResult>(backJson);
						if (result != null)
						{
							if (result.state == 0)
							{//成功
								Dispatcher.BeginInvoke(() =>
								   {
									   if (NavigationService.CanGoBack)
									   {
										   NavigationService.GoBack();
									   }
								   });

							}
							Common.ShowMsg(result.info);
						}
					});

					Dictionary<string, string> param = new Dictionary<string, string>();
					param.Add("album_id", cate.album_id);
					http.PostUrl(App.Current.ApiRoot.user.album.remove, param);
				}
			}
			catch { }
		}

		private void ApplicationBarIconButton_Click1(object sender, EventArgs e)
		{
			// Check mode puts bar2, the delete button, in slot 1 in place of bar1.
			radList.IsCheckModeActive = true;

			ApplicationBar.Buttons.RemoveAt(1);
			ApplicationBar.Buttons.Add(bar2);
		}

		private void ApplicationBarIconButton_Click2(object sender, EventArgs e)
		{
			try
			{
				int count = radList.CheckedItems.Count();
				if (count > 0)
				{//有图片被选中
					Common.ShowMsg("正在删除,请稍候...");

					// count is reused as the index for the share_ids[n] form keys.
					count = 0;

					var values = new Dictionary<string, string>();

					List<ImgState.ISte> removeList = new List<ImgState.ISte>();

					foreach (var val in radList.CheckedItems)
					{
						var one = val as ImgState.ISte;
						// Approved items (status 1) are skipped. For example, with three items
						// checked and one approved, only share_ids[0] and share_ids[1] are sent.
						if (one != null && one.status != 1)
						{
							removeList.Add(one);

							values.Add("share_ids[" + count + "]", one.share_id);
							count++;
						}
					}

					var http = new HttpPost();
					http.BackJson += new PostBackJson((getBackJson) =>
					{
						Dispatcher.BeginInvoke(() =>
						{
							var apiResult = JsonTryParse.Parse<ApiResult>(getBackJson);
							if (apiResult != null && apiResult.state == 0)
							{
								//成功删除图片
								foreach (ImgState.ISte one in removeList)
								{
									// Items leave the local list only after the server reports
									// success. Check mode and bar1 are restored whatever the
									// result.
									data.tList.Remove(one);
								}
								removeList.Clear();

								Common.ShowMsg("操作成功");
							}
							else if (apiResult != null)
							{
								Common.ShowMsg(apiResult.info);
							}

							radList.IsCheckModeActive = false;

							ApplicationBar.Buttons.RemoveAt(1);
							ApplicationBar.Buttons.Add(bar1);
						});
					});
					http.PostUrl(App.Current.ApiRoot.user.album.upload.remove, values);
				}
				else
				{
					Common.ShowMsg("选择项不能为空");
				}
			}
			catch { }
		}

		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			base.OnBackKeyPress(e);
			// Back while in check mode only leaves check mode and restores bar1. The page
			// navigation is cancelled.
			if (radList.IsCheckModeActive)
			{
				radList.IsCheckModeActive = false;
				ApplicationBar.Buttons.RemoveAt(1);
				ApplicationBar.Buttons.Add(bar1);
				e.Cancel = true;
			}
		}
	}
}
