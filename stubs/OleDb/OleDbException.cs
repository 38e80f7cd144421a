// Stands in for System.Data.OleDb.OleDbException on MariaDB: carries the server's error.
using System.Runtime.InteropServices;
using MySqlConnector;

namespace System.Data.OleDb
{
    [Serializable]
    public sealed class OleDbException : ExternalException
    {
        internal OleDbException(MySqlException inner)
            : base(inner.Message, inner)
        {
            HResult = inner.HResult;
            Source = "MariaDB";
        }
    }
}
