/*
 * Holds a data-grid column number, foreground and background colours, and the strings _strLow and
 * _strHigh as public fields; the copy constructor duplicates an instance, and Dispose does no work
 * unless a subclass overrides Dispose(bool).
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows.Forms;

namespace infraOMA
{
    public class DataGridColorMap : IDisposable
	{
		// Constructor
		public DataGridColorMap(DataGridColorMap pdgColMap)
		{
			// Copies all five fields from the source; a null argument throws
			// NullReferenceException here.
			_nColumn = pdgColMap._nColumn;
			this._colorFore = pdgColMap._colorFore;
			this._colorBack = pdgColMap._colorBack;
			this._strLow = pdgColMap._strLow;
			this._strHigh = pdgColMap._strHigh;
		}
		public DataGridColorMap()
		{
			// Starts at -1 rather than the default 0, so a new map does not refer to the first
			// column.
			this._nColumn = -1;
		}
		protected virtual void Dispose(bool disposing)
		{
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
		// Members
		public int _nColumn;
		public System.Drawing.Color _colorFore;
		public System.Drawing.Color _colorBack;
		public string _strLow;
		public string _strHigh;
	}
}
