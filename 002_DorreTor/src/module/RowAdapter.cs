using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace DorreTor.module
{
    /// <summary>
    /// Shows a list as rows of a fixed number of columns, for grids of thumbnails; the rows follow
    /// the source as it changes. For example 7 items in 3 columns give rows of 3, 3 and 1.
    /// </summary>
    public class RowAdapter<T> : ObservableCollection<IList<T>>
    {
        private readonly IList<T> source;
        private readonly int columns;

        public RowAdapter(IList<T> source, int columns)
        {
            this.source = source;
            this.columns = columns;
            var notify = source as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged += (s, e) => Rebuild();
            }
            Rebuild();
        }

        private void Rebuild()
        {
            Clear();
            for (int i = 0; i < source.Count; i += columns)
            {
                Add(source.Skip(i).Take(columns).ToList());
            }
        }
    }
}
