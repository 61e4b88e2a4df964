/*
 * UlData is the paged, bindable list of uploaded images. RequestImgs fetches one page from a URL.
 * It uses HttpPost with all=1 when the SwalSwitch setting is stored as false, and
 * HttpHelper.Request otherwise. Each response is parsed as ImgState on the UI dispatcher. Its
 * items are appended to tList, NextUrl is replaced with the next link, and empty is raised once a
 * page comes back without a next link.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorreTor.api;
using DorreTor.module;
using DorreTor.data;
using System.Windows.Threading;
using System.Windows;
using System.Linq.Expressions;
using DorreTor.oauth;

namespace DorreTor
{
	public class UlData : NotifyBaseClass
	{
		public delegate void Emuty();

		/// <summary>
		/// This is raised when the last page has arrived, even if that page added items. It does
		/// not mean the list has no entries.
		/// </summary>
		public event Emuty empty;

		private string title;
		#region===========================ListData
		public string NextUrl { get; set; }

		public IList<ImgState.ISte> tList { get; set; }
		#endregion

		public string Title
		{
			set
			{
				title = value;
				this.NotifyPropertyChanged(p => p.Title);
			}
			get
			{
				return title;
			}
		}

		public UlData()
		{
			// tList is an ObservableCollection, so a bound list sees every Add and Remove.
			tList = new ObservableCollection<ImgState.ISte>();
		}

		public void RequestImgs(string url)
		{
			// After the last page NextUrl is null or empty, so later page requests stop here.
			if (string.IsNullOrEmpty(url)) return;

			// The setting defaults to true, so the HttpHelper branch runs unless false has been
			// stored.
			if (!SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true))
			{
				var values = new Dictionary<string, string>();
				values.Add("all", "1");
				var http = new HttpPost();
				http.BackJson += new PostBackJson((response) =>
				Deployment.Current.Dispatcher.BeginInvoke(() =>
				{
					var img = JsonTryParse.Parse<ImgState>(response);
					if (img != null && img.data != null)
					{
						foreach (var e in img.data)
						{
							tList.Add(e);
						}

						NextUrl = img.link.next;
						if (empty != null && string.IsNullOrEmpty(NextUrl))
						{
							empty();
						}
					}
				}));
				http.PostUrl(url, values);
			}
			else
			{
				HttpHelper.Request(url, (request, json, obj) =>
				{
					// An empty response body is dropped, and no page or empty event follows.
					if (!string.IsNullOrEmpty(json))
					{//不为空

						Deployment.Current.Dispatcher.BeginInvoke(() =>
						{
							var img = JsonTryParse.Parse<ImgState>(json);
							if (img != null && img.data != null)
							{
								foreach (var e in img.data)
								{
									tList.Add(e);
								}

								NextUrl = img.link.next;
								if (empty != null && string.IsNullOrEmpty(NextUrl))
								{
									empty();
								}
							}
						});
					}
				});
			}
		}

	}
}
