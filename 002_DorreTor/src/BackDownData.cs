/*
 * Copies the entries App.Current.backs holds at construction into a new ObservableCollection.
 * Entries added or removed later do not appear in lis, though each shared entry still raises its
 * own change notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace DorreTor
{
    public class BackDownData
    {
        public IList<BackDowload> lis { get; set; }
        public BackDownData()
        {
            lis = new ObservableCollection<BackDowload>();
            foreach (BackDowload item in App.Current.backs)
            {
                lis.Add(item);
            }
        }
    }
}
