// Stands in for System.Data.OleDb.OleDbDataAdapter on MariaDB: DbDataAdapter's Fill over OleDbCommand.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbDataAdapter : DbDataAdapter, IDbDataAdapter
    {
        private OleDbCommand m_SelectCommand;
        private OleDbCommand m_InsertCommand;
        private OleDbCommand m_UpdateCommand;
        private OleDbCommand m_DeleteCommand;

        public OleDbDataAdapter()
        {
        }

        public new OleDbCommand SelectCommand
        {
            get { return m_SelectCommand; }
            set { m_SelectCommand = value; }
        }

        IDbCommand IDbDataAdapter.SelectCommand
        {
            get { return m_SelectCommand; }
            set { m_SelectCommand = (OleDbCommand)value; }
        }

        /// <summary>
        /// Insert, update and delete commands are reachable only through IDbDataAdapter here; the
        /// real class also exposes public typed properties for them.
        /// </summary>
        IDbCommand IDbDataAdapter.InsertCommand
        {
            get { return m_InsertCommand; }
            set { m_InsertCommand = (OleDbCommand)value; }
        }

        IDbCommand IDbDataAdapter.UpdateCommand
        {
            get { return m_UpdateCommand; }
            set { m_UpdateCommand = (OleDbCommand)value; }
        }

        IDbCommand IDbDataAdapter.DeleteCommand
        {
            get { return m_DeleteCommand; }
            set { m_DeleteCommand = (OleDbCommand)value; }
        }
    }
}
