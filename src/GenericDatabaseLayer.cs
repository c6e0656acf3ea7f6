/*
 * Defines the contract each database back end implements: schema checks, commands, filling tables
 * and writing them back, forward-only readers, and access to the connection. It also holds the
 * connection settings and field type names every layer shares, and each subclass keeps and
 * disposes its own connection.
 */
using System;
using System.Data;

namespace Belveza.ECM.Migration.Common
{
    public abstract class GenericDatabaseLayer : IDisposable
    {
        public abstract bool ContainsTable(string tablename);

        public abstract bool ContainsField(string tableName, string fieldName);

        public abstract int Execute(string sql);

        public abstract DataTable GetDataTable(string sql);

        public abstract IDataReader GetDataReader(string sql, ref IDbCommand cmd);

        public abstract void Update(DataTable table);

        public abstract IDbConnection Connection
        {
            get;
        }

        public abstract void Open();

        public abstract void Dispose();

        public virtual string EscapeTableName(string tableName)
        {
            // Bracket quoting, e.g. Orders becomes [Orders]; MySqlDatabase overrides this with
            // backticks.
            return "[" + tableName + "]";
        }

        public GenericDatabaseLayer(DBConnectionInfo info)
        {
            this.ConnectionInfo = info;
        }

        public DBConnectionInfo ConnectionInfo
        {
            get;
            set;
        }

        public DBFieldTypeInfo FieldTypeInfo
        {
            get;
            set;
        }
    }
}
