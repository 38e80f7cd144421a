/*
 * Lets native host code drive two managed grid controls, a data grid and a pivot grid, through
 * flat functions that take a pointer to a native wrapper block. Creation stores, at offset 0 of
 * that block, a pointer to a heap cell holding a GCHandle. Most later calls read that cell, fetch
 * the handle's target and forward to the grid only when both are non-null. Offset 8 of the block
 * holds the parent window, byte 16 a resize flag and offset 24 opaque user data, and Create must
 * run first because it is what stores the cell pointer. Alongside are tree helpers for 40-byte
 * nodes with a self-linked sentinel head, a padded aligned allocator, and the module's load and
 * unload bookkeeping: a GCHandle-held error message, a shared counter, encoded exit-list pointers
 * and a counting lock.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using b;
using infraOMA;
using std;

internal partial class Module1
{
    /// <summary>
    /// One of four Progress fields; in this class it is written only by ResetFirstProgress, which
    /// returns it to Progress.NotStarted. FixedAddressValueType keeps the static at one fixed
    /// address, so a pointer to it stays valid.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress firstProgress;

    /// <summary>
    /// OnDomainUnload swaps this to 1 with Interlocked.Exchange and proceeds only if the old value
    /// was 0, so the unload work runs at most once until ResetUnloadStarted sets it back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int unloadStarted;

    /// <summary>
    /// Returned to Progress.NotStarted by ResetSecondProgress, its only writer in this class.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress secondProgress;

    /// <summary>
    /// Gate for OnDomainUnload: while this is 0 the handler returns without touching unloadStarted
    /// or the shared counter. ResetDomainInitialized is its only writer in this class.
    /// </summary>
    [FixedAddressValueType]
    internal static int domainInitialized;

    /// <summary>
    /// Returned to Progress.NotStarted by ResetThirdProgress.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress thirdProgress;

    /// <summary>
    /// Cleared by ResetInitializedFlag; nothing in this class sets it to true.
    /// </summary>
    [FixedAddressValueType]
    internal static bool initializedFlag;

    /// <summary>
    /// Returned to Progress.NotStarted by ResetFourthProgress.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress fourthProgress;

    /// <summary>
    /// End of the app-domain exit list. _initatexit_app_domain copies the encoded begin pointer
    /// into it, so begin equals end and the list has no entries right after setup.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value for the lock object, or null for none. QueryLock rebuilds a GCHandle from
    /// it with GCHandle.FromIntPtr, and SetLock clears it to null before handing the new object to
    /// lk.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static void* lockHandle;

    /// <summary>
    /// Nesting depth of the counting lock. AcquireLock resets it to 0 when the lock is newly taken
    /// and then adds 1; ReleaseLock subtracts 1 and calls lm when it reaches 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int lockCount;

    /// <summary>
    /// Set to 32 by _initatexit_app_domain when it allocates the 128-byte block for the app-domain
    /// exit list.
    /// </summary>
    [FixedAddressValueType]
    internal static uint __exit_list_size_app_domain;

    /// <summary>
    /// Start of the app-domain exit list, stored after EncodePointer, so it must pass through
    /// DecodePointer before it can be dereferenced.
    /// </summary>
    [FixedAddressValueType]
    internal unsafe static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer within the same process; the exit-list pointers are kept only in
    /// encoded form, so reading them needs this.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
    public unsafe static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Encodes a pointer so its raw value is not kept in the field; _initatexit_m and
    /// _initatexit_app_domain apply it to the freshly allocated list block.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
    public unsafe static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// ThisCall imports from infrahost take the native object as their first argument, so p0 is the
    /// GwUDStr acted on and p1 the GwString passed to it.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern GwUDStr* GwUDStrFromGwString(GwUDStr* p0, GwString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern void GwUDStrDestroy(GwUDStr* p0);

    /// <summary>
    /// Called by AllocateAligned when the raw allocation returns zero.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    /// <summary>
    /// p1 is a byte-character string pointer passed unchanged; p0 is the GwString the call acts on
    /// and has the same type as the returned pointer.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern GwString* GwStringFromChars(GwString* p0, sbyte* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern void GwStringDestroy(GwString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal static extern short QueryShortValue();

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern int CompareChars(sbyte* p0, sbyte* p1, uint p2, uint p3);

    /// <summary>
    /// Several C# overloads share the name SCStringConstruct but bind to different exports through
    /// EntryPoint, so C# overload resolution decides which native constructor runs; this one takes
    /// a byte-character string.
    /// </summary>
    [DllImport("infrahost", EntryPoint="SCStringConstructChars", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringConstruct(SCString* p0, sbyte* p1);

    /// <summary>
    /// Overload for a single sbyte plus an int count, bound to SCStringConstructRepeat.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", EntryPoint="SCStringConstructRepeat", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern SCString* SCStringConstruct(SCString* p0, sbyte p1, int p2);

    /// <summary>
    /// Copy overload bound to SCStringConstructCopy; p1 is the source SCString.
    /// </summary>
    [DllImport("infrahost", EntryPoint="SCStringConstructCopy", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCString* SCStringConstruct(SCString* p0, SCString* p1);

    /// <summary>
    /// With no EntryPoint, this overload binds to the export literally named SCStringConstruct.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern SCString* SCStringConstruct(SCString* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SCStringDestroy(SCString* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", CallingConvention=CallingConvention.ThisCall, SetLastError=true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int SCStringQueryLength(SCString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int SCStringQueryInt(SCString* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void SCStringClear(SCString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte SCStringCharAt(SCString* p0, int p1);

    /// <summary>
    /// Returns a byte pointer for the SCString; DataGridSetItem hands such pointers straight to the
    /// grid without copying them first.
    /// </summary>
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern sbyte* SCStringChars(SCString* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern double SCStringToDouble(SCString* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringAssign(SCString* p0, sbyte* p1);

    /// <summary>
    /// Overload taking another SCString, bound to SCStringAssignString; the sbyte* overload above
    /// binds by its own name.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", EntryPoint="SCStringAssignString", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCString* SCStringAssign(SCString* p0, SCString* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringLeft(SCString* p0, SCString* p1, int p2);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCString* SCStringRight(SCString* p0, SCString* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void SCStringSetCharAt(SCString* p0, sbyte p1, int p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int SCStringFind(SCString* p0, sbyte* p1, int p2, int p3);

    /// <summary>
    /// Single-character overload bound to SCStringFindChar, taking one int after the character
    /// instead of two.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", EntryPoint="SCStringFindChar", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern int SCStringFind(SCString* p0, sbyte p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern int SCStringScan(SCString* p0, sbyte p1, sbyte p2, int p3, int p4, int p5);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int SCStringScanFrom(SCString* p0, sbyte p1, int p2, int p3, int p4);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern sbyte* SCStringBuffer(SCString* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCString* SCStringAppend(SCString* p0, SCString* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringConcat(SCString* p0, SCString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    internal unsafe static extern void SCStringTrim(SCString* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringCopy(SCString* p0, SCString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCGlbVarSTRING* SCGlbVarStringConstruct(SCGlbVarSTRING* p0, SCString* p1, uint p2, short p3);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void SCGlbVarStringDestroy(SCGlbVarSTRING* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCGlbVarStringValue(SCGlbVarSTRING* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.ThisCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCGlbVarSTRING* SCGlbVarStringAssign(SCGlbVarSTRING* p0, SCString* p1);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int IniValueIsTrue(SCString* p0, SCString* p1, int* p2);

    /// <summary>
    /// StdCall import named SendMessageW but resolved from infrahost; PivotGridSendMessage is its
    /// caller in this class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int SendMessageW(HWND__* p0, uint p1, uint p2, int p3);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __CxxQueryExceptionSize();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
    internal unsafe static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern int __CxxDetectRethrow(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void delete(void* p0, uint p1);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int isalpha(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern sbyte QueryCharFlag();

    /// <summary>
    /// The first two SCStringAdd overloads bind through EntryPoint to exports named after their
    /// operand order; the third, with two SCString operands, binds by its own name.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", EntryPoint="SCStringAddCharsString", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern SCString* SCStringAdd(SCString* p0, sbyte* p1, SCString* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", EntryPoint="SCStringAddStringChars", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern SCString* SCStringAdd(SCString* p0, SCString* p1, sbyte* p2);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SCStringAdd(SCString* p0, SCString* p1, SCString* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void FreeChars(sbyte* p0);

    /// <summary>
    /// Used by the SetParent entry points to move both a grid's window and its first child under
    /// the stored parent.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern HWND__* SetParent(HWND__* p0, HWND__* p1);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name. DataGridCreate,
    /// PivotGridCreate and AllocateAligned test its result for null before writing through it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void* @new(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern SCString* SilDo(SCString* p0, SCString* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern HWND__* GetParent(HWND__* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void DeleteArray(void* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    internal unsafe static extern void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern GwCore* GwConnection(HWND__* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal unsafe static extern void** __current_exception_context();

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void terminate();

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void** __current_exception();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal unsafe static extern void* _getFiberPtrId();

    /// <summary>
    /// Called by DefaultDomainExitCallback only while dw is true, after which the native startup
    /// state is set back to uninitialized.
    /// </summary>
    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.StdCall)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void Sleep(uint p0);

    [DllImport("infrahost", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal unsafe static extern void __security_init_cookie();

    /// <summary>
    /// Matches the placement form of new through its __clr_placement_new_t parameter; the body is
    /// empty, so no memory is released through this overload.
    /// </summary>
    internal unsafe static void delete(void* A_0, void* A_1, c.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Finds a data-grid wrapper from a parent window by delegating to the static
    /// OmaDataGrid.query_control_wrapper; no wrapper state is read here.
    /// </summary>
    internal unsafe static DataGridWrapper* DataGridQueryControlWrapper(HWND__* hwndParent)
    {
        return OmaDataGrid.query_control_wrapper(hwndParent);
    }

    /// <summary>
    /// Passes the same address twice, viewed once as w* and once as y*, to hp.
    /// </summary>
    internal unsafe static void TreeRelease(r* e)
    {
        hp((w*)e, (y*)e);
    }

    /// <summary>
    /// Creates the managed grid and ties it to the native wrapper. The first 8 bytes of the wrapper
    /// receive a pointer to a cell holding a GCHandle to the grid.
    /// </summary>
    internal unsafe static void DataGridCreate(DataGridWrapper* e)
    {
        // fk runs on the wrapper before any cell is allocated or stored into it.
        fk(e);
        // The cell is exactly one GCHandle value wide.
        OmaDataGridObj* val = (OmaDataGridObj*)@new((uint)sizeof(OmaDataGridObj));
        // ptr2 becomes the cell address when allocation succeeded and null otherwise; either way
        // it is written to offset 0 of the wrapper below.
        OmaDataGridObj* ptr2;
        // Stays false only if GCHandle.Alloc throws inside the try; the finally block then frees
        // the raw cell with the size it was allocated with, and the exception propagates.
        bool constructed = false;
        try
        {
            // A null result from @new skips handle allocation; the wrapper then stores null, which
            // the grid entry points test before touching the cell.
            if (val != null)
            {
                *(IntPtr*)val = (IntPtr)GCHandle.Alloc(null);
                ptr2 = val;
            }
            else
            {
                ptr2 = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)val, (uint)sizeof(OmaDataGridObj));
            }
        }
        *(nint*)e = (nint)ptr2;
        // The grid is built only after the cell holds an empty handle, so DataGridRootReset reads
        // a valid handle whose target is still null.
        OmaDataGrid val3 = new OmaDataGrid();
        // On a fresh cell the current target is null, which differs from the new grid, so nothing
        // is disposed and the new grid becomes the handle's target.
        DataGridRootReset((msclr.s*)ptr2, val3);
        // register_wrapper gives the grid the native wrapper's address before CreateControl runs;
        // both calls reach the same grid through the cell.
        DataGridFromRoot((x*)ptr2).register_wrapper(e);
        DataGridFromRoot((x*)ptr2).CreateControl();
    }

    internal unsafe static void DataGridShow(DataGridWrapper* e)
    {
        // Most grid entry points repeat this two-step guard: a null cell pointer at offset 0 or a
        // handle with no target turns the call into a no-op or a default return.
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).Show();
            }
        }
    }

    internal unsafe static void DataGridResize(DataGridWrapper* e, int nWidth, int nHeight)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            // Byte 16 of the wrapper is raised for the duration of the resize. Code reacting to
            // size changes can then tell that a host-driven resize is underway.
            if (DataGridFromRoot((x*)ptr) != null)
            {
                *(sbyte*)((long)e + 16L) = 1;
                // Width and Height are set as two separate property writes, and both happen while
                // the flag at byte 16 is 1.
                DataGridFromRoot((x*)ptr).Width = nWidth;
                DataGridFromRoot((x*)ptr).Height = nHeight;
                *(sbyte*)((long)e + 16L) = 0;
            }
        }
    }

    internal unsafe static void* DataGridQueryChildHandle(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Index 0 of Controls is taken as the child, so this requires the grid to hold at
                // least one child control.
                return (void*)DataGridFromRoot((x*)ptr).Controls[0].Handle;
            }
        }
        return null;
    }

    internal unsafe static void* DataGridQueryHandle(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The grid's own window handle; null comes back instead when there is no cell or
                // no grid.
                return (void*)DataGridFromRoot((x*)ptr).Handle;
            }
        }
        return null;
    }

    internal unsafe static void DataGridSetParent(DataGridWrapper* e, HWND__* hwndParent)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                *(nint*)((long)e + 8L) = (nint)hwndParent;
                // register_parent is told of the new parent after offset 8 is written, so
                // DataGridQueryParent already reports it during the call.
                DataGridFromRoot((x*)ptr).register_parent(hwndParent);
                // Both the grid window and its first child get the parent read back from offset 8,
                // so the child ends up beside the grid window under hwndParent rather than inside
                // it.
                SetParent((HWND__*)DataGridQueryHandle(e), (HWND__*)(*(nint*)((long)e + 8L)));
                SetParent((HWND__*)DataGridQueryChildHandle(e), (HWND__*)(*(nint*)((long)e + 8L)));
            }
        }
    }

    /// <summary>
    /// In this class DataGridSetParent is the only writer of offset 8, and it writes only when a
    /// grid exists; without one this returns the slot's earlier content.
    /// </summary>
    internal unsafe static HWND__* DataGridQueryParent(DataGridWrapper* e)
    {
        // Returns whatever was last stored at offset 8, with no check that a grid exists.
        return *(HWND__**)((long)e + 8L);
    }

    internal unsafe static void DataGridSetConnectionString(DataGridWrapper* e, sbyte* pszConnectionString)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The byte-string pointer goes to the grid unchanged; unlike DataGridLocateItem,
                // no managed string is built here.
                DataGridFromRoot((x*)ptr).set_connection_string(pszConnectionString);
            }
        }
    }

    internal unsafe static void DataGridSetSqlCommand(DataGridWrapper* e, sbyte* pszCommand)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Same pass-through as the connection string: the raw byte pointer reaches
                // set_sqlcommand.
                DataGridFromRoot((x*)ptr).set_sqlcommand(pszCommand);
            }
        }
    }

    internal unsafe static void DataGridSetName(DataGridWrapper* e, sbyte* pszText)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).set_name(pszText);
            }
        }
    }

    internal unsafe static void DataGridSetFocus(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).set_focus();
            }
        }
    }

    internal unsafe static int DataGridSetItem(DataGridWrapper* e, int nRow, SCString* scsColumn, SCString* scsValue)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // SCStringChars yields byte pointers for column and value, which set_item receives
                // directly; -1 is returned when there is no grid, otherwise the grid's own result.
                sbyte* ptr6 = SCStringChars(scsColumn);
                sbyte* ptr7 = SCStringChars(scsValue);
                return DataGridFromRoot((x*)ptr).set_item(nRow, ptr6, ptr7);
            }
        }
        return -1;
    }

    internal unsafe static void DataGridSetHeaderColor(DataGridWrapper* e, int lBackRGB)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // lBackRGB is passed through as an int color value without conversion.
                DataGridFromRoot((x*)ptr).set_header_color(lBackRGB);
            }
        }
    }

    internal unsafe static void DataGridAddHeaderText(DataGridWrapper* e, sbyte* pszText)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).add_header_text(pszText);
            }
        }
    }

    internal unsafe static void DataGridReset(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Only the grid is reset; the wrapper's parent slot, resize flag and user data
                // keep their values.
                DataGridFromRoot((x*)ptr).reset();
            }
        }
    }

    internal unsafe static void DataGridSetSorting(DataGridWrapper* e, int nColumn, int nDirection)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) == null)
            {
                return;
            }
            // A negative column is clamped to 0 before forwarding, so set_sorting never receives a
            // value below 0 from here.
            if (nColumn < 0)
            {
                nColumn = 0;
            }
            // Maps the host direction onto the grid's sign convention: 2 becomes -1 and any other
            // value becomes 1. Example: (nColumn -3, nDirection 2) reaches set_sorting as (0, -1),
            // while (4, 1) and (4, 0) both reach it as (4, 1).
            int direction = -1;
            if (nDirection != 2)
            {
                direction = -direction;
            }
            nDirection = direction;
            DataGridFromRoot((x*)ptr).set_sorting(nColumn, nDirection);
        }
    }

    internal unsafe static void DataGridQuerySorting(DataGridWrapper* e, int* nColumn, int* nDirection)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The grid writes both outputs, then the direction is folded back to host codes: 0
                // or any positive value reads as 1, any negative value as 2. Round trip: host 2
                // gives -1 gives 2, host 1 gives 1 gives 1. Without a grid both outputs are left
                // unwritten.
                DataGridFromRoot((x*)ptr).query_sorting(nColumn, nDirection);
                if (*nDirection >= 0)
                {
                    *nDirection = 1;
                }
                else
                {
                    *nDirection = 2;
                }
            }
        }
    }

    internal unsafe static int DataGridLocateItem(DataGridWrapper* e, sbyte* pszColumn, sbyte* pszRestriction)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Builds managed strings from the null-terminated byte strings, because
                // locate_item takes string arguments; -1 is the result when there is no grid.
                string pszColumn2 = new string(pszColumn);
                string pszRestriction2 = new string(pszRestriction);
                return DataGridFromRoot((x*)ptr).locate_item(pszColumn2, pszRestriction2);
            }
        }
        return -1;
    }

    internal unsafe static int DataGridSelectItem(DataGridWrapper* e, sbyte* pszColumn, sbyte* pszRestriction)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Same conversion as DataGridLocateItem; the grid's select_item result is
                // returned, or -1 without a grid.
                string pszColumn2 = new string(pszColumn);
                string pszRestriction2 = new string(pszRestriction);
                return DataGridFromRoot((x*)ptr).select_item(pszColumn2, pszRestriction2);
            }
        }
        return -1;
    }

    internal unsafe static int DataGridSelectSortedItem(DataGridWrapper* e, sbyte* pszText)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // A single byte string is converted for select_sorted_item; -1 without a grid.
                string pszValue = new string(pszText);
                return DataGridFromRoot((x*)ptr).select_sorted_item(pszValue);
            }
        }
        return -1;
    }

    internal unsafe static int DataGridQueryRowCount(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Returns -1 when there is no grid, otherwise the grid's row count unchanged.
                return DataGridFromRoot((x*)ptr).query_row_count();
            }
        }
        return -1;
    }

    internal unsafe static int DataGridQuerySelectedRow(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Also -1 without a grid; the grid's own value is passed through unchanged.
                return DataGridFromRoot((x*)ptr).query_selected_row();
            }
        }
        return -1;
    }

    internal unsafe static void DataGridSelectNextRow(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).select_next_row();
            }
        }
    }

    internal unsafe static void DataGridSelectAll(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).select_all();
            }
        }
    }

    internal unsafe static void DataGridDeselectAll(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).deselect_all();
            }
        }
    }

    internal unsafe static int DataGridExcelExport(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // excel_export's int result is returned as is, with -1 as the value when there is
                // no grid.
                return DataGridFromRoot((x*)ptr).excel_export();
            }
        }
        return -1;
    }

    /// <summary>
    /// Writes offset 24 without any grid check, so it stores the pointer even when no grid exists;
    /// nothing in this class reads the slot back.
    /// </summary>
    internal unsafe static void DataGridSetUserData(DataGridWrapper* e, void* A_0)
    {
        *(void**)((long)e + 24L) = A_0;
    }

    internal unsafe static void DataGridRemoveSelection(DataGridWrapper* e, uint nISN)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // nISN is passed through unchanged as a uint.
                DataGridFromRoot((x*)ptr).remove_selection(nISN);
            }
        }
    }

    internal unsafe static uint DataGridQueryFirstSelection(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The grid's value is cast to uint and 0 is the result without a grid, so a 0 from
                // here can mean either no grid or a 0 from the grid.
                return (uint)DataGridFromRoot((x*)ptr).query_first_selection();
            }
        }
        return 0u;
    }

    internal unsafe static uint DataGridQueryNextSelection(DataGridWrapper* e, uint nISN)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Same pattern as DataGridQueryFirstSelection: the grid's result for nISN cast to
                // uint, or 0 without a grid.
                return (uint)DataGridFromRoot((x*)ptr).query_next_selection(nISN);
            }
        }
        return 0u;
    }

    internal unsafe static uint DataGridQueryPrevSelection(DataGridWrapper* e, uint nISN)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The previous-selection query follows the same cast and the same 0 default.
                return (uint)DataGridFromRoot((x*)ptr).query_prev_selection(nISN);
            }
        }
        return 0u;
    }

    internal unsafe static uint DataGridQueryCurrentIsn(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                return (uint)DataGridFromRoot((x*)ptr).query_current_isn();
            }
        }
        return 0u;
    }

    internal unsafe static int DataGridQuerySelectionCount(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Unlike the row queries, the default here is 0 rather than -1.
                return DataGridFromRoot((x*)ptr).query_selection_count();
            }
        }
        return 0;
    }

    internal unsafe static int DataGridQuerySelectionIndex(DataGridWrapper* e, uint nISN)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // Also 0 without a grid, which a caller cannot tell apart from an index of 0
                // returned by the grid.
                return DataGridFromRoot((x*)ptr).query_selection_index(nISN);
            }
        }
        return 0;
    }

    internal unsafe static void DataGridSetLastVisibleColumn(DataGridWrapper* e, int nLastVisibleColumn)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).set_last_visible_column(nLastVisibleColumn);
            }
        }
    }

    internal unsafe static void DataGridResetColorMap(DataGridWrapper* e)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                DataGridFromRoot((x*)ptr).reset_color_map();
            }
        }
    }

    internal unsafe static void DataGridAddColorMapEntry(DataGridWrapper* e, int nColumn, SCString* scsLow, SCString* scsHigh, int lForeRGB, int lBackRGB)
    {
        OmaDataGridObj* ptr = *(OmaDataGridObj**)e;
        if (ptr != null)
        {
            if (DataGridFromRoot((x*)ptr) != null)
            {
                // The low and high bounds go to the grid as SCString pointers, not converted,
                // together with the two int colors.
                DataGridFromRoot((x*)ptr).add_color_map_entry(nColumn, scsLow, scsHigh, lForeRGB, lBackRGB);
            }
        }
    }

    internal unsafe static string DataGridRootToString(msclr.s* e)
    {
        // Returns one of two fixed msclr strings, chosen only by whether the cell's handle
        // currently has a grid target.
        if (DataGridFromRoot((x*)e) != null)
        {
            return msclr._detail_class._safe_true;
        }
        return msclr._detail_class._safe_false;
    }

    /// <summary>
    /// Leaves the tree empty but reusable. All three head links point back at the head, and the
    /// count at offset 8 of the container becomes 0.
    /// </summary>
    internal unsafe static void TreeEraseAll(u* e)
    {
        // The first word of the container is its head node, read once and reused for every write
        // below.
        v* ptr = *(v**)e;
        // The root is read from offset 8 of the head and erased before the head's links are reset.
        // Reversing that order would lose the tree and leak it.
        TreeEraseNodes((w*)e, (y*)e, *(v**)((long)ptr + 8L));
        *(nint*)((long)ptr + 8) = (nint)ptr;
        *(nint*)ptr = (nint)ptr;
        *(nint*)((long)ptr + 16) = (nint)ptr;
        *(int*)((long)e + 8) = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static OmaDataGrid DataGridFromRoot(x* e)
    {
        // The cell holds the GCHandle value, and a null target yields null. The callers check for
        // that.
        IntPtr value = *(IntPtr*)e;
        // The explicit conversion rebuilds a GCHandle value from the stored integer; no handle is
        // allocated, so nothing here needs freeing.
        GCHandle handle = (GCHandle)value;
        return (OmaDataGrid)handle.Target;
    }

    internal unsafe static void DataGridRootReset(msclr.s* e, OmaDataGrid _new_ptr)
    {
        // Reference comparison: when the new grid already is the current target nothing happens,
        // so resetting to the same grid never disposes it.
        if ((object)DataGridFromRoot((x*)e) != (object)_new_ptr)
        {
            // Otherwise the current grid, if any, is disposed before the handle points at the new
            // one. Example: target A and new B disposes A then targets B; target null and new B
            // only targets B.
            OmaDataGrid val = DataGridFromRoot((x*)e);
            if (val != null)
            {
                ((IDisposable)val).Dispose();
            }
            DataGridRootAssign((x*)e, _new_ptr);
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static x* DataGridRootAssign(x* e, OmaDataGrid t)
    {
        IntPtr value = *(IntPtr*)e;
        GCHandle handle = (GCHandle)value;
        // Changes the target of the existing handle instead of allocating a new one, so the handle
        // value in the cell, and any wrapper pointing at the cell, stay valid.
        handle.Target = t;
        return e;
    }

    internal unsafe static void TreeEraseNodes(w* e, y* _Al, v* _Rootnode)
    {
        // Byte 25 of a node is the sentinel flag, and the head created by the buy-head routine has
        // it set to 1. Erasing stops on reaching the sentinel, so the head itself is never deleted
        // here.
        if (*(sbyte*)((long)_Rootnode + 25L) == 0)
        {
            do
            {
                // Recurses into the link at offset 16, then walks the link at offset 0 iteratively.
                // Recursion depth therefore follows only one side of the tree.
                TreeEraseNodes(e, _Al, *(v**)((long)_Rootnode + 16L));
                // The next link is read into _Rootnode before ptr is deleted, since the node's
                // memory cannot be read after delete.
                v* ptr = _Rootnode;
                _Rootnode = *(v**)_Rootnode;
                // Each node is a fixed 40-byte block. That size must match the allocation size in
                // the allocate-nodes routine.
                delete((void*)ptr, 40u);
            }
            while (*(sbyte*)((long)_Rootnode + 25L) == 0);
        }
    }

    internal unsafe static v* TreeBuyHead(y* _Al)
    {
        // A count of 1 means 40 bytes, under the 4096 threshold, so the head comes from @new; its
        // three links then point at itself and bytes 24 and 25 become 1, the link state
        // TreeEraseAll also restores.
        v* ptr = TreeAllocateNodes(_Al, 1u);
        *(nint*)ptr = (nint)ptr;
        *(nint*)((long)ptr + 8) = (nint)ptr;
        *(nint*)((long)ptr + 16) = (nint)ptr;
        *(sbyte*)((long)ptr + 24) = 1;
        *(sbyte*)((long)ptr + 25) = 1;
        return ptr;
    }

    /// <summary>
    /// Node holders and head holders share one layout here: both are cast to ab* so TreeFreeNode
    /// can read the node pointer at offset 8.
    /// </summary>
    internal unsafe static void TreeNodeRelease(aa* e)
    {
        TreeFreeNode((ab*)e);
    }

    internal unsafe static v* TreeAllocateNodes(y* e, uint _Count)
    {
        // 107374182 is the largest count whose byte size, at 40 bytes per node, still fits in a
        // uint: 107374182 * 40 = 4294967280. Any larger count would wrap the multiplication, so it
        // is rejected first.
        if (_Count > 107374182)
        {
            ew();
        }
        // Worked sizes: 100 nodes give 4000 bytes and use @new, 103 give 4120 and use
        // AllocateAligned, and 0 gives 0 and returns null without allocating.
        uint num = _Count * 40;
        return (v*)((num >= 4096) ? AllocateAligned(num) : ((num != 0) ? @new(num) : null));
    }

    /// <summary>
    /// Same release path as TreeNodeRelease, through TreeFreeNode.
    /// </summary>
    internal unsafe static void TreeHeadRelease(ac* e)
    {
        TreeFreeNode((ab*)e);
    }

    internal unsafe static void TreeFreeNode(ab* e)
    {
        // Offset 8 holds the node pointer owned by this holder. Zero means nothing is owned, so
        // nothing is freed.
        nint num = *(nint*)((long)e + 8);
        if (num != 0)
        {
            // 40 bytes matches one node from TreeAllocateNodes with a count of 1.
            delete((void*)num, 40u);
        }
    }

    internal unsafe static void* AllocateAligned(uint _Bytes)
    {
        // Example: a 4096-byte request allocates 4135 bytes.
        uint total = _Bytes + 39;
        // Guards against wraparound. If adding the 39 padding bytes overflows a uint, the sum is
        // not larger than the request and allocation is refused.
        if (total <= _Bytes)
        {
            ew();
        }
        nint num = (nint)@new(total);
        if (num != 0)
        {
            // Rounds the raw block up to a 32-byte boundary and stores the raw address in the 8
            // bytes just below the result, so the matching free can find it. The 39 extra bytes
            // are 31 for alignment plus 8 for that stored address. Example: raw 0x1000 gives
            // (0x1000 + 39) & ~31 = 0x1020, and the raw address sits at 0x1018.
            void* result = (void*)((num + 39) & ~(nint)31);
            *(nint*)((long)result - 8L) = num;
            return result;
        }
        // Reached only when @new returned zero; the null after it is returned only if that call
        // returns.
        _invalid_parameter_noinfo_noreturn();
        return null;
    }

    /// <summary>
    /// Pivot counterpart of DataGridQueryControlWrapper, delegating to
    /// OmaPivotGrid.query_control_wrapper.
    /// </summary>
    internal unsafe static PivotGridWrapper* PivotGridQueryControlWrapper(HWND__* hwndParent)
    {
        return OmaPivotGrid.query_control_wrapper(hwndParent);
    }

    /// <summary>
    /// Passes the same address, viewed as av* and as ax*, to jk.
    /// </summary>
    internal unsafe static void PivotTreeRelease(aq* e)
    {
        jk((av*)e, (ax*)e);
    }

    /// <summary>
    /// Same sequence as DataGridCreate with the pivot types: ir runs on the wrapper, a one-handle
    /// cell is stored at offset 0, then a new pivot grid becomes the handle's target, receives the
    /// wrapper and has CreateControl called.
    /// </summary>
    internal unsafe static void PivotGridCreate(PivotGridWrapper* e)
    {
        ir(e);
        OmaPivotGridObj* val = (OmaPivotGridObj*)@new((uint)sizeof(OmaPivotGridObj));
        OmaPivotGridObj* ptr2;
        bool constructed = false;
        // Freed in the finally only if handle allocation throws.
        try
        {
            if (val != null)
            {
                *(IntPtr*)val = (IntPtr)GCHandle.Alloc(null);
                ptr2 = val;
            }
            else
            {
                ptr2 = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)val, (uint)sizeof(OmaPivotGridObj));
            }
        }
        *(nint*)e = (nint)ptr2;
        OmaPivotGrid val3 = new OmaPivotGrid();
        // The fresh cell's target is null, so nothing is disposed before the new pivot grid is
        // assigned.
        PivotGridRootReset((msclr.ar*)ptr2, val3);
        PivotGridFromRoot((aw*)ptr2).register_wrapper(e);
        PivotGridFromRoot((aw*)ptr2).CreateControl();
    }

    internal unsafe static void PivotGridShow(PivotGridWrapper* e)
    {
        // Same two-level guard as the data-grid calls: the cell pointer at offset 0, then the
        // handle's target.
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                PivotGridFromRoot((aw*)ptr).Show();
            }
        }
    }

    internal unsafe static void PivotGridResize(PivotGridWrapper* e, int nWidth, int nHeight)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                *(sbyte*)((long)e + 16L) = 1;
                // Byte 16 stays 1 across both property writes; PivotGridIsResizing reports true
                // during that window.
                PivotGridFromRoot((aw*)ptr).Width = nWidth;
                PivotGridFromRoot((aw*)ptr).Height = nHeight;
                *(sbyte*)((long)e + 16L) = 0;
            }
        }
    }

    /// <summary>
    /// Reads the byte as unsigned, so any non-zero value counts as resizing.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool PivotGridIsResizing(PivotGridWrapper* e)
    {
        // True only inside PivotGridResize, between setting and clearing byte 16.
        return *(byte*)((long)e + 16L) != 0;
    }

    internal unsafe static void* PivotGridQueryChildHandle(PivotGridWrapper* e)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                // Requires at least one child control, taken from index 0.
                return (void*)PivotGridFromRoot((aw*)ptr).Controls[0].Handle;
            }
        }
        return null;
    }

    internal unsafe static void* PivotGridQueryHandle(PivotGridWrapper* e)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                return (void*)PivotGridFromRoot((aw*)ptr).Handle;
            }
        }
        return null;
    }

    internal unsafe static void PivotGridSetParent(PivotGridWrapper* e, HWND__* hwndParent)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                *(nint*)((long)e + 8L) = (nint)hwndParent;
                // Offset 8 is written first, then the grid learns of the parent, then the grid
                // window and its first child are both reparented to the stored handle.
                PivotGridFromRoot((aw*)ptr).register_parent(hwndParent);
                SetParent((HWND__*)PivotGridQueryHandle(e), (HWND__*)(*(nint*)((long)e + 8L)));
                SetParent((HWND__*)PivotGridQueryChildHandle(e), (HWND__*)(*(nint*)((long)e + 8L)));
            }
        }
    }

    /// <summary>
    /// Written only by PivotGridSetParent, and only when a pivot grid exists.
    /// </summary>
    internal unsafe static HWND__* PivotGridQueryParent(PivotGridWrapper* e)
    {
        return *(HWND__**)((long)e + 8L);
    }

    internal unsafe static void PivotGridSetConnectionString(PivotGridWrapper* e, sbyte* pszConnectionString)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                // The byte-string pointer passes through unchanged.
                PivotGridFromRoot((aw*)ptr).set_connection_string(pszConnectionString);
            }
        }
    }

    internal unsafe static void PivotGridSetSqlCommand(PivotGridWrapper* e, sbyte* pszCommand)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                PivotGridFromRoot((aw*)ptr).set_sqlcommand(pszCommand);
            }
        }
    }

    internal unsafe static int PivotGridFill(PivotGridWrapper* e)
    {
        OmaPivotGridObj* ptr = *(OmaPivotGridObj**)e;
        if (ptr != null)
        {
            if (PivotGridFromRoot((aw*)ptr) != null)
            {
                // 0 is the value without a grid, unlike most int queries on the data grid, which
                // use -1.
                return PivotGridFromRoot((aw*)ptr).fill();
            }
        }
        return 0;
    }

    /// <summary>
    /// nMsg is cast to uint, so a negative value arrives as a large unsigned message number;
    /// SendMessageW's result is returned unchanged.
    /// </summary>
    internal unsafe static int PivotGridSendMessage(PivotGridWrapper* e, int nMsg, uint wParam, int lParam)
    {
        // Sends to the stored parent handle at offset 8, not to the grid itself. Before a parent
        // is set, this is whatever that slot holds.
        return SendMessageW(*(HWND__**)((long)e + 8L), (uint)nMsg, wParam, lParam);
    }

    internal unsafe static string PivotGridRootToString(msclr.ar* e)
    {
        // Same two fixed strings as DataGridRootToString, chosen by whether the pivot handle has a
        // target.
        if (PivotGridFromRoot((aw*)e) != null)
        {
            return msclr._detail_class._safe_true;
        }
        return msclr._detail_class._safe_false;
    }

    internal unsafe static void PivotTreeEraseAll(at* e)
    {
        // Erases from the root at offset 8 of the head, then restores the head's self links and
        // zeroes the count at offset 8 of the container, as TreeEraseAll does for the data-grid
        // tree.
        au* ptr = *(au**)e;
        PivotTreeEraseNodes((av*)e, (ax*)e, *(au**)((long)ptr + 8L));
        *(nint*)((long)ptr + 8) = (nint)ptr;
        *(nint*)ptr = (nint)ptr;
        *(nint*)((long)ptr + 16) = (nint)ptr;
        *(int*)((long)e + 8) = 0;
    }

    [SecuritySafeCritical]
    internal unsafe static OmaPivotGrid PivotGridFromRoot(aw* e)
    {
        // Reads the GCHandle from the cell and returns its target, which may be null.
        IntPtr value = *(IntPtr*)e;
        // As in DataGridFromRoot, the handle is rebuilt from the stored value without allocating.
        GCHandle handle = (GCHandle)value;
        return (OmaPivotGrid)handle.Target;
    }

    internal unsafe static void PivotGridRootReset(msclr.ar* e, OmaPivotGrid _new_ptr)
    {
        // Reference test first, so passing the current pivot grid leaves it undisposed and still
        // assigned.
        if ((object)PivotGridFromRoot((aw*)e) != (object)_new_ptr)
        {
            OmaPivotGrid val = PivotGridFromRoot((aw*)e);
            if (val != null)
            {
                ((IDisposable)val).Dispose();
            }
            PivotGridRootAssign((aw*)e, _new_ptr);
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static aw* PivotGridRootAssign(aw* e, OmaPivotGrid t)
    {
        IntPtr value = *(IntPtr*)e;
        GCHandle handle = (GCHandle)value;
        // Retargets the existing handle, keeping the cell's stored value valid.
        handle.Target = t;
        return e;
    }

    internal unsafe static void PivotTreeEraseNodes(av* e, ax* _Al, au* _Rootnode)
    {
        // Byte 25 marks the head sentinel, so only real nodes are erased and freed.
        if (*(sbyte*)((long)_Rootnode + 25L) == 0)
        {
            do
            {
                PivotTreeEraseNodes(e, _Al, *(au**)((long)_Rootnode + 16L));
                // The next link is taken before the node is freed.
                au* ptr = _Rootnode;
                _Rootnode = *(au**)_Rootnode;
                // Pivot tree nodes are 40 bytes, matching the allocation size.
                delete((void*)ptr, 40u);
            }
            while (*(sbyte*)((long)_Rootnode + 25L) == 0);
        }
    }

    internal unsafe static au* PivotTreeBuyHead(ax* _Al)
    {
        // Head built like TreeBuyHead: one 40-byte node from @new, self-linked, with bytes 24 and
        // 25 set to 1.
        au* ptr = PivotTreeAllocateNodes(_Al, 1u);
        *(nint*)ptr = (nint)ptr;
        *(nint*)((long)ptr + 8) = (nint)ptr;
        *(nint*)((long)ptr + 16) = (nint)ptr;
        *(sbyte*)((long)ptr + 24) = 1;
        *(sbyte*)((long)ptr + 25) = 1;
        return ptr;
    }

    /// <summary>
    /// The holder is cast to ba* so PivotTreeFreeNode can read its node at offset 8.
    /// </summary>
    internal unsafe static void PivotTreeNodeRelease(az* e)
    {
        PivotTreeFreeNode((ba*)e);
    }

    internal unsafe static au* PivotTreeAllocateNodes(ax* e, uint _Count)
    {
        // Same overflow bound as the data-grid tree: 107374182 nodes of 40 bytes is the most that
        // fits in a uint.
        if (_Count > 107374182)
        {
            ew();
        }
        // Same size split as TreeAllocateNodes: under 4096 bytes uses @new, 4096 and up uses
        // AllocateAligned, and 0 returns null.
        uint num = _Count * 40;
        return (au*)((num >= 4096) ? AllocateAligned(num) : ((num != 0) ? @new(num) : null));
    }

    internal unsafe static void PivotTreeHeadRelease(bb* e)
    {
        PivotTreeFreeNode((ba*)e);
    }

    internal unsafe static void PivotTreeFreeNode(ba* e)
    {
        // Frees only a non-zero node pointer at offset 8, so an empty holder is a no-op.
        nint num = *(nint*)((long)e + 8);
        if (num != 0)
        {
            // One 40-byte node.
            delete((void*)num, 40u);
        }
    }

    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityPermission(SecurityAction.Assert, UnmanagedCode = true)]
    internal unsafe static int TerminateOnCxxException(_EXCEPTION_POINTERS* pExPtrs)
    {
        // The first field of the exception pointers block is the exception record, and the
        // record's first int is the exception code.
        EHExceptionRecord* ptr = *(EHExceptionRecord**)pExPtrs;
        // Records whose code differs from the constant return 0 at once, which an exception filter
        // treats as continue searching.
        if (*(int*)ptr != -529697949)
        {
            return 0;
        }
        *(EHExceptionRecord**)__current_exception() = ptr;
        // Offset 8 of the pointers block is the context record; record and context are stored into
        // the slots returned by __current_exception and __current_exception_context before
        // terminate is called.
        CONTEXT* ptr2 = *(CONTEXT**)((long)pExPtrs + 8L);
        *(CONTEXT**)__current_exception_context() = ptr2;
        terminate();
        // Reached only if terminate returns.
        return 0;
    }

    internal static void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException)
    {
        // The message is fixed; the primary exception goes in as innerException and the later one
        // as nestedException, which may be null.
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadException(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    internal static void RegisterModuleUninitializer(EventHandler handler)
    {
        // Adds the handler to the static _ModuleUninitializer; RegisterUnloadEvents passes
        // OnDomainUnload here.
        ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    [SecuritySafeCritical]
    internal unsafe static Guid ToManagedGuid(_GUID* guid)
    {
        // Reads the native layout: a 4-byte field at 0, read as int and reinterpreted as uint so
        // no bits change, two 2-byte fields at 4 and 6, and eight single bytes at 8 through 15. A
        // first int of -1 becomes 0xFFFFFFFF.
        return new Guid((uint)(*(int*)guid), *(ushort*)((long)guid + 4), *(ushort*)((long)guid + 6), *(byte*)((long)guid + 8), *(byte*)((long)guid + 9), *(byte*)((long)guid + 10), *(byte*)((long)guid + 11), *(byte*)((long)guid + 12), *(byte*)((long)guid + 13), *(byte*)((long)guid + 14), *(byte*)((long)guid + 15));
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        // Values 0 and 1 give false, 2 and above give true. Example: 1 returns false, 3 returns
        // true.
        uint num = __scrt_native_dllmain_reason;
        if (num <= 1)
        {
            return false;
        }
        return true;
    }

    [SecuritySafeCritical]
    internal unsafe static int DefaultDomainCallback(void* cookie)
    {
        // Keeps a boxed int alive and returns 0; no other work happens here.
        GC.KeepAlive((object)int.MaxValue);
        return 0;
    }

    [SecuritySafeCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsInitializationNeeded()
    {
        // DefaultDomainExitCallback clears ds and dz and can put the native startup state back to
        // uninitialized, so after it runs this test can become true again.
        int num = (((kd() && !ds) || (ke() && !dz && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)) ? 1 : 0);
        return (byte)num != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool QueryFinalizerFlag()
    {
        return dq;
    }

    internal static void ResetDomainInitialized()
    {
        // The Reset methods each return one static field to its starting value; together they
        // bring domainInitialized, unloadStarted, initializedFlag and the four Progress fields
        // back to 0, false or NotStarted.
        domainInitialized = 0;
    }

    internal static void ResetUnloadStarted()
    {
        unloadStarted = 0;
    }

    internal static void ResetInitializedFlag()
    {
        initializedFlag = false;
    }

    internal static void ResetFourthProgress()
    {
        fourthProgress = Progress.NotStarted;
    }

    internal static void ResetThirdProgress()
    {
        thirdProgress = Progress.NotStarted;
    }

    internal static void ResetFirstProgress()
    {
        firstProgress = Progress.NotStarted;
    }

    internal static void ResetSecondProgress()
    {
        secondProgress = Progress.NotStarted;
    }

    [SecuritySafeCritical]
    internal unsafe static void InitializeDefaultDomain(LanguageSupport* A_0)
    {
        // The message is replaced before the step runs, so QueryMessage names this step if the
        // call after it throws.
        SetMessage((be*)A_0, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        kh();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void RegisterUnloadEvents(LanguageSupport* A_0)
    {
        // The message is set first, as in InitializeDefaultDomain; OnDomainUnload is then
        // registered with the module uninitializer.
        SetMessage((be*)A_0, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(OnDomainUnload);
    }

    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    [SecurityCritical]
    internal unsafe static int DefaultDomainExitCallback(void* cookie)
    {
        // _exit_callback runs first; ds and dz are cleared afterwards, and _cexit with the
        // startup-state reset runs only while dw is true, which also clears dw so a second call
        // skips it.
        _exit_callback();
        ds = false;
        if (dw)
        {
            _cexit();
            __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
            dw = false;
        }
        dz = false;
        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void OnDomainUnload(object A_0, EventArgs A_1)
    {
        // Runs only if domainInitialized is non-zero and this caller is the one that flips
        // unloadStarted from 0 to 1; a second event before a reset does nothing.
        if (domainInitialized != 0 && 0 == Interlocked.Exchange(ref unloadStarted, 1))
        {
            // The shared counter dt is decremented atomically; only the caller that brings it to 0
            // calls ky, while RunAppExitCallback runs for every caller past the gate. Example: dt
            // 2 becomes 1, the exit callback runs and ky is skipped.
            int num = Interlocked.Decrement(ref dt);
            bool last = num == 0;
            RunAppExitCallback();
            if (last)
            {
                ky();
            }
        }
    }

    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [SecurityCritical]
    internal unsafe static void Cleanup(LanguageSupport* A_0, Exception A_1)
    {
        try
        {
            // Undoes the increment made in LanguageSupportInitialize, with the same zero test for
            // ky as OnDomainUnload.
            bool num = Interlocked.Decrement(ref dt) == 0;
            RunAppExitCallback();
            if (num)
            {
                ky();
            }
        }
        catch (Exception nestedException)
        {
            // A failure during cleanup is wrapped together with the original load failure A_1, so
            // neither exception is lost.
            ThrowNestedModuleLoadException(A_1, nestedException);
        }
        catch
        {
            // Catches throws that are not Exception objects; the nested slot is then null.
            ThrowNestedModuleLoadException(A_1, null);
        }
    }

    [SecurityCritical]
    internal unsafe static LanguageSupport* LanguageSupportConstruct(LanguageSupport* A_0)
    {
        // Allocates the empty message handle that SetMessage and QueryMessage rely on;
        // LanguageSupportDestroy frees it.
        AllocMessageHandle((be*)A_0);
        return A_0;
    }

    [SecurityCritical]
    internal unsafe static void LanguageSupportDestroy(LanguageSupport* A_0)
    {
        FreeMessageHandle((be*)A_0);
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static void LanguageSupportInitialize(LanguageSupport* A_0)
    {
        bool flag = false;
        // The increment and the flag sit in the finally of an empty try inside a constrained
        // region, so finally code runs without being cut short and a true flag means dt was
        // raised.
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetMessage((be*)A_0, "The C++ module failed to load.\n");
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref dt);
                flag = true;
            }
            // kv runs after the counter is raised; if it throws, the handlers below undo the
            // increment through Cleanup.
            kv(A_0);
        }
        catch (Exception innerException)
        {
            // Cleanup runs only when the increment happened, then the failure is rethrown as
            // ModuleLoadException carrying the message of the last step that set one.
            if (flag)
            {
                Cleanup(A_0, innerException);
            }
            ThrowModuleLoadException(QueryMessage((be*)A_0), innerException);
        }
        catch
        {
            if (flag)
            {
                Cleanup(A_0, null);
            }
            ThrowModuleLoadException(QueryMessage((be*)A_0), null);
        }
    }

    [SecuritySafeCritical]
    internal unsafe static string QueryMessage(be* e)
    {
        // The cell holds the GCHandle value that owns the message string.
        IntPtr value = *(IntPtr*)e;
        // Returns the string target, which is null if SetMessage has not run since the handle was
        // allocated.
        GCHandle handle = (GCHandle)value;
        return (string)handle.Target;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static be* SetMessage(be* A_0, string A_1)
    {
        IntPtr value = *(IntPtr*)A_0;
        GCHandle handle = (GCHandle)value;
        // Retargets the existing handle, so the cell value stays the same across messages.
        handle.Target = A_1;
        return A_0;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void FreeMessageHandle(be* A_0)
    {
        IntPtr value = *(IntPtr*)A_0;
        GCHandle handle = (GCHandle)value;
        // Free releases the handle, and the cell is zeroed next so the released value is not read
        // again.
        handle.Free();
        *(IntPtr*)A_0 = IntPtr.Zero;
    }

    [SecuritySafeCritical]
    [DebuggerStepThrough]
    internal unsafe static be* AllocMessageHandle(be* A_0)
    {
        *(IntPtr*)A_0 = (IntPtr)GCHandle.Alloc(null);
        return A_0;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static ValueType QueryLock()
    {
        // A null lockHandle means no handle and yields null; otherwise the rebuilt handle is boxed
        // into the ValueType result.
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);
            return GCHandle.FromIntPtr(value);
        }
        return null;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static void SetLock(object value)
    {
        // lockHandle is cleared before lk receives the new lock object.
        lockHandle = null;
        lk(value);
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsLockHeld()
    {
        // Held means ll returns non-null; lockCount is not consulted.
        int num = ((ll() != null) ? 1 : 0);
        return (byte)num != 0;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void AcquireLock()
    {
        // A first acquisition creates a new lock object and restarts the count at 0; nested ones
        // only add 1. Example: two acquires leave lockCount 2, one release leaves 1 without
        // calling lm, the next reaches 0 and calls lm.
        if (!IsLockHeld())
        {
            SetLock(new object());
            lockCount = 0;
        }
        lockCount++;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseLock()
    {
        // lm runs only on the decrement that lands exactly on 0.
        int num = lockCount - 1;
        lockCount = num;
        if (num == 0)
        {
            lm();
        }
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryAcquireLock()
    {
        // Returns whether the lock is held after acquiring, as IsLockHeld reports it.
        AcquireLock();
        return IsLockHeld();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitLock()
    {
        ReleaseLock();
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static int _initatexit_m()
    {
        int result = 0;
        bool flag = true;
        // Returns 1 only when the lock is held after acquiring; otherwise the exit-list fields
        // stay untouched and 0 is returned.
        if (TryAcquireLock() == flag)
        {
            // A 128-byte AllocHGlobal block holds the list; begin and end both get its encoded
            // address, so the list starts empty, and ek is set to 32.
            IntPtr val = Marshal.AllocHGlobal(128);
            ej = (delegate*<void>*)EncodePointer(val.ToPointer());
            en = ej;
            ek = 32u;
            result = 1;
        }
        return result;
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal unsafe static int _initatexit_app_domain()
    {
        bool flag = true;
        // Unlike _initatexit_m, this returns 1 whether or not the lock ends up held; the fields
        // are set only when it is.
        if (TryAcquireLock() == flag)
        {
            IntPtr val = Marshal.AllocHGlobal(128);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(val.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32u;
        }
        return 1;
    }

    [DebuggerStepThrough]
    internal static ModuleHandle QueryModuleHandle()
    {
        // The module that defines ThisModule is the one used for token resolution.
        return typeof(ThisModule).Module.ModuleHandle;
    }

    [SecurityCritical]
    [DebuggerStepThrough]
    internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        ModuleHandle val = QueryModuleHandle();
        // The function pointer's value is treated as a metadata token and truncated to int for
        // ResolveMethodHandle in this module; GetFunctionPointer then yields the callable address
        // that is returned.
        RuntimeMethodHandle val2 = val.ResolveMethodHandle((int)methodToken);
        IntPtr functionPointer = val2.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
