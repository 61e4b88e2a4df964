/*
 * Keeps the current selection for a looping selector data source and raises SelectionChanged when
 * it changes, while subclasses supply only the stepping through GetNext and GetPrevious relative
 * to a given item.
 */
using System;
using System.Windows.Controls;
using Microsoft.Phone.Controls.Primitives;

namespace DorreTor
{
    public abstract class LoopingDataSourceBase : ILoopingSelectorDataSource
    {
        private object selectedItem;        
        public abstract object GetNext(object relativeTo);
        public abstract object GetPrevious(object relativeTo);

        public object SelectedItem
        {
            get
            {
                return this.selectedItem;
            }

            set
            {
                // object.Equals handles null on either side. Setting the same value again, or null
                // when the selection is already null, raises no event.
                if (!object.Equals(this.selectedItem, value))
                {
                    object oldSelectedItem = this.selectedItem;
                    this.selectedItem = value;
                    this.OnSelectionChanged(oldSelectedItem, this.selectedItem);
                }
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected virtual void OnSelectionChanged(object oldSelectedItem, object newSelectedItem)
        {
            EventHandler<SelectionChangedEventArgs> handler = this.SelectionChanged;
            if (handler != null)
            {
                // The event args carry one-element arrays: the previous item as removed and the
                // new item as added. Either item may be null.
                handler(this, new SelectionChangedEventArgs(new object[]{oldSelectedItem}, new object[]{newSelectedItem}));
            }
        }
    }
}
