/*
 * UploadPrivacy shows the image saved in "crop_img", records its size in data.recal and deletes
 * the file. The upload button re-encodes the image as JPEG and builds file_uid from MD5 and SHA-1
 * digests. It posts file_uid with the width and height to the verify endpoint. If verify returns
 * state 0, UploadFaceImg posts the JPEG stream to the upload endpoint, with the page's DuData
 * stored under "Process". A successful upload sets "New" and goes back, so UploadList reloads.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using DorreTor.module;
using System.Collections.Generic;
using DorreTor.oauth;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Security.Cryptography;
using DorreTor.upload;
using Coding4Fun.Toolkit.Controls;

namespace DorreTor
{
	public partial class UploadPrivacy : PhoneApplicationPage
	{
		DuData data;

		public UploadPrivacy()
		{
			InitializeComponent();

			data = new DuData();
			this.DataContext = data;
		}

		protected override void OnNavigatedTo(NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);

			try
			{
				// Coming from the crop page, the newest back-stack entry is removed so that Back
				// skips it.
				if (NavigationContext.QueryString.ContainsKey("crop"))
				{
					NavigationService.RemoveBackEntry();
				}

				using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
				{
					using (IsolatedStorageFileStream fileStream =
						new IsolatedStorageFileStream("crop_img", FileMode.Open, isf))
					{
						var image = new BitmapImage();
						image.SetSource(fileStream);
						var writeableBitmap = new WriteableBitmap(image);

						data.recal = writeableBitmap.PixelWidth + "*" + writeableBitmap.PixelHeight;
						img.Source = writeableBitmap;
					}
					// The file is deleted once it is loaded, so the image now lives only in
					// img.Source.
					isf.DeleteFile("crop_img");
				}
			}
			catch { }
		}

		private void ApplicationBarIconButton_Click(object sender, EventArgs e)
		{
			try
			{
				base.ApplicationBar.IsVisible = false;
				busyIndicator.IsRunning = true;

				var wb = img.Source as WriteableBitmap;

				var ms = new System.IO.MemoryStream();
				// The whole bitmap is saved as JPEG with orientation 0 and quality 100.
				wb.SaveJpeg(ms, wb.PixelWidth, wb.PixelHeight, 0, 100);
				// Each hash reads the stream to its end, so it is rewound before each one.
				ms.Seek(0, System.IO.SeekOrigin.Begin);

				string file_uid = string.Empty;
				var md5 = DorreTor.module.MD5.Create();
				// file_uid is the MD5 hex followed by the SHA-1 hex, which adds 40 characters,
				// with BitConverter's dashes removed.
				file_uid += BitConverter.ToString(md5.ComputeHash(ms));
				ms.Seek(0, System.IO.SeekOrigin.Begin);
				var sha1 = new SHA1Managed();
				file_uid += BitConverter.ToString(sha1.ComputeHash(ms));
				file_uid = file_uid.Replace("-", "");

				var values = new Dictionary<string, string>();
				values.Add("file_uid", file_uid);
				values.Add("width", wb.PixelWidth.ToString());
				values.Add("height", wb.PixelHeight.ToString());

				HttpPost http = new HttpPost();
				http.BackJson += new PostBackJson((json) =>
				{
					var apiResult = JsonTryParse.Parse<ApiResult>(json);
					if (apiResult != null && apiResult.state == 0)
					{
						App.Current.Put("Process", this.data);
						UploadFaceImg faceImg = new UploadFaceImg();
						faceImg.BackJson += new PostBackJson((backJson) =>
						{
							var sta = JsonTryParse.Parse<ApiResult>(backJson);
							Dispatcher.BeginInvoke(() =>
							{
								if (sta != null && sta.state == 0)
								{//成功
									if (NavigationService.CanGoBack)
									{
										// "New" makes UploadList clear and reload its list when
										// this page returns to it.
										App.Current.Put("New", true);
										NavigationService.GoBack();
									}
								}
								else
								{
									// On failure the app bar comes back and the busy indicator
									// stops so the user can retry.
									base.ApplicationBar.IsVisible = true;
									busyIndicator.IsRunning = false;
								}
							});
							if (sta != null)
								Common.ShowMsg(sta.info);
						});
						faceImg.PostUrl(UploadImgType.image, App.Current.ApiRoot.user.cloud.album.upload.image, ms);
					}
					else
					{
						if (apiResult != null)
							Common.ShowMsg(apiResult.info);

						Dispatcher.BeginInvoke(() =>
						{
							base.ApplicationBar.IsVisible = true;
							busyIndicator.IsRunning = false;
						});
					}

				});

				http.PostUrl(App.Current.ApiRoot.user.cloud.album.upload.verify, values);
			}
			catch
			{
				// An exception before the request is sent restores the same controls.
				busyIndicator.IsRunning = false;
				base.ApplicationBar.IsVisible = true;
			}
		}
	}
}
