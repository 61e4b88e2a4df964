/*
 * Describes one crop aspect ratio, as a pair of integers with a decimal rate, for binding in a
 * list. IsInverse swaps how the pair is shown and turns the rate into its reciprocal, except when
 * NameFullMode is "free". Changes raise PropertyChanged for the properties derived from them.
 * GetStandartRatios fills a collection with the built-in choices, and SetName lets callers replace
 * the pair later.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace DorreTor.upload
{
    public class Ratio : INotifyPropertyChanged
    {
        public int _first;

        private bool _isInverse;

        private double _rate;

        public int _second;

        public bool IsInverse
        {
            get { return _isInverse; }
            set
            {
                if (_isInverse != value)
                {
                    _isInverse = value;
                    // Name and RateString are derived from this flag, so they are announced.
                    // RateStringFullMode ignores the flag.
                    NotifyPropertyChanged("Name");
                    NotifyPropertyChanged("RateString");
                }
            }
        }

        /// <summary>
        /// NameFullMode must not be null, because Name and Rate both call Equals on it.
        /// </summary>
        public string Name
        {
            get
            {
                if (NameFullMode.Equals("free"))
                {
                    return string.Format("{0}:{1}", _first, _second);
                }
                else
                {
                    if (!IsInverse) return string.Format("{0}:{1}", _first, _second);
                    return string.Format("{1}:{0}", _first, _second);
                }
            }
        }

        public string NameFullMode { get; set; }

        public double Rate
        {
            set
            {
                if (value != _rate)
                {
                    _rate = value;
                    NotifyPropertyChanged("RateString");
                }
            }
            get
            {
                if (NameFullMode.Equals("free"))
                {
                    return _rate;
                }
                else
                {
                    if (!IsInverse) return _rate;
                    // For example, a 16:9 entry with a stored rate of 1.78 returns about 0.5618
                    // when inverted, and RateString shows " (0.5618)".
                    return 1.0/_rate;
                }
            }
        }

        public string RateString
        {
            get
            {
                double rate = Rate;
                // The format "0.00##" keeps two to four decimals, so 1.5 shows as " (1.50)" and
                // 1.7066 stays " (1.7066)".
                return string.Format(" ({0})", rate.ToString("0.00##"));
            }
        }

        public string RateStringFullMode
        {
            get
            {
                if (NameFullMode.Equals("free")) return string.Empty;
                else
                {
                    // This uses the stored rate rather than Rate, so the value shown here never
                    // changes with IsInverse.
                    return string.Format(" ({0})", _rate.ToString("0.00##"));
                }
            }
        }

        public Ratio(string name, int first, int second, double rate)
        {
            // NameFullMode is set first because the Rate getter reads it. The rate is assigned
            // before the pair, and setting IsInverse to false changes nothing on a new instance.
            NameFullMode = name;
            Rate = rate;
            _first = first;
            _second = second;
            IsInverse = false;
        }

        public static void GetStandartRatios(ObservableCollection<Ratio> ratios)
        {
            // The collection is cleared first, so calling this again leaves only the built-in
            // entries and never duplicates them.
            ratios.Clear();
            ratios.Add(new Ratio("free", 1, 1, 1));
            ratios.Add(new Ratio("same as image", 1, 1, 1));
            ratios.Add(new Ratio("1:1", 1, 1, 1));
            ratios.Add(new Ratio("2:1", 1, 2, 2));
            ratios.Add(new Ratio("3:2", 3, 2, 1.5));
            ratios.Add(new Ratio("4:3", 4, 3, 1.33));
            ratios.Add(new Ratio("5:3", 5, 3, 1.66));
            ratios.Add(new Ratio("5:4", 5, 4, 1.25));
            ratios.Add(new Ratio("7:5", 7, 5, 1.4));
            ratios.Add(new Ratio("9:7", 9, 7, 1.28));
            ratios.Add(new Ratio("12:10", 12, 10, 1.2));
            ratios.Add(new Ratio("16:9", 16, 9, 1.78));
            ratios.Add(new Ratio("16:10", 16, 10, 1.6));
            ratios.Add(new Ratio("1.7066", 1024, 600, 1.7066));
            ratios.Add(new Ratio("A4, A3,...", 297, 210, 1.41));
            ratios.Add(new Ratio("US Letter", 129, 100, 1.29));
            ratios.Add(new Ratio("Cinema 1", 185, 100, 1.85));
            ratios.Add(new Ratio("Cinema 2", 235, 100, 2.35));
        }

        protected void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Only Name is announced, because the rate is stored separately and does not change here.
        /// </summary>
        public void SetName(int first, int second)
        {
            _first = first;
            _second = second;
            NotifyPropertyChanged("Name");
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
