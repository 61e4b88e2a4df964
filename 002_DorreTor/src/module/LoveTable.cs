/*
 * Maps LoveTable rows with LINQ to SQL to a local database file in isolated storage. LoveDataDb is
 * the context that opens that file and exposes the rows as a queryable table.
 */
using System;////String
using System.Data.Linq; ////DataContext, Table, EntitySet
using System.Data.Linq.Mapping;////TableAttribute, ColumnAttribute

namespace DorreTor.module
{
    [Table]
    public class LoveTable
    {
        /// <summary>
        /// The database assigns Id on insert, so new rows leave it unset.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { set; get; }
        [Column]
        public String small { set; get; }
        [Column]
        public string number { set; get; }
        [Column]
        public string orangeImg { set; get; }
    }

    public class LoveDataDb : DataContext
    {
        /// <summary>
        /// The connection string points at LoveDataDb.sdf in the app's isolated storage.
        /// </summary>
        public LoveDataDb()
            : base("Data Source='isostore:/LoveDataDb.sdf'")
        {
        }

        public Table<LoveTable> LoveTable
        {
            get
            {
                return this.GetTable<LoveTable>();
            }
        }
    }
}
