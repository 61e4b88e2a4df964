/*
 * Holds header data for a search result view: a list of preview images, a Vier flag for the
 * header, and in BtnView a flag for whether a further button shows. The setters raise change
 * notifications even when the value has not changed.
 */
using System.Collections.Generic;
using DorreTor.api;
using System.Collections.ObjectModel;

namespace DorreTor.data
{
    public class HeadData : NotifyBaseClass
    {
        public IList<ApiItem> ImgData { get; set; }

        public BtnView btnView { get; set; }

        public HeadData()
        {
            ImgData = new ObservableCollection<ApiItem>();
            btnView = new BtnView();
        }
        private bool _Vier;
        public bool Vier
        {
            get { return _Vier; }
            set { _Vier = value; NotifyPropertyChanged("Vier"); }
        }


        public class BtnView : NotifyBaseClass
        {
            private bool _btnVis;

            public bool btnVis
            {
                get { return _btnVis; }
                set { _btnVis = value; NotifyPropertyChanged("btnVis"); }
            }

        }

    }
}
