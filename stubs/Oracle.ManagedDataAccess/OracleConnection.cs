// Stand-in for Oracle.ManagedDataAccess (ODP.NET managed client, not served): no Oracle server runs
// here, so Open tries the listener named by Data Source and fails as a client does when none answers.
using System;
using System.Data;
using System.Data.Common;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        private ConnectionState _state = ConnectionState.Closed;

        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString { get; set; }
        public override string Database { get { return string.Empty; } }
        public override string DataSource
        {
            get { return new DbConnectionStringBuilder { ConnectionString = ConnectionString }.TryGetValue("Data Source", out object ds) ? Convert.ToString(ds) : "localhost"; }
        }
        public override string ServerVersion { get { throw new InvalidOperationException("Connection is not open"); } }
        public override ConnectionState State { get { return _state; } }

        public override void Open()
        {
            // Data Source is host[:port][/service] (EZConnect); the default listener port is 1521.
            Match m = Regex.Match(DataSource, @"^(?://)?([^:/\s]+)(?::(\d+))?");
            string host = m.Success ? m.Groups[1].Value : "localhost";
            int port = m.Success && m.Groups[2].Success ? int.Parse(m.Groups[2].Value) : 1521;
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(host, port);
                }
            }
            catch (SocketException ex)
            {
                throw new OracleException(string.Format("No Oracle listener answers at {0}:{1}: {2}", host, port, ex.Message), ex);
            }
            // Open throws even when a listener answers, so State never becomes Open; ODP.NET would
            // go on to complete the connection.
            throw new OracleException(string.Format("The service at {0}:{1} does not speak the Oracle protocol this client knows", host, port), null);
        }

        public override void Close() { _state = ConnectionState.Closed; }
        public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new InvalidOperationException("Connection is not open"); }
        /// <summary>
        /// CreateCommand throws NotSupportedException here, where ODP.NET returns an OracleCommand.
        /// </summary>
        protected override DbCommand CreateDbCommand() { throw new NotSupportedException(); }
    }

    public sealed class OracleException : DbException
    {
        public OracleException(string message, Exception inner) : base(message, inner) { }
    }
}
