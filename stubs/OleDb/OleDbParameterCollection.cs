// Stands in for System.Data.OleDb.OleDbParameterCollection on MariaDB: an ordered list; order is what binds.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.OleDb
{
    public sealed class OleDbParameterCollection : DbParameterCollection
    {
        private readonly List<OleDbParameter> m_Items = new List<OleDbParameter>();

        internal OleDbParameterCollection()
        {
        }

        /// <summary>
        /// A null, or a parameter already in a collection, is added here as it is; the OleDb
        /// collection throws for both.
        /// </summary>
        public OleDbParameter Add(OleDbParameter value)
        {
            m_Items.Add(value);
            return value;
        }

        public override int Add(object value)
        {
            m_Items.Add((OleDbParameter)value);
            return m_Items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear()
        {
            m_Items.Clear();
        }

        public override bool Contains(object value)
        {
            return m_Items.Contains(value as OleDbParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)m_Items).CopyTo(array, index);
        }

        public override int Count
        {
            get { return m_Items.Count; }
        }

        public override IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        protected override DbParameter GetParameter(int index)
        {
            return m_Items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            int index = IndexOf(parameterName);
            if (index < 0)
                throw new IndexOutOfRangeException(parameterName);
            return m_Items[index];
        }

        public override int IndexOf(object value)
        {
            return m_Items.IndexOf(value as OleDbParameter);
        }

        public override int IndexOf(string parameterName)
        {
            return m_Items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            m_Items.Insert(index, (OleDbParameter)value);
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsSynchronized
        {
            get { return false; }
        }

        public override void Remove(object value)
        {
            m_Items.Remove((OleDbParameter)value);
        }

        public override void RemoveAt(int index)
        {
            m_Items.RemoveAt(index);
        }

        /// <summary>
        /// A name that is not in the list gives -1, so List.RemoveAt throws
        /// ArgumentOutOfRangeException, where the OleDb collection throws IndexOutOfRangeException.
        /// </summary>
        public override void RemoveAt(string parameterName)
        {
            m_Items.RemoveAt(IndexOf(parameterName));
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            m_Items[index] = (OleDbParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            // A missing name fails here the same way, with ArgumentOutOfRangeException from the
            // list.
            m_Items[IndexOf(parameterName)] = (OleDbParameter)value;
        }

        public override object SyncRoot
        {
            get { return ((ICollection)m_Items).SyncRoot; }
        }
    }
}
