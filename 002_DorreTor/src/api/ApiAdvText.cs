/*
 * Holds one text advert. Its colors getter advances a counter stored in App's shared dictionary,
 * so successive reads across all instances cycle through colors 1 to 6.
 */
using DorreTor.data;
using DorreTor.module;

namespace DorreTor.api
{
    public class ApiAdvText:NotifyBaseClass
    {
        public string colors
        {
            get
            {
                // A missing key reads as 0. From 0 the getter stores and returns color 1; at 6 it
                // resets and stores 1 again. So the sequence runs 1,2,3,4,5,6,1.
                int n = App.Current.Get<int>("cn");
                if (n == 6)
                {
                    n = 0;
                    App.Current.Put("cn", n);
                }
                App.Current.Put("cn", ++n);
                return ColorsSelect.GetColor(n);
            }
        }
        public string name { get; set; }

        public string detail { get; set; }

        public string image { get; set; }

        private int _adv_wid = 230;
        public int adv_wid
        {
            get { return _adv_wid; }
            // Notifies on every assignment, even when the width is unchanged.
            set
            {
                _adv_wid = value;
                NotifyPropertyChanged("adv_wid");
            }
        }
    }
}
