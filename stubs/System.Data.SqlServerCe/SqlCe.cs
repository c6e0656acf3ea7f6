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
            if (!IO.File.Exists(SqlCeEngine.GetDataSource(_connectionString)))
                throw new InvalidOperationException("The database file cannot be found: " + SqlCeEngine.GetDataSource(_connectionString));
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

        /// <summary>
        /// Like SQL CE, a computed column of integers (COUNT, MAX, MIN of an int column) is an int,
        /// where SQLite would hand back a 64-bit integer.
        /// </summary>
        public int Fill(DataTable dataTable)
        {
            using (IDataReader reader = Inner.SelectCommand.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
            {
                foreach (DataRow column in reader.GetSchemaTable().Rows)
                {
                    Type type = (Type)column["DataType"];
                    if (type == typeof(long) && string.IsNullOrEmpty(Convert.ToString(column["BaseTableName"])))
                        type = typeof(int);
                    if (!dataTable.Columns.Contains((string)column["ColumnName"]))
                        dataTable.Columns.Add((string)column["ColumnName"], type);
                }
            }
            return Inner.Fill(dataTable);
        }

        public int Update(DataTable dataTable)
        {
            return Inner.Update(dataTable);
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
