/*
 * Holds a position as two doubles and exposes their rounded integer values as Left and Top,
 * raising change notifications for the rounded names when the doubles change. Math.Round uses
 * banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
 */
using System;

namespace DorreTor.upload
{
    using System.ComponentModel;


    public class PinRect : INotifyPropertyChanged
    {
        public int Left
        {
            get
            {
                return (int)Math.Round(this.RealLeft);
            }
        }

        public double RealLeft
        {
            get { return this._realLeft; }
            set
            {
                if (this._realLeft != value)
                {
                    this._realLeft = value;
                    // The event names Left, not RealLeft, so bindings to the rounded value are
                    // told to refresh.
                    this.NotifyPropertyChanged("Left");
                }
            }
        }

        public double RealTop
        {
            get { return this._realTop; }
            set
            {
                if (this._realTop != value)
                {
                    this._realTop = value;
                    // The event names Top, not RealTop, for the same reason.
                    this.NotifyPropertyChanged("Top");
                }
            }
        }

        public int Top
        {
            get
            {
                return (int)Math.Round(this.RealTop);
            }
        }

        double _realLeft = 0;
        double _realTop = 0;

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;


    }
}
