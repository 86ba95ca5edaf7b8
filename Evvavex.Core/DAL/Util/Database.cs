/*
 * Runs SQLite statements for the core: Execute, Scalar, Rows and Query each open a fresh
 * connection and dispose it before returning. The first time Open sees a connection string in this
 * process, it creates the folder if needed and runs the embedded Schema.sql script. Values go
 * through ToDb on the way in, which turns a DateTime into UTC text. When Query fills typed
 * objects, values come back through FromDb.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Reflection;
using Evvavex.Core.Configuration;

namespace Evvavex.Core.DAL.Util
{
    /// <summary>
    /// Opens the local SQLite database, creating its schema (Schema.sql) on first use, and runs
    /// parameterised statements. Parameters are given as name, value pairs.
    /// </summary>
    public static class Database
    {
        /// <summary>
        /// Text form of every stored DateTime, to the second and with no zone marker; readers parse
        /// it back as UTC.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Connection strings whose schema has already run in this process; it is shared across
        /// threads, hence the lock in Open.
        /// </summary>
        private static readonly HashSet<string> Created = new HashSet<string>();

        /// <summary>
        /// One database file per employee and campaign under the LocalDbFolder setting.
        /// </summary>
        public static string ConnectionStringFor(int employeeId, string campUID)
        {
            // Characters invalid in file names split the campaign UID, and the parts are rejoined
            // with underscores: employee 7 with campaign "a/b" gives evvavex_7_a_b.db, and a null
            // UID gives evvavex_7_.db.
            string fileName = "evvavex_" + employeeId + "_" + string.Join("_", (campUID ?? "").Split(Path.GetInvalidFileNameChars())) + ".db";
            return "Data Source=" + Path.Combine(CoreSettings.LocalDbFolder, fileName) + ";Default Timeout=30";
        }

        public static SQLiteConnection Open(string connectionString)
        {
            var builder = new SQLiteConnectionStringBuilder(connectionString);
            // Only the folder is created here; SQLite creates the file itself when the connection
            // opens.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(builder.DataSource)));
            var con = new SQLiteConnection(connectionString);
            con.Open();
            // The check is on the exact string and only lasts for the process, so after a restart
            // the script runs again on an existing file and has to cope with tables that are
            // already there.
            lock (Created)
            {
                if (!Created.Contains(connectionString))
                {
                    using (var stream = typeof(Database).Assembly.GetManifestResourceStream("Evvavex.Core.Schema.sql"))
                    using (var reader = new StreamReader(stream))
                    using (var cmd = new SQLiteCommand(reader.ReadToEnd(), con))
                    {
                        cmd.ExecuteNonQuery();
                    }
                    // The string is recorded only after the script succeeds, so a failed run is
                    // tried again on the next Open.
                    Created.Add(connectionString);
                }
            }
            return con;
        }

        public static int Execute(string connectionString, string sql, params object[] parameters)
        {
            using (var con = Open(connectionString))
            using (var cmd = Command(con, sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(string connectionString, string sql, params object[] parameters)
        {
            using (var con = Open(connectionString))
            using (var cmd = Command(con, sql, parameters))
            {
                var value = cmd.ExecuteScalar();
                // SQL NULL and a query with no rows both come back as null, which callers read as
                // "not found".
                return value == DBNull.Value ? null : value;
            }
        }

        /// <summary>
        /// Each row as an array of its column values, DBNull given as null.
        /// </summary>
        public static List<object[]> Rows(string connectionString, string sql, params object[] parameters)
        {
            var rows = new List<object[]>();
            using (var con = Open(connectionString))
            using (var cmd = Command(con, sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new object[reader.FieldCount];
                    for (int i = 0; i < row.Length; i++)
                    {
                        row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Fills a T per row, matching columns to properties by name; columns without a property
        /// are skipped.
        /// </summary>
        public static List<T> Query<T>(string connectionString, string sql, params object[] parameters) where T : new()
        {
            var items = new List<T>();
            using (var con = Open(connectionString))
            using (var cmd = Command(con, sql, parameters))
            using (var reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    var item = new T();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // Columns are matched to public properties by exact, case-sensitive name;
                        // a NULL column leaves the property at its default.
                        PropertyInfo property = typeof(T).GetProperty(reader.GetName(i));
                        if (property != null && !reader.IsDBNull(i))
                        {
                            property.SetValue(item, FromDb(reader.GetValue(i), property.PropertyType));
                        }
                    }
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// Inserts the named properties of item into table and returns the new row id.
        /// </summary>
        public static long Insert(string connectionString, string table, object item, IEnumerable<string> columns)
        {
            var names = new List<string>(columns);
            var parameters = new List<object>();
            foreach (string name in names)
            {
                parameters.Add("@" + name);
                parameters.Add(ToDb(item.GetType().GetProperty(name).GetValue(item)));
            }
            // Table and column names go into the SQL text rather than being bound; columns a, b
            // give "INSERT INTO t (a, b) VALUES (@a, @b); SELECT last_insert_rowid();".
            string sql = "INSERT INTO " + table + " (" + string.Join(", ", names) + ") VALUES (@" + string.Join(", @", names) + "); SELECT last_insert_rowid();";
            return Convert.ToInt64(Scalar(connectionString, sql, parameters.ToArray()));
        }

        public static object ToDb(object value)
        {
            if (value is DateTime)
            {
                // ToUniversalTime treats an Unspecified value as local time, so only values with
                // Kind Utc are stored unchanged.
                return ((DateTime)value).ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture);
            }
            return value;
        }

        private static object FromDb(object value, Type type)
        {
            // Unwraps Nullable<T>, so a DateTime? or long? property is converted to its underlying
            // type.
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target == typeof(DateTime))
            {
                // The stored text has no zone, so it is read as UTC and returned with Kind Utc,
                // matching ToDb.
                return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            }
            if (target == typeof(string))
            {
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            // SQLite integers arrive as long; ChangeType narrows them, for example to int, and
            // throws when the value does not fit.
            return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
        }

        private static SQLiteCommand Command(SQLiteConnection con, string sql, object[] parameters)
        {
            var cmd = new SQLiteCommand(sql, con);
            // Parameters come as name, value pairs; a trailing name with no value is ignored, and
            // a null value is bound as SQL NULL.
            for (int i = 0; i + 1 < parameters.Length; i += 2)
            {
                cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1] ?? DBNull.Value);
            }
            return cmd;
        }
    }
}
