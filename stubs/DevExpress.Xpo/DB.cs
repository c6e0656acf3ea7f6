// Stand-in for DevExpress XPO (commercial ORM, not served): data stores that keep the persistent
// classes' tables in SQLite (Mono.Data.Sqlite) or MySQL/MariaDB (MySql.Data) through ADO.NET.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;
using MySql.Data.MySqlClient;

namespace DevExpress.Xpo.DB
{
    public enum AutoCreateOption
    {
        None,
        DatabaseAndSchema
    }

    public interface IDataStore
    {
        AutoCreateOption AutoCreateOption { get; }
        ModificationResult ModifyData(params ModificationStatement[] dmlStatements);
    }

    public class SelectStatementResultRow
    {
        public SelectStatementResultRow(object[] values) { Values = values; }
        public object[] Values { get; private set; }
    }

    public class SelectStatementResult
    {
        public SelectStatementResult(SelectStatementResultRow[] rows) { Rows = rows; }
        public SelectStatementResultRow[] Rows { get; private set; }
    }

    public class SelectedData
    {
        public SelectedData(params SelectStatementResult[] resultSet) { ResultSet = resultSet; }
        public SelectStatementResult[] ResultSet { get; private set; }
    }

    public abstract class ModificationStatement
    {
        /// <summary>The number of rows the statement must change; 0 when it is not checked.</summary>
        public int RecordsAffected { get; set; }
    }

    public class DeleteStatement : ModificationStatement
    {
        public DeleteStatement(XPClassInfo classInfo, CriteriaOperator criteria)
        {
            ClassInfo = classInfo;
            Criteria = criteria;
        }

        public XPClassInfo ClassInfo { get; private set; }
        public CriteriaOperator Criteria { get; private set; }
    }

    public class ModificationResult
    {
    }

    public class LockingException : Exception
    {
        public LockingException(string message) : base(message) { }
    }

    /// <summary>An SQL database on one open ADO.NET connection.</summary>
    public abstract class ConnectionProviderSql : IDataStore, IDisposable
    {
        protected ConnectionProviderSql(IDbConnection connection, AutoCreateOption autoCreateOption)
        {
            Connection = connection;
            AutoCreateOption = autoCreateOption;
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        private readonly HashSet<Type> _checkedClasses = new HashSet<Type>();

        public IDbConnection Connection { get; private set; }
        public AutoCreateOption AutoCreateOption { get; private set; }

        protected abstract string KeyColumnDefinition { get; }
        protected abstract string LastIdentitySql { get; }
        protected abstract string TextType(int size);
        internal abstract string QuoteName(string name);

        public ModificationResult ModifyData(params ModificationStatement[] dmlStatements)
        {
            // Each statement is cast to DeleteStatement, so this stub runs only deletes, and any
            // other statement type makes the cast throw an InvalidCastException; XPO's SQL
            // providers also run insert and update statements here.
            foreach (DeleteStatement statement in dmlStatements.Cast<DeleteStatement>())
            {
                UpdateSchema(new[] { statement.ClassInfo });
                List<object> parameters = new List<object>();
                string sql = "DELETE FROM " + QuoteName(statement.ClassInfo.TableName) + " WHERE " + statement.Criteria.ToSql(statement.ClassInfo, QuoteName, parameters);
                int affected = Execute(sql, parameters.ToArray());
                if (statement.RecordsAffected != 0 && affected != statement.RecordsAffected)
                    throw new LockingException(string.Format("{0} rows of {1} were to be deleted, but {2} were", statement.RecordsAffected, statement.ClassInfo.TableName, affected));
            }
            return new ModificationResult();
        }

        /// <summary>
        /// Creates each class's table, and its missing columns, when the store may create the schema;
        /// a class is checked once, when it is first used.
        /// </summary>
        internal void UpdateSchema(XPClassInfo[] classes)
        {
            if (AutoCreateOption == AutoCreateOption.None)
                return;
            foreach (XPClassInfo info in classes.Where(c => _checkedClasses.Add(c.ClassType)))
            {
                Execute("CREATE TABLE IF NOT EXISTS " + QuoteName(info.TableName) + " (" + QuoteName(XPClassInfo.KeyColumn) + " " + KeyColumnDefinition + ")");
                HashSet<string> existing;
                using (IDbCommand cmd = CreateCommand("SELECT * FROM " + QuoteName(info.TableName) + " WHERE 1=0"))
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    existing = new HashSet<string>(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName), StringComparer.OrdinalIgnoreCase);
                }
                foreach (PropertyInfo member in info.Members.Where(m => !existing.Contains(m.Name)))
                    Execute("ALTER TABLE " + QuoteName(info.TableName) + " ADD COLUMN " + QuoteName(member.Name) + " " + ColumnType(member));
            }
        }

