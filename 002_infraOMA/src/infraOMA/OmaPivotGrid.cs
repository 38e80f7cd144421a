using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using InfoCenter;

namespace infraOMA
{
    /// <summary>
    /// The pivot grid the host embeds through Module1's PivotGrid* functions. It is InfoCenter's
    /// PivotControl without an InfoCenter around it: the host hands over the connection string
    /// and the SQL itself and calls fill().
    /// </summary>
    public class OmaPivotGrid : PivotControl
    {
        // The wrapper of each grid by the host window it was embedded in.
        private static readonly Dictionary<IntPtr, IntPtr> s_Wrappers = new Dictionary<IntPtr, IntPtr>();

        private unsafe PivotGridWrapper* m_pWrapper;

        public OmaPivotGrid() : base(null)
        {
            // The host places and sizes the grid itself (Resize); the panel's docking would tie it to
            // the host window.
            Dock = DockStyle.None;
        }

        /// <summary>
        /// The wrapper of the grid in this host window; a new, empty one the first time, for
        /// Create to fill.
        /// </summary>
        public static unsafe PivotGridWrapper* query_control_wrapper(HWND__* hwndParent)
        {
            IntPtr pWrapper;
            if (!s_Wrappers.TryGetValue((IntPtr)hwndParent, out pWrapper))
            {
                pWrapper = Marshal.AllocHGlobal(sizeof(PivotGridWrapper));
                *(PivotGridWrapper*)pWrapper = default(PivotGridWrapper);
                ((PivotGridWrapper*)pWrapper)->hwndParent = hwndParent;
                s_Wrappers[(IntPtr)hwndParent] = pWrapper;
            }
            return (PivotGridWrapper*)pWrapper;
        }

        public unsafe void register_wrapper(PivotGridWrapper* pWrapper)
        {
            m_pWrapper = pWrapper;
        }

        public unsafe void register_parent(HWND__* hwndParent)
        {
            m_hwndParent = (IntPtr)hwndParent;
            s_Wrappers[(IntPtr)hwndParent] = (IntPtr)m_pWrapper;
        }

        public unsafe void set_connection_string(sbyte* pszConnectionString)
        {
            set_ConnectionString("", new string(pszConnectionString));
        }

        public unsafe void set_sqlcommand(sbyte* pszCommand)
        {
            set_SQLCommand("", new string(pszCommand));
        }

        /// <summary>
        /// The host's SQL is final: there are no InfoCenter macros to expand.
        /// </summary>
        public override string prepare_sqlscript(string strSQL)
        {
            return strSQL;
        }

        /// <summary>
        /// There are no InfoCenter settings to save and no linked panels to remove.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            ControlDestroyed = true;
            base.OnHandleDestroyed(e);
        }
    }
}
