/*
 * Wraps a DevExpress XPO session built either from a ready XPO connection string or from a
 * MigrationDbProfile. Open must run before any query method, since it creates the data store, the
 * thread-safe data layer and the session that CountRecords, Execute and GetTableSchema all use.
 * GetTableSchema reads column metadata with a provider-specific SQL query, and GetDBSystemName
 * derives a short database name from the data store's type. Dispose releases the data layer and
 * drops the data store reference.
 */
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using Belveza.ECM.Migration.Common;
using System;
using System.Data;

namespace Belveza.ECM.Migration.Common {
    public class DatabaseLayerXpo : IDisposable {
        public DatabaseLayerXpo(string xpoConnectionString) {
            _xpoConnectionString = xpoConnectionString;
        }
        public DatabaseLayerXpo(MigrationDbProfile profile) {
            _profile = profile;
        }
        public int CountRecords<T>(CriteriaOperator opCode) {
            // Evaluates the aggregate Count() over T, filtered by opCode.
            object obj = this._session.Evaluate<T>(CriteriaOperator.Parse("Count()"), opCode);
            // Any result that is neither int nor long, including null, yields 0; a long above
            // int.MaxValue makes Convert.ToInt32 throw OverflowException.
            if (((obj is int) || (obj is long)))
                return Convert.ToInt32(obj);
            return 0;
        }

        public virtual void Dispose() {
            if (_dataLayer != null) {
                _dataLayer.Dispose();
            }
            if (_dataStore != null) {
                _dataStore = null;
            }
        }
        public virtual void Open() {
            string connectionString;
            if (this._profile == null && string.IsNullOrEmpty(_xpoConnectionString))
                throw new ArgumentNullException("No migration database profile/XPO connection string is available");

            // A non-empty XPO connection string takes precedence over the profile.
            if (string.IsNullOrEmpty(_xpoConnectionString))
            {
                // E.g. Provider "MSSqlServer" with ConnectionString "data source=x", UserName "u"
                // and Password "p" gives "XpoProvider=MSSqlServer;data source=x;User
                // Id=u;Password=p"; the semicolon checks avoid a doubled separator.
                connectionString = string.Format("XpoProvider={0};{1}", this._profile.Provider, this._profile.ConnectionString);
                if (!string.IsNullOrEmpty(this._profile.UserName))
                {
                    if (!connectionString.EndsWith(";"))
                        connectionString = connectionString + ";";
                    connectionString = connectionString + string.Format("User Id={0}", this._profile.UserName);
                }
                if (!string.IsNullOrEmpty(this._profile.Password))
                {
                    if (!connectionString.EndsWith(";"))
                        connectionString = connectionString + ";";
                    connectionString = connectionString + string.Format("Password={0}", this._profile.Password);
                }
            }
            else {
                connectionString = _xpoConnectionString;
            }
            
            AutoCreateOption autoCreateOption = AutoCreateOption.DatabaseAndSchema;

            if (_refDictionary.Classes.Count > 0)
                autoCreateOption = AutoCreateOption.DatabaseAndSchema;

            // DatabaseAndSchema lets XPO create the database and schema for the classes held in
            // _refDictionary when they do not exist.
            _dataStore = XpoDefault.GetConnectionProvider(connectionString, autoCreateOption);
            // The data layer and session share _refDictionary, so classes must be registered in it
            // before Open runs.
            _dataLayer = new ThreadSafeDataLayer(_refDictionary, this._dataStore);
            this._session = new Session(_dataLayer);
        }
        public void Execute(string sql) {
            this._session.ExecuteQuery(sql);
        }
        public System.Data.DataTable GetTableSchema(string tableName, string schemaName) {
            string sql = null;
            DataTable result = null;
            // Doubling each single quote keeps the names inside the quoted SQL literals below.
            string safeSchemaName = EscapeSqlLiteral(schemaName);
            string safeTableName = EscapeSqlLiteral(tableName);

            sql = string.Format("SELECT COLUMN_NAME As ColName FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA = '{0}' AND TABLE_NAME = '{1}'", safeSchemaName, safeTableName);
            // DB2 reads its catalog from syscat.columns and returns name, type and length; other
            // providers use INFORMATION_SCHEMA and return only the column name.
            if (_dataStore is DB2ConnectionProvider)
                sql = string.Format("SELECT COLNAME, TYPENAME, LENGTH FROM syscat.columns WHERE tabschema = '{0}' AND tabname = '{1}'", safeSchemaName, safeTableName);
            
            result = new DataTable();
            result.Columns.Add("COLNAME", typeof(string));
            result.Columns.Add("TYPENAME", typeof(string));
            result.Columns.Add("LENGTH", typeof(int));
            SelectedData data = _session.ExecuteQuery(sql);
            // Only the first result set is read; with the one-column INFORMATION_SCHEMA query each
            // row fills COLNAME and leaves TYPENAME and LENGTH empty.
            if (data.ResultSet.Length > 0) {
                foreach (SelectStatementResultRow row in data.ResultSet[0].Rows) {
                    result.Rows.Add(row.Values);
                }
            }
            return result;
        }

        private static string EscapeSqlLiteral(string value) {
            return value == null ? null : value.Replace("'", "''");
        }

        public string GetDBSystemName() {
            string result = null;
            if (_dataStore != null) {
                // E.g. DB2ConnectionProvider gives "DB2"; the result stays null until Open has set
                // the data store.
                result = _dataStore.GetType().Name.Replace("ConnectionProvider", "");
            }
            return result;
        }


        public IDataLayer DataLayer {
            get {
                return _dataLayer;
            }
        }
        public IDataStore DataStore {
            get { return _dataStore; }
        }
        public Session Session {
            get { return this._session; }
            set { this._session = value; }
        }
        public ISimpleStatusReceiver StatusReceiver {
            get { return this._statusReceiver; }
            set { this._statusReceiver = value; }
        }

       
        protected MigrationDbProfile _profile;
        protected IDataStore _dataStore;
        protected IDataLayer _dataLayer;
        protected Session _session;
        protected ISimpleStatusReceiver _statusReceiver;
        protected string _xpoConnectionString;
        /// <summary>
        /// Starts empty; classes added here before Open become the persistent types known to the
        /// data layer.
        /// </summary>
        protected ReflectionDictionary _refDictionary = new ReflectionDictionary();
    }
}
