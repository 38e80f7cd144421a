// Stands in for System.Data.OleDb.OleDbParameter on MariaDB: a name (ignored, as in OLE DB) and a value bound by position.
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameter : DbParameter
    {
        private string m_ParameterName = string.Empty;
        private string m_SourceColumn = string.Empty;

        public OleDbParameter()
        {
        }

        public OleDbParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
        }

        /// <summary>
        /// DbType stays Object until it is set and is never inferred from Value, unlike the OleDb
        /// parameter, which takes its type from Value when none was set.
        /// </summary>
        public override DbType DbType { get; set; } = DbType.Object;

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return m_ParameterName; }
            set { m_ParameterName = value ?? string.Empty; }
        }

        public override int Size { get; set; }

        public override string SourceColumn
        {
            get { return m_SourceColumn; }
            set { m_SourceColumn = value ?? string.Empty; }
        }

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            DbType = DbType.Object;
        }

        public override string ToString()
        {
            return ParameterName;
        }
    }
}
