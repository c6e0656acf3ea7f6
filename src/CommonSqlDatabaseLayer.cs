/*
 * Supplies table and column existence checks for databases that expose the standard
 * INFORMATION_SCHEMA views, and leaves connections and queries to subclasses. Both checks run
 * through the subclass's GetDataTable and scan the returned rows.
 */
using System;
using System.Data;

namespace Belveza.ECM.Migration.Common
{
    public abstract class CommonSqlDatabaseLayer : GenericDatabaseLayer
    {
        public CommonSqlDatabaseLayer(DBConnectionInfo dbInfo)
            : base(dbInfo)
        {
       }  

        public override bool ContainsTable(string tablename)
        {
            bool bContains = false;

            // Matching ignores case and surrounding spaces and covers every schema the view lists,
            // so a same-named table in another schema also counts.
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
            // The name is queried as given (trimmed), so it also matches on servers that compare
            // table names case-sensitively.
            tableName = tableName.Trim();
            // Single quotes are doubled so the name stays inside the literal, e.g. Cust'Data
            // becomes 'Cust''Data'. Column names are then compared case-insensitively.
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
    }
}
