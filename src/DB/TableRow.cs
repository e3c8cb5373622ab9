using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace milavan.BIMDesign.DB
{
    /// <summary>
    /// Base of the table classes: the class name is the table name, each public field a column,
    /// and the key columns name one row.
    /// </summary>
    public abstract class TableRow
    {
        private readonly string[] keys;

        protected TableRow(params string[] keys) { this.keys = keys; }

        private string Table => GetType().Name;
        private List<FieldInfo> Fields => GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).ToList();
        private string KeyWhere(int first) => string.Join(" AND ", keys.Select((k, i) => k + " = @p" + (first + i)));

        protected bool RowExists(params object[] keyValues) =>
            DbHelper.Query("SELECT 1 FROM " + Table + " WHERE " + KeyWhere(0), keyValues).Rows.Count > 0;

        /// <summary>Loads the row with these key values into this object; false (and unchanged) when there is none.</summary>
        internal bool Load(params object[] keyValues)
        {
            var table = DbHelper.Query("SELECT * FROM " + Table + " WHERE " + KeyWhere(0), keyValues);
            if (table.Rows.Count > 0)
                DbHelper.Fill(this, table.Rows[0]);
            return table.Rows.Count > 0;
        }

        /// <summary>Inserts this object as a new row.</summary>
        public void Add()
        {
            var fields = Fields;
            DbHelper.Execute(string.Format("INSERT INTO {0} ({1}) VALUES ({2})", Table,
                string.Join(", ", fields.Select(f => f.Name)), string.Join(", ", fields.Select((f, i) => "@p" + i))),
                fields.Select(f => f.GetValue(this)).ToArray());
        }

        /// <summary>Writes every column of this object to the row with its key values.</summary>
        public void Update()
        {
            var fields = Fields.Where(f => !keys.Contains(f.Name)).ToList();
            DbHelper.Execute(string.Format("UPDATE {0} SET {1} WHERE {2}", Table,
                string.Join(", ", fields.Select((f, i) => f.Name + " = @p" + i)), KeyWhere(fields.Count)),
                fields.Select(f => f.GetValue(this)).Concat(keys.Select(k => GetType().GetField(k).GetValue(this))).ToArray());
        }
    }
}
