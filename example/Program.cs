/*
 * Exercises each wrapped call once against the first chip with VID 0x04D8 and PID 0x00DE, printing
 * the status code each returns, and stops early when no chip opens.
 */
using System;
using mcp2210_dll_m;

class Program
{
    static void Print(string call, int result)
    {
        Console.WriteLine(call + ": " + result);
    }

    static void Main()
    {
        Print("M_Mcp2210_GetConnectedDevCount", MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x00DE));
        IntPtr handle = MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 0);
        // Open yields a handle rather than a code, so its status is read from GetLastError.
        Print("M_Mcp2210_OpenByIndex", MCP2210.M_Mcp2210_GetLastError());
        if (handle == IntPtr.Zero) return;

        Print("M_Mcp2210_SetUsbKeyParams", MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x00DE, 0x80, 0, 100));
        Print("M_Mcp2210_SetGpioPinDir", MCP2210.M_Mcp2210_SetGpioPinDir(handle, 0x1FF));
        Print("M_Mcp2210_RequestSpiBusRel", MCP2210.M_Mcp2210_RequestSpiBusRel(handle, 0));
        Print("M_Mcp2210_WriteEEProm", MCP2210.M_Mcp2210_WriteEEProm(handle, 0x00, 0x5A));
        Print("M_Mcp2210_SetAccessControl", MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PROTECTED, "", "passwd"));
        Print("M_Mcp2210_EnterPassword", MCP2210.M_Mcp2210_EnterPassword(handle, "passwd"));
        // The lock follows EnterPassword because, as the tests show, protected NVRAM refuses it
        // otherwise.
        Print("M_Mcp2210_SetPermanentLock", MCP2210.M_Mcp2210_SetPermanentLock(handle));
        Print("M_Mcp2210_Reset", MCP2210.M_Mcp2210_Reset(handle));
        // Reset invalidates the old handle, so a fresh one is opened for Close.
        handle = MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 0);
        Print("M_Mcp2210_Close", MCP2210.M_Mcp2210_Close(handle));
    }
}
