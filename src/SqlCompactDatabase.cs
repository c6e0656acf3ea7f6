/*
 * Works on a SQL Server Compact (.sdf) file. The SqlCeConnection property opens one connection
 * lazily, first creating an empty database file when none exists, and Open merely reads that
 * property. Schema checks query INFORMATION_SCHEMA through GetDataTable, and returned tables carry
 * their adapter for Update. Readers are not supported.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;

namespace Belveza.ECM.Migration.Common
{
    [Obsolete]
    public class SqlCompactDatabase : GenericDatabaseLayer
    {
        /// <summary>
        /// Shared connection, null until first use and again after Dispose.
        /// </summary>
        private SqlCeConnection m_connection = null;

        public SqlCompactDatabase(DBConnectionInfo info) : base(info)
        {
            FieldTypeInfo = new SqlFieldTypeInfo();
        }

        protected SqlCeConnection SqlCeConnection
        {
            get
            {
                if (m_connection == null)
                {
                    // The same connection string serves both for creating the file and for opening
                    // it.
                    string connStr = string.Format("Persist Security Info=False;Data Source={0}", ConnectionInfo.FileName);
                    // Because the file is created here, any first use, not only Open, leaves an
                    // empty database at FileName.
                    if (!System.IO.File.Exists(ConnectionInfo.FileName))
                    {
                        SqlCeEngine engine = new SqlCeEngine(connStr);
                        engine.CreateDatabase();
                        // The engine is disposed before the connection opens the new file.
                        engine.Dispose();
                    }
                    SqlCeConnection conn = new SqlCeConnection(connStr);
                    conn.Open();
                    m_connection = conn;
                }

                return m_connection;
            }
        }

        public override bool ContainsTable(string tablename)
        {
            bool bContains = false;

            // Both names are trimmed and lowered, so " Orders" and "ORDERS" match.
            tablename = tablename.Trim().ToLower();
            DataTable tables = GetDataTable("SELECT * FROM INFORMATION_SCHEMA.TABLES");
            foreach (System.Data.DataRow row in tables.Rows)
            {
                if (Convert.ToString(row["TABLE_NAME"]).ToLower().Trim() == tablename)
                {
                    bContains = true;
                    break;
                }
            }

            return bContains;
        }

        public override bool ContainsField(string tableName, string fieldName)
        {
            bool ok = false;
            tableName = tableName.Trim().ToLower();
            // The trimmed, lowered name goes into the literal with its quotes doubled; field names
            // then compare case-insensitively.
            DataTable table = GetDataTable(string.Format("SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = '{0}'", tableName.Replace("'", "''")));
            foreach (System.Data.DataRow row in table.Rows)
            {
                string f = Convert.ToString(row["COLUMN_NAME"]);
                if (string.Compare(fieldName, f, true) == 0)
                {
                    ok = true;
                    break;
                }
            }

            return ok;
        }

        public override int Execute(string sql)
        {
            int nReturn = -1;
            using (SqlCeCommand cmd = new SqlCeCommand(sql, SqlCeConnection))
            {
                nReturn = cmd.ExecuteNonQuery();
            }

            return nReturn;
        }

        public override System.Data.DataTable GetDataTable(string sql)
        {
            DataTable tab = new DataTable();
            SqlCeDataAdapter da = new SqlCeDataAdapter(sql, SqlCeConnection);
            SqlCeCommandBuilder cmbBld = new SqlCeCommandBuilder(da);
            da.Fill(tab);
            tab.ExtendedProperties.Add("DataAdapter", da);
            // Update later casts the "DataAdapter" entry back to SqlCeDataAdapter, and the builder
            // supplies the insert, update and delete commands derived from the select.
            tab.ExtendedProperties.Add("CommandBuilder", cmbBld);

            return tab;
        }

        public override void Update(DataTable table)
        {
            SqlCeDataAdapter da = (SqlCeDataAdapter)table.ExtendedProperties["DataAdapter"];
            // Only tables from this class's GetDataTable carry the expected adapter.
            da.Update(table);
        }

        public override System.Data.IDbConnection Connection
        {
            get { return SqlCeConnection; }
        }

        public override void Open()
        {
            // Reading the property opens the database, creating it if needed; the value itself is
            // discarded.
            SqlCeConnection conn = SqlCeConnection;
        }

        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
 	        // Rows are available only through GetDataTable.
 	        throw new NotSupportedException();
        }

        public override void Dispose()
        {
            if (m_connection != null)
            {
                // The reset to null lets a later access reopen the connection.
                m_connection.Dispose();
                m_connection = null;
            }
        }
    }
}
