/*
 * Bindable model for an account or share view: name, avatar, VIP image and tips, expiry, a
 * collection name, a count and a limit. Most setters raise change notification only when the value
 * differs. `face` and `name` are plain properties, so bound UI won't see later changes to them.
 * `Loved` is an entry in the observable `lovedList`, with a notifying `Count` string, a title and
 * an int `Vis`.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Threading;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{
    public class ShareData:NotifyBaseClass
    {
        /// <summary>
        /// These backing fields are public, and writing them directly skips change notification.
        /// </summary>
        public string _dateTime;
        public string img;
        public string _vipTips;
        public string _colName;
        public int count;
        public string lumit;
        public string face { get; set; }
        public string name { get; set; }

        /// <summary>
        /// The getter and setter use `_dateTime` as the backing field.
        /// </summary>
        public string deadTime
        {
            get { return _dateTime; }
            set
            {
                if (_dateTime != value)
                {
                    _dateTime = value;
                    NotifyPropertyChanged("deadTime");
                }
            }
        }
        public string vip_img
        {
            get { return img; }
            set
            {
                if (img != value)
                {
                    img = value;
                    NotifyPropertyChanged("vip_img");
                }
            }
        }
        public string vipTips
        {
            get { return _vipTips; }
            set
            {
                if (_vipTips != value)
                {
                    _vipTips = value;
                    NotifyPropertyChanged("vipTips");
                }
            }
        }
        /// <summary>
        /// `imgList` and `itemData` are plain lists, so adding items does not update bindings.
        /// </summary>
        public List<string> imgList { get; set; }
        public IList<Loved> lovedList { get; set; }
        public List<ApiItem> itemData { get; set; } 
        public string colName { get { return _colName; }
            set
            {
                if (_colName != value)
                {
                    _colName = value;
                    NotifyPropertyChanged("colName");
                }
            }
        }

        public int Count
        {
            get { return count; }
            set
            {
                if (count != value)
                {
                    count = value;
                    NotifyPropertyChanged("Count");
                }
            }
        }

        public string Lumit
        {
            get { return lumit; }
            set
            {
                if (lumit != value)
                {
                    lumit = value;
                    NotifyPropertyChanged("Lumit");
                }
            }
        }

        public ShareData()
        {
            imgList = new List<string>();
            lovedList = new ObservableCollection<Loved>();
            itemData = new List<ApiItem>();
        }
    }

    public class Loved : NotifyBaseClass
    {
        public string count; 
        public string Count
        {
            get { return count; }
            set
            {
                // Strings are compared by value, so assigning an equal string raises nothing.
                if (count!=value)
                {
                    count = value;
                    NotifyPropertyChanged("Count");

                }
            }}
        public string Title { get; set; }
        public int Vis { get; set; }


    }
}
