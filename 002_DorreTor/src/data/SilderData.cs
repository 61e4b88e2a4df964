/*
 * Holds the slider page's image list, copied at construction from the app store under "list", and
 * the Vier preview flag that the page sets and clears.
 */
using System.Collections.Generic;

using System.Collections.ObjectModel;

namespace DorreTor.data
{
    public class SilderData : NotifyBaseClass
    {
        private bool vier = false;

        public IList<ImgState.ISte> list { get; set; }

        public SilderData()
        {
            list = new ObservableCollection<ImgState.ISte>();
            IList<ImgState.ISte> myList =  App.Current.Get<IList<ImgState.ISte>>("list");

            // A missing stored list leaves the collection empty.
            if (myList == null)
                return;
            foreach (ImgState.ISte item in myList)
            {
                list.Add(item);
            }
        }

        public bool Vier
        {
            get { return vier; }
            set {
                // Notifies only on a real change, so repeated sets raise no event.
                if(vier!=value)
                {
                    this.vier = value;

                    this.NotifyPropertyChanged("Vier");
                }
             }
        }
    }
}
