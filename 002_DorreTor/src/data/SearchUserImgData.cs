using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using DorreTor.api;
using DorreTor.module;

namespace DorreTor.data
{
    /// <summary>
    /// Results of a search by image, handed over through the ircache_list file that SearchDrayImg
    /// writes.
    /// </summary>
    public class SearchUserImgData
    {
        public IList<ApiItem> irList { get; set; }
        public SearchUserImgData()
        {
            irList = new ObservableCollection<ApiItem>();
            LoadItems();
        }
        private void LoadItems()
        {
            // The cache is read once and then deleted, so reopening the page without a new search
            // finds nothing.
            ApiList jsonList = JsonTryParse.Read<ApiList>("", "ircache_list");
            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (file.FileExists("ircache_list"))
                {
                    file.DeleteFile("ircache_list");
                }
            }

            // The file may be missing; when present it holds a list with data, since SearchDrayImg
            // only writes it when data is not null.
            if (jsonList != null)
            {
                foreach (ApiItem item in jsonList.data)
                {
                    irList.Add(item);
                }
            }
        }
    }
}
