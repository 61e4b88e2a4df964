/*
 * Holds one bindable boolean, BarVis, that raises a change notification when its value is set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using DorreTor.data;

namespace DorreTor.module
{
    public class DetailItemVis : NotifyBaseClass
    {
        private bool barVis;
        public bool BarVis
        {
            get
            {
                return barVis;
            }
            set
            {
                // Assigning the value it already holds does nothing and raises no notification.
                if (barVis != value)
                {
                    barVis = value;
                    this.NotifyPropertyChanged(p => p.BarVis);
                }
            }
        }
    }
}
