/*
 * Base for bindable objects: raises PropertyChanged by name and holds a Busy flag that the paging
 * classes use to block overlapping requests.
 */
using System.ComponentModel;

namespace DorreTor.data
{
    public class NotifyBaseClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool busy;
        public bool Busy
        {
            set{
                // Notifies only on a real change, so setting the same value twice stays silent.
                if (busy != value)
                {
                    busy = value;
                    this.NotifyPropertyChanged(p => p.Busy);
                }
            }
            get { return busy;}
        }

    }
}
