using System;
using System.Runtime.InteropServices;
using b;
using infraOMA;
using std;

// The tests call the host functions as the native host does.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("InfoCenter.Tests")]

// The declarations Module1.cs uses and does not hold: the C++ runtime's start-up helpers, the
// decompiler's names for native views, and the opaque native types that only appear as pointers.
internal partial class Module1
{
    // MSVC's start-up progress of one initialisation stage.
    internal enum Progress
    {
        NotStarted,
        Started,
        Finished
    }

    internal enum __scrt_native_startup_state
    {
        uninitialized,
        initializing,
        initialized
    }

    internal static __scrt_native_startup_state __scrt_current_native_startup_state;
    internal static uint __scrt_native_dllmain_reason;

    // Start-up bookkeeping of the C++ runtime; nothing here needs native initialisation.
    internal static bool ds;
    internal static bool dz;
    internal static bool dw;
    internal static bool dq;
    internal static int dt;
    internal unsafe static delegate*<void>* ej;
    internal unsafe static delegate*<void>* en;
    internal static uint ek;

    private static object s_lock;

    // Releases the wrapper's grid before a new one is made: the control is disposed, its
    // GCHandle freed and its cell deleted.
    internal unsafe static void fk(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            DataGridRootReset((msclr.s*)ptr, null);
            ((GCHandle)ptr->hGrid).Free();
            delete((void*)ptr, (uint)sizeof(OmaDataGridObj));
            *(nint*)e = 0;
        }
    }

    internal unsafe static void ir(PivotGridWrapper* e)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            PivotGridRootReset((msclr.ar*)ptr, null);
            ((GCHandle)ptr->hGrid).Free();
            delete((void*)ptr, (uint)sizeof(OmaPivotGridObj));
            *(nint*)e = 0;
        }
    }

    // Releases a tree: erases its nodes and frees its head.
    internal unsafe static void hp(w* e, y* _Al)
    {
        v* head = *(v**)e;
        if (head != null)
        {
            TreeEraseNodes(e, _Al, *(v**)((long)head + 8L));
            delete((void*)head, 40u);
        }
    }

    internal unsafe static void jk(av* e, ax* _Al)
    {
        au* head = *(au**)e;
        if (head != null)
        {
            PivotTreeEraseNodes(e, _Al, *(au**)((long)head + 8L));
            delete((void*)head, 40u);
        }
    }

    // The allocation size does not fit (std::length_error).
    internal static void ew()
    {
        throw new OutOfMemoryException("array too long");
    }

    internal static bool kd()
    {
        return false;
    }

    internal static bool ke()
    {
        return false;
    }

    internal static void kh()
    {
    }

    internal unsafe static void kv(LanguageSupport* A_0)
    {
    }

    internal static void ky()
    {
    }

    internal static void lk(object value)
    {
        s_lock = value;
    }

    internal static object ll()
    {
        return s_lock;
    }

    internal static void lm()
    {
        s_lock = null;
    }

    internal static void _app_exit_callback()
    {
    }

    internal static void _exit_callback()
    {
    }
}

internal class ThisModule
{
}

internal class ModuleUninitializer
{
    internal static readonly ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

    internal void AddHandler(EventHandler handler)
    {
        AppDomain.CurrentDomain.DomainUnload += handler;
        AppDomain.CurrentDomain.ProcessExit += handler;
    }
}

internal class ModuleLoadException : Exception
{
    internal ModuleLoadException(string message) : base(message)
    {
    }

    internal ModuleLoadException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
    internal Exception NestedException;

    internal ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
    {
        NestedException = nestedException;
    }
}

// Opaque native types: only ever used through pointers.
internal struct GwString { }
internal struct GwUDStr { }
internal struct GwCore { }
internal struct SCGlbVarSTRING { }
internal struct _s__ThrowInfo { }
internal struct __std_exception_data { }
internal struct _EXCEPTION_POINTERS { }
internal struct EHExceptionRecord { }
internal struct CONTEXT { }
internal struct _GUID { }
internal struct LanguageSupport { }

namespace b
{
    // A pointer-sized cell holding a GCHandle value (msclr::gcroot): to the data grid, to the pivot grid,
    // to the start-up message.
    internal struct x { }
    internal struct aw { }
    internal struct be { }
}

namespace std
{
    // Views of the std::_Tree containers: the containers, their nodes, and the allocator and
    // node holders.
    internal struct u { }
    internal struct v { }
    internal struct w { }
    internal struct y { }
    internal struct r { }
    internal struct aa { }
    internal struct ab { }
    internal struct ac { }
    internal struct at { }
    internal struct au { }
    internal struct av { }
    internal struct ax { }
    internal struct aq { }
    internal struct az { }
    internal struct ba { }
    internal struct bb { }
}

namespace c
{
    internal struct __clr_placement_new_t { }
}

namespace msclr
{
    // auto_gcroot of the data grid and of the pivot grid.
    internal struct s { }
    internal struct ar { }

    internal static class _detail_class
    {
        internal static readonly string _safe_true = "";
        internal static readonly string _safe_false = null;
    }
}
