/*
 * Keeps tile image URLs and per-TID tile data in a LINQ to SQL database file in isolated storage.
 * Each static helper opens its own context, which creates the file on first use, then reads or
 * changes rows and submits once. Image URLs are synced as a whole set, and tile data is upserted
 * by TID or pruned to a list of TIDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace DorreTor.module
{
    public class LoveDataContext : DataContext
    {
        // Pass the connection string to the base class.
        public static string DBConnectionString = "Data Source=isostore:/tile.sdf";

        public Table<TileImage> TileImages;
        public Table<TileData> TileDatas;
        // Initialize the data context with the specified connection string.
        public LoveDataContext()
            : base(DBConnectionString)
        {
            // Create the database if it does not exist.
            if (DatabaseExists() == false)
            {
                CreateDatabase();
            }
        }

        /// <summary>
        /// Returns true if any given URL is not yet stored; with stored {a,b} and input {b,c} the
        /// count is 1, so the result is true, while an empty list gives false.
        /// </summary>
        public static bool CheckTileImage(IList<string> url)
        {
            using (LoveDataContext dc = new LoveDataContext())
            {
                var old = dc.TileImages.Select(o => o.Url).ToList();
                var count = url.Count(o => !old.Contains(o));
                return count > 0;
            }
        }

        public static void SetTileImage(IList<string> url)
        {
            using (LoveDataContext dc = new LoveDataContext())
            {
                var old = dc.TileImages.Select(o => o.Url).ToList();
                var items = url.Where(o => !old.Contains(o));
                // Nothing changes unless at least one URL is new, so extra stored rows remain when
                // every input URL already exists.
                if (items.Count() > 0)
                {
                    var all = dc.TileImages.ToList();
                    // Stored rows whose URL is absent from the input are removed, so with stored
                    // {a,b} and input {b,c} the table ends as {b,c} after one submit.
                    var del = all.Where(o => !url.Contains(o.Url));
                    dc.TileImages.DeleteAllOnSubmit<TileImage>(del);

                    foreach (var item in items)
                    {
                        dc.TileImages.InsertOnSubmit(new TileImage { Url = item });
                    }
                    dc.SubmitChanges();
                }
            }
        }

        public static TileData GetTile(int tid)
        {
            using (LoveDataContext dc = new LoveDataContext())
            {
                // Returns null when no row has this TID; TID is not a key, so the first match is
                // used.
                var item = dc.TileDatas.FirstOrDefault(o => o.TID == tid);
                return item;
            }
        }

        public static void SetTile(int tid, string url, string title)
        {
            using (LoveDataContext dc = new LoveDataContext())
            {
                var item = dc.TileDatas.FirstOrDefault(o => o.TID == tid);
                if (item == null)
                {
                    // The new row is tracked by the context, so the fields set below are saved by
                    // the same submit.
                    item = new TileData { TID = tid };
                    dc.TileDatas.InsertOnSubmit(item);
                }

                item.Url = url;
                item.Title = title;
                dc.SubmitChanges();
            }
        }

        public static void ClearTile(IList<int> array)
        {
            using (LoveDataContext dc = new LoveDataContext())
            {
                var all = dc.TileDatas.ToList();
                // Keeps only rows whose TID is listed, so an empty list deletes every row.
                var del = all.Where(o => !array.Contains(o.TID));
                if (del.Count() > 0)
                {
                    dc.TileDatas.DeleteAllOnSubmit<TileData>(del);
                    dc.SubmitChanges();
                }
            }
        }
    }

    [Table]
    public class TileData
    {
        /// <summary>
        /// The database assigns this value on insert, and AutoSync copies it back to the object.
        /// </summary>
        [Column(IsPrimaryKey = true,
           IsDbGenerated = true,
           DbType = "INT NOT NULL Identity",
           CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }
        [Column]
        public int TID { get; set; }
        [Column]
        public string Url { get; set; }
        [Column]
        public string Title { get; set; }
    }

    [Table]
    public class TileImage
    {
        [Column(IsPrimaryKey = true,
            IsDbGenerated = true,
            DbType = "INT NOT NULL Identity",
            CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int ID { get; set; }
        [Column]
        public string Url { get; set; }
    }
}
