/*
 * A user entry in a ranked list, adding a rank number and activity counters to the AouthUser
 * profile fields. NumList turns the counters into four labeled strings (upload, favorites,
 * download, share) for display, and it is rebuilt on every read.
 */
using System.Collections.Generic;

namespace DorreTor.api
{
    public class OrderItem:ctrls.AouthUser
    {
        public int num { get; set; }
        public ApiLove counter { get; set; }
        public List<DorreTor.data.Loved> NumList
        {
            get
            {
                List<DorreTor.data.Loved> ls = new List<data.Loved>();
                // Without counters the result is an empty list rather than null.
                if (counter != null)
                {
                    ls.Add(new data.Loved() { Count = string.Format("上传：{0}", counter.upload.count) });
                    ls.Add(new data.Loved() { Count = string.Format("收藏：{0}", counter.loved.count) });
                    ls.Add(new data.Loved() { Count = string.Format("下载：{0}", counter.download.count) });
                    ls.Add(new data.Loved() { Count = string.Format("分享：{0}", counter.share.count) });
                }
                return ls;
            }
        }
    }
}
