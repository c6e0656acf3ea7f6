/*
 * Connects through ODBC using the connection string from DBConnectionInfo, appending credentials
 * when a user name is given. The OdbcConnection property opens one connection lazily, shared by
 * Execute, GetDataTable and the inherited INFORMATION_SCHEMA checks. GetDataReader opens a
 * separate connection that closes with its reader. Open does nothing, and no field type names are
 * set.
 */
using System;
using System.Data;

namespace Belveza.ECM.Migration.Common
{
    #region OdbcDatabase

    public class OdbcDatabase : CommonSqlDatabaseLayer
    {
        private System.Data.Odbc.OdbcConnection m_connection = null;

        public OdbcDatabase(DBConnectionInfo dbInfo)
            : base(dbInfo)
        {
        }

        public override System.Data.IDbConnection Connection
        {
            get { return OdbcConnection; }
        }

        public override void Dispose()
        {
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }

        public override int Execute(string sql)
        {
            int nReturn = -1;
            // Runs on the shared connection and returns the driver's affected-row count.
            using (System.Data.Odbc.OdbcCommand cmd = new System.Data.Odbc.OdbcCommand(sql, OdbcConnection))
            {
                nReturn = cmd.ExecuteNonQuery();
            }

            return nReturn;
        }

        public override System.Data.DataTable GetDataTable(string sql)
        {
            DataTable tab = new DataTable();
            System.Data.Odbc.OdbcDataAdapter da = new System.Data.Odbc.OdbcDataAdapter(sql, OdbcConnection);
            System.Data.Odbc.OdbcCommandBuilder cmbBld = new System.Data.Odbc.OdbcCommandBuilder(da);
            da.Fill(tab);
            // The adapter and builder are kept on the table so that Update can write edited rows
            // back with commands the builder derives from the select.
            tab.ExtendedProperties.Add("DataAdapter", da);
            tab.ExtendedProperties.Add("CommandBuilder", cmbBld);

            return tab;
        }

        private System.Data.Odbc.OdbcConnection getNewConnection()
        {
            string connStr = ConnectionInfo.ConnectionString;
            // The separator keeps the appended keys apart, e.g. "DSN=x" becomes "DSN=x;".
            if (!connStr.EndsWith(";"))
            {
                connStr += ";";
            }

            if (!string.IsNullOrEmpty(this.ConnectionInfo.UserName))
            {
                // UID and PWD are the ODBC credential keywords, so "DSN=x;" becomes
                // "DSN=x;UID=u;PWD=p".
                connStr = connStr + string.Format("UID={0};PWD={1}",
                    this.ConnectionInfo.UserName,
                    this.ConnectionInfo.Password);
            }


            System.Data.Odbc.OdbcConnection conn = new System.Data.Odbc.OdbcConnection(connStr);
            // Opened here, so an unreachable data source fails on first use rather than in Open.
            conn.Open();
            return conn;
        }
        
        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
            System.Data.Odbc.OdbcConnection conn = getNewConnection();
            try
            {
                cmd = new System.Data.Odbc.OdbcCommand(sql, conn);
                // CloseConnection closes this private connection when the reader is closed, so the
                // caller must close the reader. The command is returned through cmd as well.
                return cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            }
            catch
            {
                // Without a reader nothing closes the connection.
                conn.Dispose();
                throw;
            }
        }

        public override void Open()
        {
           
        }

        public System.Data.Odbc.OdbcConnection OdbcConnection
        {
            get
            {
                // Created on first access and reused until Dispose sets the field back to null.
                if (m_connection == null)
                {
                    m_connection = getNewConnection();
                }
                return m_connection;
            }
        }

        public override void Update(DataTable table)
        {
            // The table must come from this class's GetDataTable, because the cast expects an
            // OdbcDataAdapter under "DataAdapter".
            System.Data.Odbc.OdbcDataAdapter da = 
                (System.Data.Odbc.OdbcDataAdapter)table.ExtendedProperties["DataAdapter"];
                   da.Update(table);
        }

    }
    #endregion
}
