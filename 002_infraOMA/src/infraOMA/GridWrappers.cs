using System;
using System.Runtime.InteropServices;

namespace infraOMA
{
    /// <summary>
    /// The host's window handle, opaque.
    /// </summary>
    public struct HWND__
    {
    }

    /// <summary>
    /// The cell holding the GCHandle value of the grid.
    /// </summary>
    public struct OmaDataGridObj
    {
        public IntPtr hGrid;
    }

    public struct OmaPivotGridObj
    {
        public IntPtr hGrid;
    }

    /// <summary>
    /// The host's record of one data grid. The host allocates it zeroed and hands it to
    /// DataGridCreate. Module1 reads the fields by these offsets (the 32-bit layout, widened to
    /// 8-byte pointers): the cell at +0, the parent window at +8, the resize flag at +16, the
    /// user data at +24.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 32)]
    public unsafe struct DataGridWrapper
    {
        [FieldOffset(0)]
        public OmaDataGridObj* pGrid;
        [FieldOffset(8)]
        public HWND__* hwndParent;
        [FieldOffset(16)]
        public sbyte nResizing;
        [FieldOffset(24)]
        public void* pUserData;
    }

    /// <summary>
    /// The host's record of one pivot grid: the cell at +0, the parent window at +8, the resize
    /// flag at +16.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public unsafe struct PivotGridWrapper
    {
        [FieldOffset(0)]
        public OmaPivotGridObj* pGrid;
        [FieldOffset(8)]
        public HWND__* hwndParent;
        [FieldOffset(16)]
        public sbyte nResizing;
    }
}
