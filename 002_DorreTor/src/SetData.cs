/*
 * Holds the settings page's bindable state. Each on/off switch has a backing field that is written
 * through to SettingHelper under its own key, and each change is announced through
 * NotifyPropertyChanged together with the matching on/off caption property. The constructor reads
 * every stored value back through these same setters. A stored value that differs from the field's
 * initial value is therefore saved again and raises notifications, while an equal one changes
 * nothing. ToastSwitch and MemSwitch also act on the system: the first binds or unbinds the push
 * channel's shell toast, and the second starts or stops memory diagnostics.
 */
using System.Collections.Generic;
using DorreTor.module;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Notification;
using DorreTor.lang;
using DorreTor.data;

namespace DorreTor
{
    public class SetData : NotifyBaseClass
    {
        /// <summary>
        /// Filled once by LoadTimeList; the constructor assigns an ObservableCollection, so bound
        /// lists see each added entry.
        /// </summary>
        public IList<string> tList { get; set; }

        public bool vis
        {
            get;
            set;
        }

        public string LTime { get; set; }
        /// <summary>
        /// 1 when a last update time is stored, 0 otherwise; the settings page also sets it from
        /// the refresh-interval picker.
        /// </summary>
        private int opti;
        public int Opti 
        {
            get
            {
                return opti;
            }
            set
            {
                if (opti != value)
                {
                    opti = value;
                    // Notifies only on a real change, so assigning the same value twice raises one
                    // notification.
                    this.NotifyPropertyChanged(p => p.Opti);
                }
            }
        }

        private bool _swalSwitch = true;
        public bool SwalSwitch
        {
            get
            {
                return _swalSwitch;
            }

            set
            {
                if (_swalSwitch != value)
                {
                    _swalSwitch = value;
                    SettingHelper.AddOrUpdateValue("SwalSwitch", value);
                    this.NotifyPropertyChanged(p => p.SwalSwitch);
                    // SwalSwitchTitle is computed from the field and has no setter, so it must be
                    // announced alongside the switch for its bound text to refresh.
                    this.NotifyPropertyChanged(p => p.SwalSwitchTitle);
                }
            }
        }

