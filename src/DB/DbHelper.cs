using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Mono.Data.Sqlite;
using milavan.BIMDesign.Core;

namespace milavan.BIMDesign.DB
{
    /// <summary>
    /// Access to the project database, the SQLite file of EBDSystem.DatabasePath. A missing file
    /// is created from schema.sql, which ships beside the add-in.
    /// </summary>
    public static class DbHelper
    {
        /// <summary>Runs a query; args bind to @p0, @p1, …</summary>
        public static DataTable Query(string sql, params object[] args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, args))
            using (var adapter = new SqliteDataAdapter(cmd))
            {
                var table = new DataTable();
                adapter.Fill(table);
                return table;
            }
        }

        /// <summary>Runs a statement; args bind to @p0, @p1, …; returns the rows changed.</summary>
        public static int Execute(string sql, params object[] args)
        {
            using (var conn = Open())
            using (var cmd = Command(conn, sql, args))
                return cmd.ExecuteNonQuery();
        }

        private static SqliteConnection Open()
        {
            string path = EBDSystem.Instance.DatabasePath;
            if (string.IsNullOrEmpty(path))
                throw new InvalidOperationException("No database file is set (DatabasePath in the settings).");
            string schema = null;
            if (!File.Exists(path))
            {
                schema = File.ReadAllText(SchemaFile());
                Directory.CreateDirectory(Path.GetDirectoryName(path));
            }
            var conn = new SqliteConnection("Data Source=" + path);
            conn.Open();
            if (schema != null)
                using (var cmd = Command(conn, schema))
                    cmd.ExecuteNonQuery();
            return conn;
        }

        private static string SchemaFile()
        {
            string dir = EBDSystem.AddInFolder;
            return new[] { Path.Combine(dir, "DB", "schema.sql"), Path.Combine(dir, "schema.sql") }.FirstOrDefault(File.Exists)
                ?? throw new FileNotFoundException("schema.sql not found beside the add-in", Path.Combine(dir, "DB", "schema.sql"));
        }

        private static SqliteCommand Command(SqliteConnection conn, string sql, params object[] args)
        {
            var cmd = new SqliteCommand(sql, conn);
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// Copies a row into the target's public fields and settable properties, matching each
        /// column to the member of the same name, case and underscores ignored
        /// (column_code = ColumnCode). NULLs and unmatched columns are skipped.
        /// </summary>
        internal static T Fill<T>(T target, DataRow row) where T : class
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance;
            var members = target.GetType().GetFields(flags).Cast<MemberInfo>()
                .Concat(target.GetType().GetProperties(flags).Where(p => p.CanWrite))
                .ToDictionary(m => Key(m.Name));
            foreach (DataColumn col in row.Table.Columns)
            {
                if (row.IsNull(col) || !members.TryGetValue(Key(col.ColumnName), out MemberInfo m))
                    continue;
                var field = m as FieldInfo;
                var prop = m as PropertyInfo;
                object value = Convert.ChangeType(row[col], field?.FieldType ?? prop.PropertyType, CultureInfo.InvariantCulture);
                if (field != null) field.SetValue(target, value);
                else prop.SetValue(target, value);
            }
            return target;
        }

        private static string Key(string name) => name.Replace("_", "").ToLowerInvariant();
    }
}
