/*
 * Pairs the column type names a database layer uses for ordinary strings and for long text, with
 * one preset for SQL Server style databases and one for Access.
 */
namespace Belveza.ECM.Migration.Common
{
    public class DBFieldTypeInfo
    {
        public string StringType
        {
            get;
            set;
        }

        public string TextBlobType
        {
            get;
            set;
        }
    }

    public class SqlFieldTypeInfo : DBFieldTypeInfo
    {
        public SqlFieldTypeInfo()
        {
            StringType = "nvarchar";
            // The (max) suffix lifts the length limit for long text.
            TextBlobType = "nvarchar(max)";
        }
    }

    public class AccessFieldTypeInfo : DBFieldTypeInfo
    {
        public AccessFieldTypeInfo()
        {
            StringType = "varchar";
            TextBlobType = "memo";
        }
    }
}
