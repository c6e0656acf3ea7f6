using System;
using MySql.Data.MySqlClient;
using System.Data.OleDb;
using Oracle.ManagedDataAccess.Client;

namespace Belveza.ECM.Migration.Common
{
	/// <summary>
	/// This class keeps data about an ELO connection.
	/// </summary>
    [Serializable]
    public class ConnectionProfile
    {
        #region private data
        private string _connectionString = string.Empty;
        private string _eloUserName = string.Empty;
        private string _eloPassword = string.Empty;
        private Guid _id = Guid.NewGuid();
        private string _name = string.Empty;
        private string _progID = string.Empty;
        private MigrationDbProfile _migrationDbProfile;
        private ExportFormat _exportFormat;
        private ConnectionProvider _provider = ConnectionProvider.IndexServer;
        private string _repositoryURL = string.Empty;
        private string _fullTextDirectory = string.Empty;
        private string _exportDirectory = string.Empty;
        #endregion

        #region methods
        public IELOProvider CreateProvider()
        {
            return ELOProviderFactory.GetInstance(this);
        }

        public IELOProvider CreateProvider(bool useProviderTable)
        {
            return ELOProviderFactory.GetInstance(this, useProviderTable);
        }

        #endregion

        #region public members
        /// <summary>
        /// Gets or sets arc name
        /// </summary>
        public string ArcName
        {
            // Shares its backing field with RepositoryURL, so setting one changes the other.
            get
            {
                return _repositoryURL;
            }
            set
            {
                _repositoryURL = value;
            }
        }

        /// <summary>
        /// Gets or sets connection string
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return _connectionString;
            }
            set
            {
                _connectionString = value;
            }
        }

        /// <summary>
        /// Gets or sets elo password
        /// </summary>
        public string ELOPassword
        {
            get
            {
                return _eloPassword;
            }
            set
            {
                _eloPassword = value;
            }
        }

        /// <summary>
        /// Gets or sets elo username
        /// </summary>
        public  string ELOUserName
        {
            get
            {
                return _eloUserName;
            }
            set
            {
                _eloUserName = value;
            }
        }

        /// <summary>
        /// Gets or sets path to export directory
        /// </summary>
        public string ExportDirectory
        {
            get
            {
                return _exportDirectory;
            }
            set
            {
                _exportDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets export format
        /// </summary>
        public ExportFormat ExportFormat
        {
            get
            {
                return _exportFormat;
            }
            set
            {
                _exportFormat = value;
            }
        }
        
        /// <summary>
        /// Gets or sets full text directory
        /// </summary>
        public string FullTextDirectory
        {
            get
            {
                return _fullTextDirectory;
            }
            set
            {
                _fullTextDirectory = value;
            }
        }

        /// <summary>
        /// Gets or sets profile's internal ID
        /// </summary>
        public Guid ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// Gets or sets migration db profile
        /// </summary>
        public MigrationDbProfile MigrationDbProfile
        {
            get
            {
                return _migrationDbProfile;
            }
            set
            {
                _migrationDbProfile = value;
            }
        }

        /// <summary>
        /// Gets or sets profile name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Gets or sets ELO-API's progid
        /// </summary>
		public string ProgID
		{
            get
            {
                return _progID;
            }
            set
            {
                _progID = value;
            }
		}

        /// <summary>
        /// Gets or sets connection provider
        /// </summary>
        public ConnectionProvider Provider
        {
            get
            {
                return _provider;
            }
            set
            {
                _provider = value;
            }
        }

        /// <summary>
        /// Gets or sets repository url
        /// </summary>
		public string RepositoryURL
		{
            get
            {
                return _repositoryURL;
            }
            set
            {
                _repositoryURL = value;
            }
		}

        /// <summary>
        /// default string representation
        /// </summary>
        public override string ToString()
        {
            return _name;
        }
        #endregion
    }
}
