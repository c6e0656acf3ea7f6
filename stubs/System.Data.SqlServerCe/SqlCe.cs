// Stand-in for SQL Server Compact (System.Data.SqlServerCe, not served and not on Linux): the client
// classes hand on to SQLite (Mono.Data.Sqlite) with the file named by Data Source, translating the
// SQL CE statements the project sends that SQLite lacks.
using System;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString;

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal SqliteConnection Inner { get; private set; }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set
            {
                _connectionString = value;
                Inner = new SqliteConnection("Data Source=" + SqlCeEngine.GetDataSource(value));
            }
        }

        public override string Database { get { return string.Empty; } }
        public override string DataSource { get { return Inner.DataSource; } }
        public override string ServerVersion { get { return Inner.ServerVersion; } }
        public override ConnectionState State { get { return Inner.State; } }

        public override void Open()
        {
            string fileName = SqlCeEngine.GetDataSource(_connectionString);
            if (!IO.File.Exists(fileName))
                throw new InvalidOperationException("The database file cannot be found: " + fileName);
            Inner.Open();
        }

        public override void Close() { Inner.Close(); }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { return Inner.BeginTransaction(isolationLevel); }
        protected override DbCommand CreateDbCommand() { return Inner.CreateCommand(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>SQLite for the SQL CE statements that SQLite does not know.</summary>
        internal static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.TABLES", "(SELECT name COLLATE NOCASE AS TABLE_NAME FROM sqlite_master WHERE type = 'table')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"INFORMATION_SCHEMA\.COLUMNS", "(SELECT m.name COLLATE NOCASE AS TABLE_NAME, c.name COLLATE NOCASE AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type = 'table')", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bnvarchar\s*\(\s*max\s*\)", "TEXT", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"^\s*TRUNCATE\s+TABLE\b", "DELETE FROM", RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Unlike the SQL Server Compact class, this is not a DbCommand: it offers only
    /// ExecuteNonQuery, with no readers, scalars or parameters, and its text is translated for
    /// SQLite before it runs.
    /// </summary>
    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SqliteCommand _inner;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            _inner = new SqliteCommand(SqlCeConnection.Translate(commandText), connection.Inner);
        }

        public int ExecuteNonQuery()
        {
            return _inner.ExecuteNonQuery();
        }

        public void Dispose()
        {
            _inner.Dispose();
        }
    }

    public sealed class SqlCeDataAdapter : IDisposable
    {
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection selectConnection)
        {
            Inner = new SqliteDataAdapter(SqlCeConnection.Translate(selectCommandText), selectConnection.Inner);
        }

        internal SqliteDataAdapter Inner { get; private set; }

        private string _tableName;

        /// <summary>
        /// Like SQL CE, a computed column of integers (COUNT, MAX, MIN of an int column) is an int,
        /// where SQLite would hand back a 64-bit integer.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            DataTable loaded = new DataTable();
            int count = Inner.Fill(loaded);
            System.Collections.Generic.HashSet<string> computed = new System.Collections.Generic.HashSet<string>();
            using (IDataReader reader = Inner.SelectCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                foreach (DataRow column in reader.GetSchemaTable().Rows)
                {
                    string baseTable = column["BaseTableName"] as string;
                    _tableName = _tableName ?? baseTable;
                    if (string.IsNullOrEmpty(baseTable))
                        computed.Add((string)column["ColumnName"]);
                }
            }
            foreach (DataColumn column in loaded.Columns)
            {
                if (!dataTable.Columns.Contains(column.ColumnName))
                    dataTable.Columns.Add(column.ColumnName, column.DataType == typeof(long) && computed.Contains(column.ColumnName) ? typeof(int) : column.DataType);
            }
            foreach (DataRow row in loaded.Rows)
                dataTable.Rows.Add(row.ItemArray);
            dataTable.AcceptChanges();
            return count;
        }

        public int Update(DataTable dataTable)
        {
            if (Inner.UpdateCommand == null && !string.IsNullOrEmpty(_tableName))
                Inner.UpdateCommand = UniqueIndexUpdate(dataTable);
            return Inner.Update(dataTable);
        }

        /// <summary>
        /// SQL CE takes the columns of a unique index as the key of a table without a primary key;
        /// SQLite's reader reports no such key, so the update statement is made here from the index.
        /// </summary>
        private SqliteCommand UniqueIndexUpdate(DataTable dataTable)
        {
            SqliteConnection connection = Inner.SelectCommand.Connection;
            Func<string, string, string[]> names = (sql, name) =>
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, connection))
                {
                    cmd.Parameters.Add(new SqliteParameter("@name", name));
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
                        while (reader.Read())
                            result.Add(reader.GetString(0));
                        return result.ToArray();
                    }
                }
            };
            if (names("SELECT name FROM pragma_table_info(@name) WHERE pk > 0", _tableName).Length > 0)
                return null;
            string index = names("SELECT name FROM pragma_index_list(@name) WHERE \"unique\" = 1 ORDER BY seq", _tableName).FirstOrDefault();
            if (index == null)
                return null;
            string[] keys = names("SELECT name FROM pragma_index_info(@name) ORDER BY seqno", index);

            SqliteCommand update = new SqliteCommand(connection);
            DataColumn[] columns = dataTable.Columns.Cast<DataColumn>().ToArray();
            update.CommandText = "UPDATE \"" + _tableName + "\" SET " + string.Join(", ", columns.Select((c, i) => "\"" + c.ColumnName + "\" = @v" + i))
                + " WHERE " + string.Join(" AND ", keys.Select((k, i) => "\"" + k + "\" = @k" + i));
            for (int i = 0; i < columns.Length; i++)
                update.Parameters.Add(new SqliteParameter("@v" + i) { SourceColumn = columns[i].ColumnName });
            for (int i = 0; i < keys.Length; i++)
                update.Parameters.Add(new SqliteParameter("@k" + i) { SourceColumn = keys[i], SourceVersion = DataRowVersion.Original });
            return update;
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public sealed class SqlCeCommandBuilder
    {
        private readonly SqliteCommandBuilder _inner;

        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            _inner = new SqliteCommandBuilder(adapter.Inner);
        }
    }

    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        /// <summary>Creates the empty database file; an existing file is an error.</summary>
        public void CreateDatabase()
        {
            string fileName = GetDataSource(_connectionString);
            if (IO.File.Exists(fileName))
                throw new InvalidOperationException("The database file already exists: " + fileName);
            SqliteConnection.CreateFile(fileName);
        }

        public void Dispose()
        {
        }

        internal static string GetDataSource(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object dataSource;
            if (!builder.TryGetValue("Data Source", out dataSource))
                throw new ArgumentException("The connection string names no Data Source");
            return Convert.ToString(dataSource);
        }
    }
}
