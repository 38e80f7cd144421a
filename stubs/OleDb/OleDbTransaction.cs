// Stands in for System.Data.OleDb.OleDbTransaction on MariaDB (hands on to MySqlConnector).
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public sealed class OleDbTransaction : DbTransaction
    {
        private OleDbConnection m_Connection;

        internal OleDbTransaction(OleDbConnection connection, MySqlTransaction inner)
        {
            m_Connection = connection;
            Inner = inner;
        }

        internal MySqlTransaction Inner { get; private set; }

        protected override DbConnection DbConnection
        {
            get { return m_Connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            try
            {
                Inner.Commit();
            }
            catch (MySqlException e)
            {
                throw new OleDbException(e);
            }
            Finish();
        }

        public override void Rollback()
        {
            try
            {
                Inner.Rollback();
            }
            catch (MySqlException e)
            {
                throw new OleDbException(e);
            }
            Finish();
        }

        private void Finish()
        {
            if (m_Connection != null && m_Connection.CurrentTransaction == this)
                m_Connection.CurrentTransaction = null;
            m_Connection = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Inner.Dispose();
                Finish();
            }
            base.Dispose(disposing);
        }
    }
}
