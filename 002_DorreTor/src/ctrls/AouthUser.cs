/*
 * Bindable user profile. Only followed raises a change notification when set, so bound UI follows
 * it; the other properties are plain values.
 */
using DorreTor.data;

namespace DorreTor.ctrls
{
    public class AouthUser : DorreTor.data.NotifyBaseClass
    {
        public string user_id { get; set; }
        public string name { get; set; }
        public string face { get; set; }
        public int sex { get; set; }
        public int loved_limit { get; set; }
        public string info_url { get; set; }
        public bool is_vip { get; set; }

        private int _followed;
        public int followed
        {
            get{
                return _followed;
            }
            set
            {
                _followed = value;
                this.NotifyPropertyChanged("followed");
            }
        }

    }
}
