/*
 * Each ISte is one uploaded image as it arrives in a JSON list response, and link carries the
 * paging links. ISte turns the numeric review status into display text and a colour, and picks
 * which image URL to show.
 */
using DorreTor.api;
using System.Security.Cryptography;
namespace DorreTor
{
	public class ImgState
	{
		public ApiLink link
		{
			set;
			get;
		}

		public ISte[] data
		{
			set;
			get;
		}

		/// <summary>
		/// ISte adds review and share fields to the ApiItem base. It inherits enterable and image
		/// from that base.
		/// </summary>
		public class ISte : ApiItem
		{
			/// <summary>
			/// 大图
			/// </summary>
			public string streach
			{
				// If enterable is true this returns the big image URL, and otherwise the small
				// one.
				get
				{
					if (enterable)
					{
						return image.big;
					}
					return image.small;
				}
			}


			private int _status;

			/// <summary>
			///0 审核中
			///1 通过
			/// </summary>
			public int status
			{
				// Setting status also sets state and color. A non-empty status_text wins over the
				// default label, but only if it was assigned before status. Values other than 0, 1
				// and 4 leave state and color as they were.
				set
				{
					_status = value;

					switch (_status)
					{
						case 0:
							{
								state = string.IsNullOrEmpty(status_text) ? "审核中" : status_text;
								color = "#666666";
								break;
							}
						case 1:
							{
								state = string.IsNullOrEmpty(status_text) ? "已通过" : status_text;
								color = "#009933";
								break;
							}
						case 4:
							{
								state = string.IsNullOrEmpty(status_text) ? "未通过" : status_text;
								color = "#CC3300";
								break;
							}
					}
				}
				get
				{
					return _status;
				}
			}

			/// <summary>
			/// 审核状态
			/// </summary>
			public string status_text { set; get; }

			public string image_id { set; get; }

			public string share_id { set; get; }

			public string state { set; get; }

			/// <summary>
			/// 颜色
			/// </summary>
			public string color { set; get; }

			public string reject { set; get; }

			/// <summary>
			/// 多图路径
			/// </summary>
			public string vip_cloud { set; get; }

			public string remove { set; get; }

			/// <summary>
			/// 超图
			/// </summary>
			public string cloud { get; set; }
		}
	}
}
