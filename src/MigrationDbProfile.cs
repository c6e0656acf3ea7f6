/*
 * Holds one named database connection setting (provider, connection string and optional
 * credentials) and opens a live ADO.NET connection from it. Every property setter raises
 * PropertyChanged with the property's name for data binding.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using System.ComponentModel;
using CSScriptLibrary;
using MySql.Data.MySqlClient;
using Oracle.ManagedDataAccess.Client;

namespace Belveza.ECM.Migration.Common
{
	[Serializable]
	public class MigrationDbProfile : INotifyPropertyChanged
	{
		/// <summary>
		/// Each new profile gets a fresh Guid, and MigrationDbProfileCollection's indexer matches
		/// on it; the ID setter can replace it.
		/// </summary>
		protected Guid _id = Guid.NewGuid();
		protected string _name = string.Empty;
		protected string _connectionString;
		/// <summary>
		/// Defaults to MSAccess, so a profile that was never given a provider opens an OleDb
		/// connection.
		/// </summary>
		protected MigrationDbProvider _provider = MigrationDbProvider.MSAccess;
		protected string _password;
		protected string _userName;

		public IDbConnection OpenConnection()
		{
			IDbConnection connection = null;
			// Credentials are appended to a copy and never stored in _connectionString. For
			// example, "Data Source=x" with user "u" and password "p" becomes "Data Source=x;User
			// Id=u;Password=p". ConnectionString must be set whenever a user name or password is
			// set.
			string cs = _connectionString;
			if (!string.IsNullOrEmpty(this.UserName))
			{
				if (!cs.EndsWith(";"))
				{
					cs += ";";
				}
				cs += string.Format("User Id={0}", this.UserName);
			}
			if (!string.IsNullOrEmpty(this.Password))
			{
				if (!cs.EndsWith(";"))
				{
					cs += ";";
				}
				cs += string.Format("Password={0}", this.Password);
			}
			// Chooses the ADO.NET connection class by provider; DB2 and SQLite are rejected before
			// any connection object exists.
			switch (this._provider)
			{
				case MigrationDbProvider.DB2:
					throw new NotImplementedException("DB2");
				case MigrationDbProvider.MSAccess:
					connection = new OleDbConnection(cs);
					break;
				case MigrationDbProvider.MSSqlServer:
					connection = new SqlConnection(cs);
					break;
				case MigrationDbProvider.MSSqlServerCE:
					connection = new SqlCeConnection(cs);
					break;
				case MigrationDbProvider.MySql:
					connection = new MySqlConnection(cs);
					break;
				case MigrationDbProvider.ODP:
					connection = new OracleConnection(cs);
					break;
				case MigrationDbProvider.SQLite:
					throw new NotImplementedException("SQLite");
				default:
					break;
			}
			// The connection is returned already open, and the caller owns it and must dispose of
			// it.
			connection.Open();
			return connection;
		}

		public string ConnectionString
		{
			get
			{
				return this._connectionString;
			}
			set
			{
				this._connectionString = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("ConnectionString"));
				}
			}
		}

		public Guid ID
		{
			get
			{
				return this._id;
			}
			set
			{
				this._id = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("ID"));
				}
			}
		}

		public string Name
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Name"));
				}
			}
		}

		public string Password
		{
			get
			{
				return this._password;
			}
			set
			{
				this._password = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Password"));
				}
			}
		}

		public MigrationDbProvider Provider
		{
			get
			{
				return this._provider;
			}
			set
			{
				this._provider = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("Provider"));
				}
			}
		}

		public string UserName
		{
			get
			{
				return this._userName;
			}
			set
			{
				this._userName = value;
				if (this.PropertyChanged != null)
				{
					this.PropertyChanged(this, new PropertyChangedEventArgs("UserName"));
				}
			}
		}

		/// <summary>
		/// Returns Name, so bound lists display the profile name.
		/// </summary>
		public override string ToString()
		{
			return this.Name;
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
