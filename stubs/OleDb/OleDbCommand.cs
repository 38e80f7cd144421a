// Stands in for System.Data.OleDb.OleDbCommand on MariaDB: runs the text through MySqlConnector, "?" bound by position.
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public sealed class OleDbCommand : DbCommand
    {
        private readonly OleDbParameterCollection m_Parameters = new OleDbParameterCollection();
        private string m_CommandText = string.Empty;

        public OleDbCommand()
        {
        }

        public OleDbCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            CommandText = cmdText;
            Connection = connection;
        }

        public override string CommandText
        {
            get { return m_CommandText; }
            set { m_CommandText = value ?? string.Empty; }
        }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public new OleDbConnection Connection { get; set; }

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (OleDbConnection)value; }
        }

        public new OleDbParameterCollection Parameters
        {
            get { return m_Parameters; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return m_Parameters; }
        }

        private OleDbTransaction m_Transaction;

        protected override DbTransaction DbTransaction
        {
            get { return m_Transaction; }
            set { m_Transaction = (OleDbTransaction)value; }
        }

        public override bool DesignTimeVisible { get; set; } = true;

        public override UpdateRowSource UpdatedRowSource { get; set; } = UpdateRowSource.Both;

        /// <summary>
        /// Does nothing here, whereas the real OleDbCommand.Cancel asks the provider to stop a
        /// running command.
        /// </summary>
        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing here, whereas the real OleDbCommand.Prepare prepares the command at the
        /// data source.
        /// </summary>
        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OleDbParameter();
        }

        /// <summary>
        /// A MySqlCommand with the same text and the parameters unnamed, in order.
        /// </summary>
        private MySqlCommand CreateInner()
        {
            // The real OleDbCommand also throws when its connection has a pending local
            // transaction and the command's Transaction is not set; no such check is made here,
            // and a command without a transaction simply runs outside it.
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open and available Connection.");
            var command = new MySqlCommand(CommandText, Connection.Inner)
            {
                CommandType = CommandType,
                CommandTimeout = CommandTimeout,
                Transaction = m_Transaction?.Inner
            };
            foreach (OleDbParameter parameter in m_Parameters)
                command.Parameters.Add(new MySqlParameter { Value = parameter.Value, Direction = parameter.Direction });
            return command;
        }

        public override int ExecuteNonQuery()
        {
            using (MySqlCommand command = CreateInner())
            {
                try
                {
                    return command.ExecuteNonQuery();
                }
                catch (MySqlException e)
                {
                    throw new OleDbException(e);
                }
            }
        }

        public override object ExecuteScalar()
        {
            using (MySqlCommand command = CreateInner())
            {
                try
                {
                    return command.ExecuteScalar();
                }
                catch (MySqlException e)
                {
                    throw new OleDbException(e);
                }
            }
        }

        public new OleDbDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new OleDbDataReader ExecuteReader(CommandBehavior behavior)
        {
            using (MySqlCommand command = CreateInner())
            {
                try
                {
                    using (MySqlDataReader reader = command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection))
                    {
                        return new OleDbDataReader(reader, (behavior & CommandBehavior.CloseConnection) != 0 ? Connection : null);
                    }
                }
                catch (MySqlException e)
                {
                    throw new OleDbException(e);
                }
            }
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }
    }
}
