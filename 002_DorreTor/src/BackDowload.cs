using DorreTor.data;

namespace DorreTor
{
    /// <summary>
    /// One queued download. Only isPause raises change notification.
    /// </summary>
    public class BackDowload : NotifyBaseClass
    {
        public string small { get; set; }
        public string original { get; set; }
        public string name { get; set; }
        public string dlview { get; set; }
        public bool _isPause;
        public bool isPause
        {
            get { return _isPause; }
            set
            {
                // Notifies only on an actual change, so setting the same value again does not
                // refresh bindings.
                if (_isPause != value)
                {
                    _isPause = value;
                    NotifyPropertyChanged("isPause");
                }
            }
        }
    }

  
}
