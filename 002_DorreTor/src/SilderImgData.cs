/*
 * A bindable model for an image slider. It holds a list of ApiItem entries, restored at
 * construction from App.Current under "list", and a slide interval (Value) with its display text
 * (Time). It also holds an on/off flag (IsSch) whose localized label is TileSwitchTitle. Value and
 * IsSch are saved through SettingHelper on each change and read back in the constructor. RequestAd
 * turns one item's clickto data into the Ad list, which is rebuilt on every call.
 */
using System;
using System.Windows;
using DorreTor.module;
using DorreTor.lang;
using System.ComponentModel;
using System.Collections.Generic;
using DorreTor.api;
using DorreTor.data;
using System.Collections.ObjectModel;
using Microsoft.Phone.Net.NetworkInformation;

namespace DorreTor
{
    public class SilderImgData : INotifyPropertyChanged
    {
        public IList<ApiItem> list { get; set; }
        public IList<AdData> Ad { get; set; }
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                if (_value != value)
                {
                    try
                    {
                        // Keeps only the text before the first '.', so 5.5 becomes "5" plus the
                        // seconds suffix.
                        Time = value.ToString().Split('.')[0] + "秒";
                    }
                    catch
                    {
                        this.Time = value.ToString();
                    }
                    _value = value;
                    // Saved under "value", the same key the constructor reads back.
                    SettingHelper.AddOrUpdateValue("value", value);
                    NotifyPropertyChanged("Value");
                }
            }
        }
        private string time;
        public string Time
        {
            get
            {
                return time;
            }
            set
            {
                if (time != value)
                {
                    time = value;                    
                    NotifyPropertyChanged("Time");
                }
            }
        }
        /// <summary>
        /// Starts at 3, while the stored default is 5. With no saved setting, the constructor's
        /// assignment differs from 3, so the setter runs, fills Time and saves 5.
        /// </summary>
        private double _value = 3d;
        private bool _IsSch;
        public bool IsSch
        {
            get
            {
                return _IsSch;
            }
            set
            {
                if (_IsSch != value)
                {
                    _IsSch = value;
                    SettingHelper.AddOrUpdateValue("IsSch", value);
                    NotifyPropertyChanged("IsSch");
                    // TileSwitchTitle is computed from _IsSch, so bindings to it must be told to
                    // refresh as well.
                    NotifyPropertyChanged("TileSwitchTitle");
                }
            }
        }
        public string TileSwitchTitle
        {
            get
            {
                if (_IsSch) return AppResource.EtcSetupOn;
                else return AppResource.EtcSetupOff;
            }
        }
        public SilderImgData()
        {
            // An ObservableCollection lets bound views see later additions.
            this.list = new ObservableCollection<ApiItem>();
            this.Ad = new List<AdData>();
            App.Current.Get<Int32>("Index");
            var savedList = App.Current.Get<IList<ApiItem>>("list");
            // A null or empty saved list leaves list empty.
            if (savedList != null && savedList.Count > 0)
            {
                foreach (var item in savedList)
                {
                    this.list.Add(item);
                }
            }
            // _IsSch starts false, so a stored or default true runs the setter, which saves the
            // value again and raises both notifications.
            IsSch = SettingHelper.GetValueOrDefault("IsSch", true);
            Value = SettingHelper.GetValueOrDefault("value", 5.0d);
            // If the stored interval is exactly 3, the Value setter does not run because it
            // matches the field's initial value. This line then sets Time.
            Time = Value.ToString().Split('.')[0] + "秒";
        }
        /// <summary>
        /// Clears Ad, then adds entries for each clickto. The first is an app entry that prefers
        /// wp7_app over wp7_store. The other entries come one per url. It returns true if anything
        /// was added, e.g. one clickto with both app links and two urls gives three entries.
        /// </summary>
        public bool RequestAd(ApiItem item)
        {
            Ad.Clear();
            if (item.clickto != null)
            {
                string title;
                foreach (var clickto in item.clickto)
                {
                    if (clickto.apps != null)
                    {
                        // An empty title falls back to the app's name.
                        title = string.IsNullOrEmpty(clickto.apps.title) ? clickto.apps.name : clickto.apps.title;
                        if (!string.IsNullOrWhiteSpace(clickto.apps.wp7_app))
                        {
                            Ad.Add(new AdData
                            {
                                Name = title,
                                Analyze = clickto.analyze,
                                Key = "wp7_app",
                                Link = clickto.apps.wp7_app
                            });
                        }
                        else if (!string.IsNullOrWhiteSpace(clickto.apps.wp7_store))
                        {
                            Ad.Add(new AdData
                            {
                                Name = title,
                                Analyze = clickto.analyze,
                                Key = "wp7_store",
                                Link = clickto.apps.wp7_store
                            });
                        }
                    }
                    // URL entries are added whether or not an app entry was added for the same
                    // clickto.
                    if (clickto.urls != null)
                    {
                        foreach (var url in clickto.urls)
                        {
                            Ad.Add(new AdData
                            {
                                Name = url.name,
                                Analyze = clickto.analyze,
                                Key = url.key,
                                Link = url.link
                            });
                        }
                    }
                }
            }
            return Ad.Count > 0;
        }
        private bool vier;
        /// <summary>
        /// Raises a change notification but is not saved, unlike Value and IsSch.
        /// </summary>
        public bool Vier
        {
            get
            {
                return vier;
            }
            set
            {
                if (vier != value)
                {
                    vier = value;
                    NotifyPropertyChanged("Vier");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(string propertyName)
        {
            // Copying the handler first means a subscriber removed after the null check cannot
            // leave a null delegate to invoke.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
