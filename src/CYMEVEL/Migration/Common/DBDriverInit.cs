/*
 * Keeps a static list of ADO.NET connection types for the Oracle managed, MySQL, OLE DB, SQL
 * Server Compact, SQL Server and SQLite drivers, filled once by the static constructor. Calling
 * the empty Init forces that constructor to run, and each listed type must then be resolvable.
 */
using System;
using System.Collections.Generic;

namespace CYMEVEL.Migration.Common
{
    public static class DBDriverInit
    {
        private static List<Type> m_dbDriverTypes;
        public static System.Collections.Generic.List<System.Type> DBDriverTypes
        {
            get { return m_dbDriverTypes; }
        }

        static DBDriverInit()
        {
            m_dbDriverTypes = new List<Type>();
            m_dbDriverTypes.Add(typeof(Oracle.ManagedDataAccess.Client.OracleConnection));
            m_dbDriverTypes.Add(typeof(MySql.Data.MySqlClient.MySqlConnection));
            m_dbDriverTypes.Add(typeof(System.Data.OleDb.OleDbConnection));
            m_dbDriverTypes.Add(typeof(System.Data.SqlServerCe.SqlCeConnection));
            m_dbDriverTypes.Add(typeof(System.Data.SqlClient.SqlConnection));
            m_dbDriverTypes.Add(typeof(System.Data.SQLite.SQLiteConnection));
        }

        public static void Init()
        {
            // dummy to trigger initialisation
        }
    }
}
