/*
 * Data for a recommendation header: an observable list of text ads plus a `Silder`. `Silder` holds
 * slide items and a width that raises change notification, so bound layout follows width changes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DorreTor.api;

namespace DorreTor.data
{
    public class RecoamdHeader
    {
        public IList<ApiAdvText> adv_text { get; set; }
        public Silder Slide { get; set; }

        public RecoamdHeader()
        {
            adv_text = new ObservableCollection<ApiAdvText>();
            Slide = new Silder();
        }
    }

    public class Silder:NotifyBaseClass
    {
        private int _width;

        public int width
        {
            get { return _width; }
            // A notification is raised on every set, even when the value is unchanged.
            set
            {
                _width = value; 
                NotifyPropertyChanged("width");
            }
        }
        public IList<ApiSilder> list { get; set; }

        public Silder()
        {
            list = new ObservableCollection<ApiSilder>();
        }
    }
}