        public string SwalSwitchTitle
        {
            get
            {
                return !_swalSwitch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }
        /// <summary>
        /// Starts false, unlike most switches, so the constructor's default of true counts as a
        /// change and runs the whole setter, including the channel binding.
        /// </summary>
        private bool _toastSwitch;
        
        public bool ToastSwitch
        {
            get
            {
                return _toastSwitch;
            }

            set
            {
                
                // Any exception from storage or the channel is swallowed; if it comes after the
                // field is assigned, the field keeps the new value but no notification is raised.
                try
                {
                    if (_toastSwitch != value)
                    {
                        
                        _toastSwitch = value;
                        SettingHelper.AddOrUpdateValue("ToastSwitch", value);
                        // Looks up an existing push channel by name; when none exists, or its
                        // toast binding already matches, only the setting and the notifications
                        // change.
                        HttpNotificationChannel chann = HttpNotificationChannel.Find("www.selrovio.com");
                        if (chann != null && chann.IsShellToastBound != _toastSwitch)
                        {
                            // Binding is attempted only once the channel has a URI; until then the
                            // stored value alone records the choice.
                            if (chann.ChannelUri != null)
                            {
                                if (_toastSwitch)
                                {
                                    chann.BindToShellToast();
                                }
                                else
                                {

                                    chann.UnbindToShellToast();
                                }
                            }
                        }
                        this.NotifyPropertyChanged(p => p.ToastSwitch);
                        this.NotifyPropertyChanged(p => p.ToastSwitchTitle);
                    }
                }
                catch { }
            }
        }

        private bool _exitSwitch = true;
        public bool ExitSwitch
        {
            get
            {
                return _exitSwitch;
            }

            set
            {
                if (_exitSwitch != value)
                {
                    _exitSwitch = value;
                    SettingHelper.AddOrUpdateValue("ExitSwitch", value);
                    this.NotifyPropertyChanged(p => p.ExitSwitch);
                    this.NotifyPropertyChanged(p => p.ExitSwitchTitle);
                }
            }
        }

        public string ExitSwitchTitle
        {
            get
            {
                return !_exitSwitch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }

        public string ToastSwitchTitle
        {
            get
            {
                return !_toastSwitch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }

        private bool _memSwitch = true;
        public bool MemSwitch
        {
            get
            {
                return _memSwitch;
            }

            set
            {
                if (_memSwitch != value)
                {
                    _memSwitch = value;
                    SettingHelper.AddOrUpdateValue("MemSwitch", value);
                    this.NotifyPropertyChanged(p => p.MemSwitch);
                    this.NotifyPropertyChanged(p=>p.MemSwitchTitle);
                }

                // Unlike the other switches, this part runs on every assignment, changed or not:
                // false stops diagnostics if they are running, and true starts them with a 500 ms
                // interval. The constructor's assignment therefore starts them whenever the stored
                // value is true.
                if (!value)
                {
                    try
                    {
                        if (MemoryDiagnostics.MemoryDiagnosticsHelper.isStart)
                        {
                            MemoryDiagnostics.MemoryDiagnosticsHelper.Stop();
                        }
                    }
                    catch { }
                }
                else
                {
                    try
                    {
                        MemoryDiagnostics.MemoryDiagnosticsHelper.Start(TimeSpan.FromMilliseconds(500), true);
                    }
                    catch { }
                }
            }
        }

        public string MemSwitchTitle
        {
            get
            {
                return !_memSwitch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }

        private int _LangSwitch;
        public int LangSwitch
        {
            get
            {
                return _LangSwitch;
            }
            set
            {
                if (_LangSwitch != value)
                {
                    _LangSwitch = value;
                    // Stores the language picker index, which the settings page uses as 0 to 3.
                    SettingHelper.AddOrUpdateValue("LangSwitch", _LangSwitch);
                    NotifyPropertyChanged("LangSwitch");
                }
            }
        }

        private bool _gSwitch = true;
        public bool GSwitch
        {
            get
            {
                return _gSwitch;
            }

            set
            {

                if (_gSwitch != value)
                {
                    _gSwitch = value;
                    SettingHelper.AddOrUpdateValue("GSwitch", value);
                    this.NotifyPropertyChanged(p => p.GSwitch);
                    this.NotifyPropertyChanged(p => p.GSwitchTitle);
                }
            }
        }
        public string GSwitchTitle
        {
            get
            {
                return !_gSwitch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }
        private bool _g2Switch = true;
        public bool G2Switch
        {
            get
            {
                return _g2Switch;
            }

            set
            {
                if (_g2Switch != value)
                {
                    _g2Switch = value;
                    SettingHelper.AddOrUpdateValue("G2Switch", value);
                    this.NotifyPropertyChanged(p => p.G2Switch);
                    this.NotifyPropertyChanged(p => p.G2SwitchTitle);
                }
            }
        }
        public string G2SwitchTitle
        {
            get
            {
                return !_g2Switch ? AppResource.EtcSetupOff : AppResource.EtcSetupOn;
            }
        }

        /// <summary>
        /// Set only when the API root exists and its filter flag is true; otherwise it keeps false.
        /// </summary>
        public bool TostVis
        {
            get;
            set;
        }

        public SetData()
        {
            tList = new System.Collections.ObjectModel.ObservableCollection<string>();
            // Every assignment goes through a property setter. For example, with nothing stored,
            // MemSwitch gets false, which differs from its initial true, so false is written back
            // and diagnostics are stopped if running.
            ExitSwitch = SettingHelper.GetValueOrDefault<bool>("ExitSwitch", true);
            LangSwitch = SettingHelper.GetValueOrDefault<int>("LangSwitch", 0);
            ToastSwitch = SettingHelper.GetValueOrDefault<bool>("ToastSwitch", true);
            MemSwitch = SettingHelper.GetValueOrDefault<bool>("MemSwitch", false);
            GSwitch = SettingHelper.GetValueOrDefault<bool>("GSwitch", true);
            G2Switch = SettingHelper.GetValueOrDefault<bool>("G2Switch", false);
            SwalSwitch = SettingHelper.GetValueOrDefault<bool>("SwalSwitch", true);
            if (App.Current.ApiRoot != null)
            {
                if (App.Current.ApiRoot.filter)
                {
                    TostVis = App.Current.ApiRoot.filter;
                }
            }

            // DateTime.MinValue equals default(DateTime), so a missing LastTime key gives Opti 0
            // and leaves LTime null. A stored time of 5 March 14:07 gives Opti 1 and a caption
            // ending in 03-05 14:07.
            DateTime dt = SettingHelper.GetValueOrDefault<DateTime>("LastTime", DateTime.MinValue);
            Opti = dt == default(DateTime) ? 0 : 1;
            if (Opti == 1)
            {
                LTime = AppResource.EtcLastTime + dt.ToString("MM-dd HH:mm");
            }
            // False on low-memory devices; the settings page likewise skips wiring the interval
            // picker there.
            vis = !App.Current.IsLowMemory;
            LoadTimeList();
        }

        /// <summary>
        /// Splits the ChangeType resource on '|' and skips the first segment: for "a|b|c", tList
        /// receives b and c. A resource without a '|' adds nothing, and any exception keeps
        /// whatever was already added.
        /// </summary>
        private void LoadTimeList()
        {
            try
            {
                string[] ss = DorreTor.lang.AppResource.ChangeType.Split('|');
                for (int i = 1; i < ss.Length; i++)
                {
                    tList.Add(ss[i]);
                }
            }
            catch { }
        }
    }
}
