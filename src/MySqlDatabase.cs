/*
 * Connects to MySQL using the connection string from DBConnectionInfo, appending credentials when
 * a user name is given. The SqlConnection property opens one connection lazily, shared by Execute,
 * GetDataTable and the inherited schema checks. GetDataReader instead opens a connection of its
 * own, which closes together with its reader. Open does nothing, because connecting happens on
 * first use.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace Belveza.ECM.Migration.Common
{
    public class MySqlDatabase : CommonSqlDatabaseLayer
    {
        private MySqlConnection m_connection = null;

        public MySqlDatabase(DBConnectionInfo dbInfo)
            : base(dbInfo)
        { 
        }

        public override System.Data.IDbConnection Connection
        {
            get { return SqlConnection; }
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
            using (MySqlCommand cmd = new MySqlCommand(sql, SqlConnection))
            {
                nReturn = cmd.ExecuteNonQuery();
            }

            return nReturn;
        }

        public override System.Data.DataTable GetDataTable(string sql)
        {
            DataTable tab = new DataTable();
            MySqlDataAdapter da = new MySqlDataAdapter(sql, SqlConnection);
            MySqlCommandBuilder cmbBld = new MySqlCommandBuilder(da);
            da.Fill(tab);
            tab.ExtendedProperties.Add("DataAdapter", da);
            tab.ExtendedProperties.Add("CommandBuilder", cmbBld);

            return tab;
        }

        private MySqlConnection getNewConnection()
        {
            string connStr = ConnectionInfo.ConnectionString;
            // A separator is added first, so "Server=h" becomes "Server=h;" before credentials are
            // appended.
            if (!connStr.EndsWith(";"))
            {
                connStr += ";";
            }

            // With a user name, "Server=h;" becomes "Server=h;Uid=u;Pwd=p"; without one, the
            // string is used as given.
            if (!string.IsNullOrEmpty(this.ConnectionInfo.UserName))
            {
                connStr = connStr + string.Format("Uid={0};Pwd={1}", this.ConnectionInfo.UserName, this.ConnectionInfo.Password);
            }

            MySqlConnection conn = new MySqlConnection(connStr);
            // The connection is opened before it is returned, so connection errors surface on
            // first use.
            conn.Open();
            return conn;
        }

        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
            MySqlConnection conn = getNewConnection();
            try
            {
                cmd = new MySqlCommand(sql, conn);
                // CloseConnection ties the private connection to the reader: closing the reader
                // closes it. The command is also handed back to the caller through cmd.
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

        public override string EscapeTableName(string tableName)
        {
            // MySQL quotes identifiers with backticks, e.g. Orders becomes `Orders`.
            return "`" + tableName + "`";
        }

        public MySqlConnection SqlConnection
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

        public override void Update(DataTable table)
        {
            // Expects a table from this class's GetDataTable; the stored adapter writes the
            // changes back over the connection it was created with.
            MySqlDataAdapter da = (MySqlDataAdapter)table.ExtendedProperties["DataAdapter"];
            da.Update(table);
        }
    }
}
