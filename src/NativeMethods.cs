/*
 * Binds the wrapper's calls to exported C functions of the native library mcp2210_dll_um through
 * DllImport, passing the device handle as void* and passwords as sbyte*, which is why the class is
 * unsafe.
 */
using System.Runtime.InteropServices;

namespace mcp2210_dll_m
{
    internal static unsafe class NativeMethods
    {
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_GetConnectedDevCount(ushort vid, ushort pid);
        /// <summary>
        /// Returns the void* handle that Close and every later declaration take; the cause of a
        /// failed open is read from Mcp2210_GetLastError.
        /// </summary>
        [DllImport("mcp2210_dll_um")] internal static extern void* Mcp2210_OpenByIndex(ushort vid, ushort pid, uint index);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_GetLastError();
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_Close(void* handle);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_Reset(void* handle);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_SetUsbKeyParams(void* handle, ushort vid, ushort pid, byte pwrSrc, byte rmtWkup, ushort currentLd);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_SetGpioPinDir(void* handle, uint gpioDir);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_RequestSpiBusRel(void* handle, byte ackPinVal);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_WriteEEProm(void* handle, byte address, byte content);
        /// <summary>
        /// Pointer arguments are passed through as raw addresses, so the caller must keep the
        /// password bytes alive and fixed for the whole call.
        /// </summary>
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_EnterPassword(void* handle, sbyte* passwd);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_SetAccessControl(void* handle, byte accessConfig, sbyte* currentPasswd, sbyte* newPasswd);
        [DllImport("mcp2210_dll_um")] internal static extern int Mcp2210_SetPermanentLock(void* handle);
    }
}