        internal SelectedData SelectData(string sql, params object[] parameters)
        {
            List<SelectStatementResultRow> rows = new List<SelectStatementResultRow>();
            using (IDbCommand cmd = CreateCommand(sql, parameters))
            using (IDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    object[] values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    rows.Add(new SelectStatementResultRow(values));
                }
            }
            return new SelectedData(new SelectStatementResult(rows.ToArray()));
        }

        internal int Execute(string sql, params object[] parameters)
        {
            using (IDbCommand cmd = CreateCommand(sql, parameters))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        internal int Insert(XPClassInfo info, object[] values)
        {
            Execute("INSERT INTO " + QuoteName(info.TableName) + " (" + string.Join(", ", info.Members.Select(m => QuoteName(m.Name)))
                + ") VALUES (" + string.Join(", ", values.Select((v, i) => "@p" + i)) + ")", values);
            using (IDbCommand cmd = CreateCommand(LastIdentitySql))
            {
                return Convert.ToInt32(cmd.ExecuteScalar());
            }
        }

        internal void Update(XPClassInfo info, int oid, object[] values)
        {
            Execute("UPDATE " + QuoteName(info.TableName) + " SET " + string.Join(", ", info.Members.Select((m, i) => QuoteName(m.Name) + " = @p" + i))
                + " WHERE " + QuoteName(XPClassInfo.KeyColumn) + " = @p" + values.Length, values.Concat(new object[] { oid }).ToArray());
        }

        public void Dispose()
        {
            Connection.Dispose();
        }

        private string ColumnType(PropertyInfo member)
        {
            Type type = Nullable.GetUnderlyingType(member.PropertyType) ?? member.PropertyType;
            if (type == typeof(string))
            {
                SizeAttribute size = member.GetCustomAttribute<SizeAttribute>();
                return TextType(size == null ? 100 : size.Size);
            }
            if (type == typeof(int) || type.IsEnum || typeof(XPObject).IsAssignableFrom(type))
                return "INT";
            if (type == typeof(long))
                return "BIGINT";
            if (type == typeof(DateTime))
                return "DATETIME";
            if (type == typeof(Guid))
                return "CHAR(36)";
            throw new NotSupportedException("No column type for " + member.DeclaringType.Name + "." + member.Name);
        }

        private IDbCommand CreateCommand(string sql, params object[] parameters)
        {
            IDbCommand cmd = Connection.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < parameters.Length; i++)
            {
                IDbDataParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = "@p" + i;
                parameter.Value = parameters[i] ?? DBNull.Value;
                cmd.Parameters.Add(parameter);
            }
            return cmd;
        }
    }

    public class SQLiteConnectionProvider : ConnectionProviderSql
    {
        public SQLiteConnectionProvider(string connectionString, AutoCreateOption autoCreateOption)
            : base(new Mono.Data.Sqlite.SqliteConnection(connectionString), autoCreateOption)
        {
        }

        protected override string KeyColumnDefinition { get { return "INTEGER PRIMARY KEY AUTOINCREMENT"; } }
        protected override string LastIdentitySql { get { return "SELECT last_insert_rowid()"; } }
        protected override string TextType(int size) { return size < 0 ? "TEXT" : "NVARCHAR(" + size + ")"; }
        internal override string QuoteName(string name) { return "\"" + name.Replace("\"", "\"\"") + "\""; }
    }

    public class MySqlConnectionProvider : ConnectionProviderSql
    {
        public MySqlConnectionProvider(string connectionString, AutoCreateOption autoCreateOption)
            : base(Connect(connectionString, autoCreateOption), autoCreateOption)
        {
        }

        protected override string KeyColumnDefinition { get { return "INT NOT NULL AUTO_INCREMENT PRIMARY KEY"; } }
        protected override string LastIdentitySql { get { return "SELECT LAST_INSERT_ID()"; } }
        protected override string TextType(int size) { return size < 0 ? "LONGTEXT" : "VARCHAR(" + size + ")"; }
        internal override string QuoteName(string name) { return "`" + name.Replace("`", "``") + "`"; }

        /// <summary>Creates the named database first when the store may create it.</summary>
        private static IDbConnection Connect(string connectionString, AutoCreateOption autoCreateOption)
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
            string database = builder.Database;
            if (autoCreateOption == AutoCreateOption.DatabaseAndSchema && !string.IsNullOrEmpty(database))
            {
                builder.Database = string.Empty;
                using (MySqlConnection server = new MySqlConnection(builder.ConnectionString))
                using (MySqlCommand cmd = new MySqlCommand("CREATE DATABASE IF NOT EXISTS `" + database.Replace("`", "``") + "`", server))
                {
                    server.Open();
                    cmd.ExecuteNonQuery();
                }
            }
            return new MySqlConnection(connectionString);
        }
    }

    /// <summary>IBM DB2: only the type that DatabaseLayerXpo tests for; no DB2 client is here, so no such store is made.</summary>
    public class DB2ConnectionProvider
    {
    }
}
