/*
 * Exposes an Access (.mdb) file through the GenericDatabaseLayer contract, using the Jet OLE DB
 * provider. The OleDbConnection property opens a single connection on first use. Every query,
 * schema lookup and update then reuses it until Dispose releases it. Open only makes sure the file
 * exists, creating an empty one through ADOX when it is missing; it does not open the connection.
 * GetDataTable stores its adapter and command builder on the returned table, so Update can later
 * write that table's changes back.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Belveza.ECM.Migration.Common
{
    [Obsolete]
    public class AccessDatabase : GenericDatabaseLayer
    {
        /// <summary>
        /// Shared connection. It is null until first use and again after Dispose, so the next
        /// access opens a fresh one.
        /// </summary>
        private OleDbConnection m_connection = null;

        public AccessDatabase(DBConnectionInfo info) : base(info)
        {
            // Access column types: varchar for strings and memo for long text.
            FieldTypeInfo = new AccessFieldTypeInfo();
        }

        public override System.Data.IDbConnection Connection
        {
            get { return OleDbConnection; }
        }
		
		protected System.Data.OleDb.OleDbConnection OleDbConnection
        {
            get
            {
                // The connection is opened here on first access, not in Open, which only makes
                // sure the file exists beforehand.
                if (m_connection == null)
                {
                    OleDbConnection conn = new OleDbConnection(
                        string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", ConnectionInfo.FileName)
                        );
                    conn.Open();
                    m_connection = conn;
                }

                return m_connection;
            }
        }

        public override bool ContainsTable(string tablename)
        {
            bool bContains = false;

            // Both sides are trimmed and lowered, so "  Orders " matches a schema row named
            // "ORDERS".
            tablename = tablename.Trim().ToLower();
            // With no restrictions, every row the provider reports for the Tables schema is
            // scanned in turn.
            foreach (System.Data.DataRow row in OleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null).Rows)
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
            // The third restriction slot filters on the table name, which is passed lowered; the
            // field name is then compared case-insensitively.
            foreach (System.Data.DataRow row in OleDbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[]{null, null, tableName}).Rows)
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

        /// <summary>
        /// Creates an empty Access file through ADOX COM; a failure to create it returns false.
        /// </summary>
        protected bool CreateAccessDB(string filename)
        {
            bool bRet = false;
            try
            {
                // ADOX is created late-bound by ProgID, so no interop assembly is referenced. If
                // the ProgID cannot be resolved, the exception is swallowed below and false is
                // returned.
                object objADOX = System.Activator.CreateInstance(Type.GetTypeFromProgID("ADOX.Catalog"));

                string conn = string.Format("Provider=Microsoft.Jet.OLEDB.4.0;Data Source={0}", filename);
                objADOX.GetType().InvokeMember("Create", 
                    System.Reflection.BindingFlags.InvokeMethod, 
                    null, 
                    objADOX, 
                    new object[] { conn });
                // This is set before the cleanup calls, so a failure while closing the catalog
                // still reports the file as created.
                bRet = true;

                // Closes the catalog's connection and releases the catalog, so the new file is not
                // held open.
                object connection = objADOX.GetType().InvokeMember("ActiveConnection", System.Reflection.BindingFlags.GetProperty, null, objADOX, null);
                connection.GetType().InvokeMember("Close", System.Reflection.BindingFlags.InvokeMethod, null, connection, null);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objADOX);
            }
            catch (Exception)
            {
            }

            return bRet;
        }

        public override int Execute(string sql)
        {
            int nReturn = -1;
            // Runs on the shared connection and returns the provider's affected-row count.
            using (OleDbCommand cmd = new OleDbCommand(sql, OleDbConnection))
            {
                nReturn = cmd.ExecuteNonQuery();
            }

            return nReturn;
        }

        public override System.Data.DataTable GetDataTable(string sql)
        {
            DataTable tab = new DataTable();
            OleDbDataAdapter da = new OleDbDataAdapter(sql, OleDbConnection);
            OleDbCommandBuilder cmbBld = new OleDbCommandBuilder(da);
            da.Fill(tab);
            // The adapter and builder travel with the table. Update reads the adapter back under
            // the "DataAdapter" key, and the builder derives the insert, update and delete
            // commands from the select.
            tab.ExtendedProperties.Add("DataAdapter", da);
            tab.ExtendedProperties.Add("CommandBuilder", cmbBld);

            return tab;
        }

        public override void Open()
        {
            // Only creates the file when it is missing; the connection itself opens lazily on
            // first use.
            if (!System.IO.File.Exists(ConnectionInfo.FileName))
            {
                if (!CreateAccessDB(ConnectionInfo.FileName))
                    throw new InvalidOperationException("The Access database " + ConnectionInfo.FileName + " could not be created");
            }
            
        }

        public override void Update(DataTable table)
        {
            OleDbDataAdapter da = (OleDbDataAdapter)table.ExtendedProperties["DataAdapter"];
            // The cast expects an OleDbDataAdapter under this key, so only tables returned by this
            // class's GetDataTable can be passed.
            da.Update(table);
        }

        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
 	        // This class returns rows only through GetDataTable.
 	        throw new NotSupportedException();
        }

        public override void Dispose()
        {
            // The field is reset to null so that a later access reopens the connection instead of
            // using the disposed one.
            if (m_connection != null)
            {
                m_connection.Dispose();
                m_connection = null;
            }
        }
    }
}
