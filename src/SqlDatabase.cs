/*
 * Connects to SQL Server through SqlClient, using the connection string from DBConnectionInfo.
 * Credentials are appended when a user name is given; otherwise Windows authentication is
 * requested unless the string already names a user. One lazily opened connection serves Execute,
 * GetDataTable and the inherited schema checks. GetDataReader opens its own connection, which
 * closes with the reader.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Belveza.ECM.Migration.Common
{
    [Obsolete]
    public class SqlDatabase : CommonSqlDatabaseLayer
    {
        private SqlConnection m_connection = null;

        public SqlDatabase(DBConnectionInfo info) : base(info)
        {
            // SQL Server column types: nvarchar for strings and nvarchar(max) for long text.
            FieldTypeInfo = new SqlFieldTypeInfo();
        }

        public override int Execute(string sql)
        {
            int nReturn = -1;
            using (SqlCommand cmd = new SqlCommand(sql, SqlConnection))
            {
                nReturn = cmd.ExecuteNonQuery();
            }

            return nReturn;
        }

        public override System.Data.DataTable GetDataTable(string sql)
        {
            DataTable tab = new DataTable();
            SqlDataAdapter da = new SqlDataAdapter(sql, SqlConnection);
            SqlCommandBuilder cmbBld = new SqlCommandBuilder(da);
            da.Fill(tab);
            // The adapter and builder ride on the table so that Update can write changes back
            // through commands derived from the select.
            tab.ExtendedProperties.Add("DataAdapter", da);
            tab.ExtendedProperties.Add("CommandBuilder", cmbBld);

            return tab;
        }

        public override void Update(DataTable table)
        {
            // The table must come from this class's GetDataTable, since the cast expects a
            // SqlDataAdapter.
            SqlDataAdapter da = (SqlDataAdapter)table.ExtendedProperties["DataAdapter"];
            da.Update(table);
        }

        public override System.Data.IDbConnection Connection
        {
            get { return SqlConnection; }
        }

        private SqlConnection getNewConnection()
        {
            string connStr = ConnectionInfo.ConnectionString;
            // Appending ";" keeps later keys separate, e.g. "Server=s" becomes "Server=s;".
            if (!connStr.EndsWith(";"))
            {
                connStr += ";";
            }
            
            if (!string.IsNullOrEmpty(this.ConnectionInfo.UserName))
            {
                // With a user name, "Server=s;" becomes "Server=s;User Id=u;Password=p".
                connStr = connStr + string.Format("User Id={0};Password={1}", this.ConnectionInfo.UserName, this.ConnectionInfo.Password);
            }
            else  if (connStr.ToLower().IndexOf("user id=") == -1)
            {
                // Reached only without a user name and when "user id=" appears nowhere in the
                // string (checked case-insensitively), e.g. "Server=s;" becomes
                // "Server=s;Integrated Security=SSPI".
                connStr += "Integrated Security=SSPI";
            }

            SqlConnection conn = new SqlConnection(connStr);
            conn.Open();

            return conn;
        }
		
		/// <summary>
		/// Opened on first access and reused; Dispose resets it so the next access reconnects.
		/// </summary>
		protected SqlConnection SqlConnection
        {
            get
            {
                if (m_connection == null)
                {
					m_connection = getNewConnection();
                }

                return m_connection;
            }
        }

        public override void Open()
        {
        }

        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
            SqlConnection conn = getNewConnection();
            try
            {
                cmd = new SqlCommand(sql, conn);
                // CloseConnection closes this private connection with the reader; the command goes
                // back through cmd as well.
                return cmd.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            }
            catch
            {
                // Without a reader nothing closes the connection.
                conn.Dispose();
                throw;
            }
        }

        public override void Dispose()
        {
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }
    }
}
