/*
 * Observable collections of API items and tags. Each passes itself and a column count, 3 for
 * images and 2 for tags, to a RowAdapter exposed as Rows.
 */
using System.Collections.ObjectModel;
using System.Windows.Controls;
using DorreTor.api;
using System.Windows.Input;

namespace  DorreTor.module
{
    public class ImageCollection : ObservableCollection<ApiItem>
    {

        

        public string Url { get; set; }

        public RowAdapter<ApiItem> Rows { get; set; }

        public ImageCollection()
        {
            this.Rows = new RowAdapter<ApiItem>(this, 3);
        }
 
    }

    public class ImageScrollCollection : ImageCollection
    {
        public string Title { get; set; }

        public ICommand Command { get; set; }

        /// <summary>
        /// The base constructor still runs, so Rows is set up with 3 columns here too.
        /// </summary>
        public ImageScrollCollection() { }
    }

    public class TagCollection : ObservableCollection<TagItem>
    {
        public RowAdapter<TagItem> Rows { get; set; }

        public TagCollection() {
            this.Rows = new RowAdapter<TagItem>(this, 2);
        }
    }
}
