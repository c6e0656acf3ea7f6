/*
 * Picks a concrete database layer from the connection settings and forwards every operation to it.
 * A connection string containing "dsn=" selects OdbcDatabase. Any other connection string must
 * carry a "Provider=Name;" prefix naming a class in this namespace, and that prefix is stripped
 * before the class is built. Without a connection string, the file extension selects
 * AccessDatabase or SqlCompactDatabase. The chosen layer is created by reflection, its field type
 * names are copied, and Dispose releases it.
 */
using System.Data;
using System.IO;
using System;
using System.Text.RegularExpressions;

namespace Belveza.ECM.Migration.Common
{
    public class UniversalDatabaseLayer : GenericDatabaseLayer
    {
        private GenericDatabaseLayer m_innerLayer;

        public UniversalDatabaseLayer(DBConnectionInfo info) : base(info)
        {
            Type type = null;
            // The same info object goes to the inner layer, so it sees the stripped connection
            // string written below; the caller's object is changed as well.
            object[] arguments = new object[] { info };
            if (!string.IsNullOrEmpty(info.ConnectionString))
            {
                // The match is case-insensitive and can appear anywhere, e.g. "Driver=x;DSN=Sales"
                // also counts.
                if (info.ConnectionString.ToLower().Contains("dsn="))
                {
                    // must be odbc database
                    type = typeof(OdbcDatabase);
                }
                else
                {
                    // check if name is valid
                    Regex re = new Regex("Provider=([a-zA-Z0-9]+);(.+)", RegexOptions.IgnoreCase);
                    // For "Provider=MySqlDatabase;Server=h" group 1 is "MySqlDatabase" and group 2
                    // is "Server=h". The pattern is unanchored, so any text before Provider= is
                    // dropped.
                    Match m = re.Match(info.ConnectionString);
                    if (!m.Success)
                    {
                        throw new ArgumentException("No provider for database interface");
                    }

                    // compose class name
                    type = Type.GetType(typeof(UniversalDatabaseLayer).Namespace + "." + m.Groups[1].Value);
                    if (type == null)
                    {
                        throw new ArgumentException("Invalid provider " + m.Groups[1].Value);
                    }

                    // get the connection string
                    info.ConnectionString = m.Groups[2].Value;
                }
            }
            else if (!string.IsNullOrEmpty(info.FileName))
            {
                // Only .mdb and .sdf are recognised; any other extension is refused.
                string extension = Path.GetExtension(info.FileName);
                // Extensions compare case-insensitively, so "DATA.MDB" selects AccessDatabase.
                if (string.Compare(extension, ".mdb", true) == 0)
                {
                    type = typeof(AccessDatabase);
                }
                else if (string.Compare(extension, ".sdf", true)  == 0)
                {
                    type = typeof(SqlCompactDatabase);
                }
                else
                {
                    throw new ArgumentException("No database interface for file " + info.FileName);
                }
            }
            else
            {
                throw new System.Exception("No connection string / file provided");
            }

            Init(type, arguments);
       }


        protected void Init(Type type, object[] para)
        { 
            // CreateInstance looks for a constructor that takes one DBConnectionInfo. A type
            // without one throws MissingMethodException, and a type that is not a
            // GenericDatabaseLayer fails the cast.
            m_innerLayer = (GenericDatabaseLayer)Activator.CreateInstance(type, para);
            // Copied once, so later changes to the inner layer's FieldTypeInfo do not reach this
            // object. OdbcDatabase and MySqlDatabase leave it null.
            FieldTypeInfo = m_innerLayer.FieldTypeInfo;
       }

        public override System.Data.IDbConnection Connection
        {
            get { return m_innerLayer.Connection; }
        }

        public override bool ContainsField(string tableName, string fieldName)
        {
            return m_innerLayer.ContainsField(tableName, fieldName);
        }

        public override bool ContainsTable(string tablename)
        {
            return m_innerLayer.ContainsTable(tablename);
        }

        public override int Execute(string sql)
        {
            return m_innerLayer.Execute(sql);
        }

        public override void Open()
        {
            m_innerLayer.Open();
        }

        public override string EscapeTableName(string tableName)
        {
            return m_innerLayer.EscapeTableName(tableName);
        }

        public override DataTable GetDataTable(string sql)
        {
            return m_innerLayer.GetDataTable(sql);
        }

        public string GetTableName(string tableName)
        {
            string tName = tableName;

            // With Schema "dbo", "Orders" becomes "dbo.Orders"; the result is not quoted with
            // EscapeTableName.
            if (!string.IsNullOrEmpty(this.ConnectionInfo.Schema))
            {
                tName = this.ConnectionInfo.Schema + "." + tableName;
            }
            return tName;
        }

        public override void Update(DataTable table)
        {
            m_innerLayer.Update(table);
        }

        public override System.Data.IDataReader GetDataReader(string sql, ref System.Data.IDbCommand cmd)
        {
            return m_innerLayer.GetDataReader(sql, ref cmd);
        }

        public override void Dispose()
        {
            if (m_innerLayer != null)
            {
                m_innerLayer.Dispose();
                // Cleared so that a second Dispose does nothing.
                this.m_innerLayer = null;
            }
        }
    }
}
