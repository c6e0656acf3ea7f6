/*
 * Reads the MariaDB and ODBC test settings from environment variables on every access, without
 * caching. An unset or empty variable throws InvalidOperationException naming it, so a test that
 * needs a missing setting fails at that point instead of using an empty value.
 */
using System;

namespace CYMEVEL.Migration.Common.Tests
{
    /// <summary>Where the tests reach MariaDB and ODBC; test.sh sets these for this machine.</summary>
    internal static class Settings
    {
        public static string MySqlServer { get { return Get("MIGRATION_TEST_MYSQL"); } }
        public static string MySqlUser { get { return Get("MIGRATION_TEST_MYSQL_USER"); } }
        public static string MySqlPassword { get { return Get("MIGRATION_TEST_MYSQL_PASSWORD"); } }
        public static string MySqlDatabase { get { return Get("MIGRATION_TEST_MYSQL_DATABASE"); } }
        public static string OdbcDsn { get { return Get("MIGRATION_TEST_ODBC_DSN"); } }

        private static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException(name + " is not set; test.sh sets it to the MariaDB it starts");
            return value;
        }
    }
}
