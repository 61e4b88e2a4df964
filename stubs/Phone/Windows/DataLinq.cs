// Stand-in for LINQ to SQL on the phone (System.Data.Linq): a DataContext over one file in the
// app's isolated storage ("isostore:/x.sdf"), Table<T> queryable over its rows,
// InsertOnSubmit/DeleteOnSubmit/SubmitChanges persist (rows kept as JSON).
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace System.Data.Linq.Mapping
{
    public enum AutoSync { Default, Always, Never, OnInsert, OnUpdate }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TableAttribute : Attribute { public string Name { get; set; } }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class ColumnAttribute : Attribute
    {
        public bool IsPrimaryKey { get; set; }
        public bool IsDbGenerated { get; set; }
        public string DbType { get; set; }
        public bool CanBeNull { get; set; }
        public AutoSync AutoSync { get; set; }
        public string Name { get; set; }
        public bool IsVersion { get; set; }
        public string Storage { get; set; }
    }
}

namespace System.Data.Linq
{
    using System.Data.Linq.Mapping;

    internal interface ITable
    {
        void Load(JsonArray rows);
        JsonArray Save();
        void Commit();
    }

    public sealed class Table<TEntity> : IQueryable<TEntity>, ITable where TEntity : class
    {
        readonly List<TEntity> rows = new List<TEntity>();
        readonly List<TEntity> inserts = new List<TEntity>();
        readonly List<TEntity> deletes = new List<TEntity>();
        IQueryable<TEntity> Query { get { return rows.AsQueryable(); } }

        public void InsertOnSubmit(TEntity entity) { inserts.Add(entity); }
        public void InsertAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity { foreach (var e in entities) inserts.Add(e); }
        /// <summary>
        /// LINQ to SQL throws for an entity the context does not track, but this stub queues
        /// anything, and an entity not among the rows is silently skipped at commit.
        /// </summary>
        public void DeleteOnSubmit(TEntity entity) { deletes.Add(entity); }
        public void DeleteAllOnSubmit<TSubEntity>(IEnumerable<TSubEntity> entities) where TSubEntity : TEntity { foreach (var e in entities.ToList()) deletes.Add(e); }
        /// <summary>
        /// Does nothing in this stub, so the entity is neither tracked nor stored, unlike LINQ to
        /// SQL, where Attach makes the context track the entity so its later changes are submitted.
        /// </summary>
        public void Attach(TEntity entity) { }

        void ITable.Commit()
        {
            foreach (var d in deletes) rows.Remove(d);
            var key = typeof(TEntity).GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>()?.IsDbGenerated == true);
            foreach (var i in inserts)
            {
                if (key != null && key.PropertyType == typeof(int))
                    key.SetValue(i, rows.Count == 0 ? 1 : rows.Max(r => (int)key.GetValue(r)) + 1);
                rows.Add(i);
            }
            inserts.Clear(); deletes.Clear();
        }

        void ITable.Load(JsonArray data)
        {
            rows.Clear();
            foreach (var r in data) rows.Add(r.Deserialize<TEntity>());
        }

        JsonArray ITable.Save()
        {
            var a = new JsonArray();
            foreach (var r in rows) a.Add(JsonSerializer.SerializeToNode(r));
            return a;
        }

        public Type ElementType { get { return typeof(TEntity); } }
        public Expression Expression { get { return Query.Expression; } }
        public IQueryProvider Provider { get { return Query.Provider; } }
        public IEnumerator<TEntity> GetEnumerator() { return rows.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DataContext : IDisposable
    {
        readonly string file;
        readonly Dictionary<Type, ITable> tables = new Dictionary<Type, ITable>();

        public DataContext(string fileOrConnection)
        {
            var m = Text.RegularExpressions.Regex.Match(fileOrConnection, @"isostore:/?([^';]+)");
            file = m.Success ? m.Groups[1].Value : fileOrConnection;
            foreach (var f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Table<>))
                    f.SetValue(this, Table(f.FieldType.GetGenericArguments()[0]));
        }

        static IsolatedStorageFile Store { get { return IsolatedStorageFile.GetUserStoreForApplication(); } }

        ITable Table(Type t)
        {
            if (tables.TryGetValue(t, out var table)) return table;
            table = (ITable)Activator.CreateInstance(typeof(Table<>).MakeGenericType(t), true);
            tables[t] = table;
            if (Store.FileExists(file))
            {
                using (var s = Store.OpenFile(file, FileMode.Open))
                {
                    var doc = s.Length == 0 ? null : JsonNode.Parse(s) as JsonObject;
                    if (doc != null && doc[t.FullName] is JsonArray rows) table.Load(rows);
                }
            }
            return table;
        }

        public Table<TEntity> GetTable<TEntity>() where TEntity : class { return (Table<TEntity>)Table(typeof(TEntity)); }
        public bool DatabaseExists() { return Store.FileExists(file); }
        public void CreateDatabase() { using (var s = Store.CreateFile(file)) { var b = Text.Encoding.UTF8.GetBytes("{}"); s.Write(b, 0, b.Length); } }
        public void DeleteDatabase() { Store.DeleteFile(file); }

        public void SubmitChanges()
        {
            JsonObject doc = null;
            if (Store.FileExists(file))
                using (var s = Store.OpenFile(file, FileMode.Open)) doc = s.Length == 0 ? null : JsonNode.Parse(s) as JsonObject;
            doc = doc ?? new JsonObject();
            foreach (var kv in tables)
            {
                kv.Value.Commit();
                doc[kv.Key.FullName] = kv.Value.Save();
            }
            using (var s = Store.OpenFile(file, FileMode.Create))
            {
                var b = Text.Encoding.UTF8.GetBytes(doc.ToJsonString());
                s.Write(b, 0, b.Length);
            }
        }

        /// <summary>
        /// Empty in this stub, unlike LINQ to SQL, which releases its connection here.
        /// </summary>
        public void Dispose() { }
    }
}
