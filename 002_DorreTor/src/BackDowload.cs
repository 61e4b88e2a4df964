/*
 * Models one entry in the download list. It holds four plain strings plus a maximum, a progress
 * value and a pause flag that bound views can observe. App keeps these entries in its shared backs
 * collection, and BackImgs binds its list to that collection.
 */
using DorreTor.data;

namespace DorreTor
{
    /// <summary>
    /// One queued download. Only isPause, maxValue and process raise change notification.
    /// </summary>
    public class BackDowload : NotifyBaseClass
    {
        public string small { get; set; }
        public string original { get; set; }
        public string name { get; set; }
        public string dlview { get; set; }

        /// <summary>
        /// Defaults to 1.0 instead of 0, so the maximum starts non-zero before any real value is
        /// assigned.
        /// </summary>
        private double _maxValue = 1.0;
        public double maxValue
        {
            get
            {
                return this._maxValue;
            }
            set
            {
                // Assigning an equal value does nothing, so re-setting the same number raises no
                // event; process and isPause follow the same rule.
                if (this._maxValue != value)
                {
                    this._maxValue = value;
                    this.NotifyPropertyChanged("maxValue");
                }
            }
        }

        private double _process;
        public double process
        {
            get
            {
                return this._process;
            }
            set
            {
                if (this._process != value)
                {
                    this._process = value;
                    this.NotifyPropertyChanged("process");
                }
            }
        }

        /// <summary>
        /// The backing field is public, so writing _isPause directly changes the state without the
        /// isPause notification.
        /// </summary>
        public bool _isPause;
        public bool isPause
        {
            get { return _isPause; }
            set
            {
                if (_isPause != value)
                {
                    _isPause = value;
                    NotifyPropertyChanged("isPause");
                }
            }
        }
    }

  
}
