// Stands in for System.Data.OleDb.OleDbConnection on MariaDB (hands on to MySqlConnector).
using System;
using System.Data;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public sealed class OleDbConnection : DbConnection
    {
        private string m_ConnectionString = string.Empty;
        private MySqlConnectionStringBuilder m_Mapped = new MySqlConnectionStringBuilder();
        private int m_ConnectionTimeout = 15;
        private MySqlConnection m_Inner;

        internal OleDbTransaction CurrentTransaction;

        public OleDbConnection()
        {
        }

        public OleDbConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        internal MySqlConnection Inner
        {
            get { return m_Inner; }
        }

        /// <summary>
        /// Kept as given; an OLE DB string (Data Source host[,port] or host[:port], Initial Catalog,
        /// User ID, Password, Connect Timeout) is mapped onto MariaDB's keys, the rest (Provider,
        /// Integrated Security, ...) is left out. "@" never marks a parameter in OLE DB, and the
        /// server runs with NO_BACKSLASH_ESCAPES as T-SQL literals have no backslash escapes.
        /// </summary>
        public override string ConnectionString
        {
            get { return m_ConnectionString; }
            set
            {
                if (State != ConnectionState.Closed)
                    throw new InvalidOperationException("The ConnectionString property cannot be changed while the connection is open.");
                m_ConnectionString = value ?? string.Empty;
                Map(m_ConnectionString);
                m_Inner?.Dispose();
                m_Inner = null;
            }
        }

        /// <summary>
        /// The real OleDbConnection requires a Provider keyword and throws ArgumentException
        /// without one; here Provider and all other unknown keywords are ignored, so a string with
        /// no Provider is accepted.
        /// </summary>
        private void Map(string oleDbString)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = oleDbString };
            var mapped = new MySqlConnectionStringBuilder { SslMode = MySqlSslMode.None, AllowUserVariables = true, NoBackslashEscapes = true };
            int timeout = 15;
            foreach (string key in source.Keys)
            {
                string value = Convert.ToString(source[key]);
                switch (key.ToLowerInvariant())
                {
                    case "data source":
                    case "server":
                    case "address":
                        string host = value;
                        int sep = host.LastIndexOfAny(new[] { ',', ':' });
                        if (sep >= 0)
                        {
                            mapped.Port = uint.Parse(host.Substring(sep + 1).Trim());
                            host = host.Substring(0, sep);
                        }
                        int instance = host.IndexOf('\\');
                        if (instance >= 0)
                            host = host.Substring(0, instance);
                        mapped.Server = host.Trim();
                        break;
                    case "initial catalog":
                    case "database":
                        mapped.Database = value;
                        break;
                    case "user id":
                    case "uid":
                        mapped.UserID = value;
                        break;
                    case "password":
                    case "pwd":
                        mapped.Password = value;
                        break;
                    case "connect timeout":
                    case "connection timeout":
                        timeout = int.Parse(value);
                        break;
                }
            }
            mapped.ConnectionTimeout = (uint)timeout;
            m_Mapped = mapped;
            m_ConnectionTimeout = timeout;
        }

        public override int ConnectionTimeout
        {
            get { return m_ConnectionTimeout; }
        }

        public override string Database
        {
            get { return m_Inner != null && m_Inner.State == ConnectionState.Open ? m_Inner.Database : m_Mapped.Database; }
        }

        public override string DataSource
        {
            // Gives only the host mapped from the string, with any port and instance name cut off,
            // whereas the real OleDbConnection gives the Data Source value as written.
            get { return m_Mapped.Server; }
        }

        public override string ServerVersion
        {
            // Returns null when no connection has been opened, whereas the real OleDbConnection
            // throws InvalidOperationException while closed.
            get { return m_Inner?.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return m_Inner == null ? ConnectionState.Closed : m_Inner.State; }
        }

        public override void Open()
        {
            if (m_Inner == null)
                m_Inner = new MySqlConnection(m_Mapped.ConnectionString);
            try
            {
                m_Inner.Open();
            }
            catch (MySqlException e)
            {
                throw new OleDbException(e);
            }
        }

        public override void Close()
        {
            CurrentTransaction = null;
            m_Inner?.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            if (State != ConnectionState.Open)
                throw new InvalidOperationException("BeginTransaction requires an open and available Connection.");
            try
            {
                CurrentTransaction = new OleDbTransaction(this, m_Inner.BeginTransaction(isolationLevel));
            }
            catch (MySqlException e)
            {
                throw new OleDbException(e);
            }
            return CurrentTransaction;
        }

        public override void ChangeDatabase(string databaseName)
        {
            // The real OleDbConnection throws InvalidOperationException when the connection is not
            // open; here no state check is made before the call.
            m_Inner.ChangeDatabase(databaseName);
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OleDbCommand(null, this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CurrentTransaction = null;
                m_Inner?.Dispose();
                m_Inner = null;
            }
            base.Dispose(disposing);
        }
    }
}
