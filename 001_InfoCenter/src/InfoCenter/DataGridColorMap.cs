/*
 * Holds one grid coloring rule: a column index, low and high bounds kept as strings, and
 * foreground and background colors. The default constructor starts the column at -1, and the copy
 * constructor duplicates all five fields.
 */
using System;
using System.Drawing;

// define DataGridColorMap object
namespace InfoCenter
{
    public class DataGridColorMap: IDisposable
    {
        public int _nColumn;
        public String _strLow;
        public String _strHigh;
        public Color _colorFore;
        public Color _colorBack;

        // copy constructor
        public DataGridColorMap(DataGridColorMap pdgColMap)
        {
            // The source must not be null, or reading its fields throws.
            _nColumn = pdgColMap._nColumn;
            _colorFore = pdgColMap._colorFore;
            _colorBack = pdgColMap._colorBack;
            _strLow = pdgColMap._strLow;
            _strHigh = pdgColMap._strHigh;
        }

        // default constructor
        public DataGridColorMap()
        {
            _nColumn = -1;
        }

        /// <summary>
        /// Releases nothing, since the class holds no resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
