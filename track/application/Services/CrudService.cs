using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;
using System.Linq;
using System.Reflection;
using track.domain.Filters;
using track.infrastructure.data;
using track.infrastructure.logging;

namespace track.application.Services
{
    /// <summary>
    /// Reads and writes the DTOs of track.domain.Entities. A DTO names its table with [Table] and
    /// its Guid key with [Key]; each other public read/write property without [NotMapped] is a
    /// column of the same name.
    /// </summary>
    public class CrudService
    {
        private readonly Db db;

        public CrudService(Db db)
        {
            this.db = db;
        }

        public T Get<T>(Guid id) where T : class, new()
        {
            // Returns null when no row has that key.
            return Select<T>(" WHERE " + Key<T>().Name + " = @p0", id).FirstOrDefault();
        }

        public List<T> GetAll<T>() where T : class, new()
        {
            return Select<T>("");
        }

        public List<T> GetByColumn<T>(object value, string column) where T : class, new()
        {
            return Select<T>(" WHERE " + Column<T>(column).Name + " = @p0", value);
        }

        public List<T> GetByFilters<T>(IEnumerable<CrudFilter> filters) where T : class, new()
        {
            var list = filters.ToList();
            // Each filter becomes "column operator @pN", where N is its position, and the values
            // follow in the same order. Column names come from the DTO's properties. With no
            // filters the whole table is read.
            string where = string.Join(" AND ", list.Select((f, i) => Column<T>(f.Column).Name + " " + f.Operator + " @p" + i));
            return Select<T>(list.Count == 0 ? "" : " WHERE " + where, list.Select(f => f.Value).ToArray());
        }

        /// <summary>Inserts the item; an empty key is filled with a new Guid first.</summary>
        public bool Add<T>(T item) where T : class
        {
            PropertyInfo key = Key<T>();
            // Only Guid keys work here; for any other key type the cast throws.
            if ((Guid)key.GetValue(item) == Guid.Empty)
            {
                key.SetValue(item, Guid.NewGuid());
            }
            var columns = Columns<T>();
            string sql = "INSERT INTO " + Table<T>() + " (" + string.Join(", ", columns.Select(c => c.Name)) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "@p" + i)) + ")";
            // True only when exactly one row is inserted. A failed statement gives -1 from Run,
            // and so false.
            return Run(sql, columns.Select(c => c.GetValue(item)).ToArray()) == 1;
        }

        public bool Update<T>(T item) where T : class
        {
            PropertyInfo key = Key<T>();
            // The key is left out of SET and passed as the last parameter, after the columns.
            var columns = Columns<T>().Where(c => c != key).ToList();
            string sql = "UPDATE " + Table<T>() + " SET " + string.Join(", ", columns.Select((c, i) => c.Name + " = @p" + i))
                + " WHERE " + key.Name + " = @p" + columns.Count;
            return Run(sql, columns.Select(c => c.GetValue(item)).Concat(new[] { key.GetValue(item) }).ToArray()) == 1;
        }

        public bool Delete<T>(Guid id) where T : class
        {
            // True for any number of deleted rows, where Add and Update need exactly one.
            return Run("DELETE FROM " + Table<T>() + " WHERE " + Key<T>().Name + " = @p0", id) > 0;
        }

        public bool DeleteByColumn<T>(object value, string column) where T : class
        {
            return Run("DELETE FROM " + Table<T>() + " WHERE " + Column<T>(column).Name + " = @p0", value) > 0;
        }

        /// <summary>
        /// Errors are logged and returned as -1, never thrown.
        /// </summary>
        private int Run(string sql, params object[] values)
        {
            try
            {
                return db.Execute(sql, values);
            }
            catch (Exception ex)
            {
                AppLog.Log.Error("CrudService: " + sql, ex);
                return -1;
            }
        }

        private List<T> Select<T>(string where, params object[] values) where T : class, new()
        {
            DataTable table = db.Query("SELECT * FROM " + Table<T>() + where, values);
            var columns = Columns<T>();
            var list = new List<T>();
            foreach (DataRow row in table.Rows)
            {
                var item = new T();
                foreach (var column in columns)
                {
                    // Properties with no matching column, or with a null value, keep their
                    // default.
                    if (table.Columns.Contains(column.Name) && row[column.Name] != DBNull.Value)
                    {
                        Type type = Nullable.GetUnderlyingType(column.PropertyType) ?? column.PropertyType;
                        object value = row[column.Name];
                        // Nullable properties convert to their underlying type. Convert.ChangeType
                        // handles types that differ, such as long to int, and throws when it
                        // cannot convert.
                        column.SetValue(item, type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type));
                    }
                }
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// A DTO without [Table] throws here.
        /// </summary>
        private static string Table<T>() => typeof(T).GetCustomAttribute<TableAttribute>().Name;

        /// <summary>
        /// A DTO without a [Key] property throws here.
        /// </summary>
        private static PropertyInfo Key<T>() => Columns<T>().First(p => p.IsDefined(typeof(KeyAttribute)));

        /// <summary>
        /// The match ignores case and puts the property's own name into the SQL. An unknown name
        /// throws.
        /// </summary>
        private static PropertyInfo Column<T>(string name) => Columns<T>().First(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Both SELECT mapping and INSERT use this list, so each new read/write property needs a
        /// matching column or [NotMapped].
        /// </summary>
        private static List<PropertyInfo> Columns<T>() => typeof(T).GetProperties()
            .Where(p => p.CanRead && p.CanWrite && !p.IsDefined(typeof(NotMappedAttribute))).ToList();
    }
}
