// Stands in for System.Data.OleDb.OleDbDataReader on MariaDB: the rows are read in full when the command runs,
// so the connection is free again at once (the code leaves readers open inside transactions).
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using MySqlConnector;

namespace System.Data.OleDb
{
    public sealed class OleDbDataReader : DbDataReader
    {
        private sealed class Result
        {
            public string[] Names;
            public Type[] Types;
            public string[] TypeNames;
            public DataTable Schema;
            public List<object[]> Rows = new List<object[]>();
        }

        private readonly List<Result> m_Results = new List<Result>();
        private readonly int m_RecordsAffected;
        private OleDbConnection m_CloseConnection;
        private int m_ResultIndex;
        private int m_RowIndex = -1;
        private bool m_Closed;

        internal OleDbDataReader(MySqlDataReader reader, OleDbConnection closeConnection)
        {
            m_CloseConnection = closeConnection;
            do
            {
                var result = new Result();
                int count = reader.FieldCount;
                result.Names = new string[count];
                result.Types = new Type[count];
                result.TypeNames = new string[count];
                for (int i = 0; i < count; i++)
                {
                    result.Names[i] = reader.GetName(i);
                    result.Types[i] = reader.GetFieldType(i);
                    result.TypeNames[i] = reader.GetDataTypeName(i);
                }
                if (count > 0)
                {
                    result.Schema = reader.GetSchemaTable();
                    while (reader.Read())
                    {
                        var row = new object[count];
                        reader.GetValues(row);
                        result.Rows.Add(row);
                    }
                }
                m_Results.Add(result);
            }
            while (reader.NextResult());
            m_RecordsAffected = reader.RecordsAffected;
        }

        private Result Current
        {
            get
            {
                if (m_Closed)
                    throw new InvalidOperationException("Invalid attempt to read when the reader is closed.");
                return m_Results[m_ResultIndex];
            }
        }

        private object[] Row
        {
            get
            {
                Result result = Current;
                if (m_RowIndex < 0 || m_RowIndex >= result.Rows.Count)
                    throw new InvalidOperationException("No data exists for the row/column.");
                return result.Rows[m_RowIndex];
            }
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override int FieldCount
        {
            get { return Current.Names.Length; }
        }

        public override bool HasRows
        {
            get { return Current.Rows.Count > 0; }
        }

        public override bool IsClosed
        {
            get { return m_Closed; }
        }

        public override int RecordsAffected
        {
            get { return m_RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        public override bool Read()
        {
            Result result = Current;
            if (m_RowIndex < result.Rows.Count)
                m_RowIndex++;
            return m_RowIndex < result.Rows.Count;
        }

        public override bool NextResult()
        {
            if (m_Closed || m_ResultIndex + 1 >= m_Results.Count)
                return false;
            m_ResultIndex++;
            m_RowIndex = -1;
            return true;
        }

        public override void Close()
        {
            if (m_Closed)
                return;
            m_Closed = true;
            m_CloseConnection?.Close();
            m_CloseConnection = null;
        }

        public override DataTable GetSchemaTable()
        {
            return Current.Schema;
        }

        public override string GetName(int ordinal)
        {
            return Current.Names[ordinal];
        }

        public override int GetOrdinal(string name)
        {
            string[] names = Current.Names;
            int index = Array.IndexOf(names, name);
            if (index < 0)
                index = Array.FindIndex(names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                throw new IndexOutOfRangeException(name);
            return index;
        }

        public override Type GetFieldType(int ordinal)
        {
            return Current.Types[ordinal];
        }

        public override string GetDataTypeName(int ordinal)
        {
            return Current.TypeNames[ordinal];
        }

        public override object GetValue(int ordinal)
        {
            return Row[ordinal];
        }

        public override int GetValues(object[] values)
        {
            object[] row = Row;
            int count = Math.Min(values.Length, row.Length);
            Array.Copy(row, values, count);
            return count;
        }

        public override bool IsDBNull(int ordinal)
        {
            return Row[ordinal] is DBNull;
        }

        /// <summary>
        /// Each typed getter converts the stored value with Convert, and GetGuid parses a string,
        /// so GetInt32 on a long column succeeds here, and GetString on a null gives an empty
        /// string. The OleDb reader throws InvalidCastException when the column's type is not the
        /// one asked for.
        /// </summary>
        public override bool GetBoolean(int ordinal)
        {
            return Convert.ToBoolean(GetValue(ordinal));
        }

        public override byte GetByte(int ordinal)
        {
            return Convert.ToByte(GetValue(ordinal));
        }

        public override char GetChar(int ordinal)
        {
            return Convert.ToChar(GetValue(ordinal));
        }

        public override DateTime GetDateTime(int ordinal)
        {
            return Convert.ToDateTime(GetValue(ordinal));
        }

        public override decimal GetDecimal(int ordinal)
        {
            return Convert.ToDecimal(GetValue(ordinal));
        }

        public override double GetDouble(int ordinal)
        {
            return Convert.ToDouble(GetValue(ordinal));
        }

        public override float GetFloat(int ordinal)
        {
            return Convert.ToSingle(GetValue(ordinal));
        }

        public override Guid GetGuid(int ordinal)
        {
            object value = GetValue(ordinal);
            return value is Guid guid ? guid : new Guid(value.ToString());
        }

        public override short GetInt16(int ordinal)
        {
            return Convert.ToInt16(GetValue(ordinal));
        }

        public override int GetInt32(int ordinal)
        {
            return Convert.ToInt32(GetValue(ordinal));
        }

        public override long GetInt64(int ordinal)
        {
            return Convert.ToInt64(GetValue(ordinal));
        }

        public override string GetString(int ordinal)
        {
            return Convert.ToString(GetValue(ordinal));
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            var data = (byte[])GetValue(ordinal);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            Array.Copy(data, dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            string data = GetString(ordinal);
            if (buffer == null)
                return data.Length;
            int count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
            data.CopyTo((int)dataOffset, buffer, bufferOffset, count);
            return count;
        }

        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }
    }
}
