// Stand-in for the native host: its string type SCString as managed code sees it, with the layout of stubs/host/infrahost.h.
using System.Runtime.InteropServices;

/// <summary>The host's string: a NUL-terminated heap buffer, its length and its allocated size.</summary>
[StructLayout(LayoutKind.Sequential)]
public unsafe struct SCString
{
    public sbyte* pszData;
    public int nLength;
    public int nAlloc;

    public sbyte* GetBuffer()
    {
        return pszData;
    }
}
