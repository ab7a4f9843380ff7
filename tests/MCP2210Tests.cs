/*
 * Checks the wrapper's status codes on a bench of attached chips with VID 0x04D8: two with PID
 * 0x00DE, one with 0x00DF, none with 0x0000, and one for each PID from 0x0001 to 0x0008, each
 * opened by a single fact so facts that write NVRAM never share a chip. Codes are compared with
 * the M_E_ constants, read from GetLastError after opens and returned directly by other calls. The
 * facts expect chips in their starting state, since a run leaves the 0x0001 chip answering to
 * 0x0101 and the 0x0008 chip permanently locked.
 */
using System;
using mcp2210_dll_m;
using Xunit;

public class MCP2210Tests
{
    // opens the first chip with Microchip's VID and the given PID
    static IntPtr Open(ushort pid)
    {
        // Asserting here stops the calling fact at once when no chip answers, so its later steps
        // never run on a zero handle.
        IntPtr handle = MCP2210.M_Mcp2210_OpenByIndex(0x04D8, pid, 0);
        Assert.NotEqual(IntPtr.Zero, handle);
        return handle;
    }

    [Fact]
    public void CountsTheChipsOfOneVidPid()
    {
        // Each count is the number of attached chips with that VID/PID, so 0x0000 must match none.
        Assert.Equal(2, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x00DE));
        Assert.Equal(1, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x00DF));
        Assert.Equal(0, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x0000));
    }

    [Fact]
    public void OpensByIndexAndCloses()
    {
        IntPtr second = MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 1);
        Assert.NotEqual(IntPtr.Zero, second);
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_GetLastError());
        // An index that already holds an open connection is refused rather than given a second
        // handle.
        Assert.Equal(IntPtr.Zero, MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 1));
        Assert.Equal(MCP2210.M_E_ERR_CONNECTION_ALREADY_OPENED, MCP2210.M_Mcp2210_GetLastError());
        // Index 2 is past the two 0x00DE chips, which are counted from zero.
        Assert.Equal(IntPtr.Zero, MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 2));
        Assert.Equal(MCP2210.M_E_ERR_NO_SUCH_INDEX, MCP2210.M_Mcp2210_GetLastError());
        Assert.Equal(IntPtr.Zero, MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x0000, 0));
        Assert.Equal(MCP2210.M_E_ERR_DEVICE_NOT_FOUND, MCP2210.M_Mcp2210_GetLastError());

        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_Close(second));
        // Closing a handle twice fails the second time, so a handle is good for one Close.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_HANDLE_VALUE, MCP2210.M_Mcp2210_Close(second));
        // Index 1 opens again after Close, showing that Close frees the chip.
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_Close(MCP2210.M_Mcp2210_OpenByIndex(0x04D8, 0x00DE, 1)));
    }

    [Fact]
    public void ResetEnumeratesWithTheNewUsbKeyParams()
    {
        IntPtr handle = Open(0x0001);
        // The new PID is only stored; the chip keeps enumerating as 0x0001 until Reset, hence no
        // 0x0101 chip yet.
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0101, 0x80, 0, 100));
        Assert.Equal(0, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x0101));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_Reset(handle));
        Assert.Equal(1, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x0101));
        Assert.Equal(0, MCP2210.M_Mcp2210_GetConnectedDevCount(0x04D8, 0x0001));
        // Reset re-enumerates the chip, so the old handle is dead and no Close follows.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_HANDLE_VALUE, MCP2210.M_Mcp2210_WriteEEProm(handle, 0, 0));
    }

    [Fact]
    public void UsbKeyParamsRefuseACurrentOutOfRange()
    {
        IntPtr handle = Open(0x0002);
        // 1 and 511 are refused while 510 passes, as does 100 elsewhere.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0002, 0x80, 0, 1));
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0002, 0x80, 0, 511));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0002, 0x40, 1, 510));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void GpioPinDirTakesNinePins()
    {
        IntPtr handle = Open(0x0003);
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetGpioPinDir(handle, 0x1FF));
        // 0x1FF sets the low nine bits, one per pin; 0x200 is the tenth bit and is refused.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_SetGpioPinDir(handle, 0x200));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void SpiBusReleaseTakesAnAckPinOfZeroOrOne()
    {
        IntPtr handle = Open(0x0004);
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_RequestSpiBusRel(handle, 1));
        // Only 0 and 1 are accepted for the ack pin value; Program passes 0.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_RequestSpiBusRel(handle, 2));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void WritesTheEEProm()
    {
        IntPtr handle = Open(0x0005);
        // 0xFF, the top of the byte range, is a valid address.
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_WriteEEProm(handle, 0xFF, 0x5A));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void EnteredPasswordUnlocksProtectedNvram()
    {
        IntPtr handle = Open(0x0006);
        Assert.Equal(MCP2210.M_E_ERR_NULL, MCP2210.M_Mcp2210_EnterPassword(handle, null));
        // A nine-character password is refused while the six-character ones below pass.
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_EnterPassword(handle, "123456789"));
        // With no protection set yet, the current password is given as empty.
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PROTECTED, "", "secret"));
        Assert.Equal(MCP2210.M_E_ERR_WRONG_PASSWD, MCP2210.M_Mcp2210_EnterPassword(handle, "wrong"));
        // A wrong entry leaves the NVRAM protected against writes.
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_PROTECTED, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0006, 0x80, 0, 100));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_EnterPassword(handle, "secret"));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0006, 0x80, 0, 100));
        // The unlock lasts only until Reset: the reopened chip refuses writes again, and the old
        // handle is replaced without Close because Reset ended it.
        MCP2210.M_Mcp2210_Reset(handle);
        handle = Open(0x0006);
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_PROTECTED, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0006, 0x80, 0, 100));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void AccessControlProtectsChangesAndRemovesThePassword()
    {
        IntPtr handle = Open(0x0007);
        // A password change is refused while no password has been set.
        Assert.Equal(MCP2210.M_E_ERR_PASSWD_CHANGE, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PASSWD_CHANGE, "", "new"));
        Assert.Equal(MCP2210.M_E_ERR_INVALID_PARAMETER, MCP2210.M_Mcp2210_SetAccessControl(handle, 0x12, "", "new"));
        // Null and empty differ: a null current password gives ERR_NULL, while empty is accepted
        // on the next line.
        Assert.Equal(MCP2210.M_E_ERR_NULL, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PROTECTED, null, "new"));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PROTECTED, "", "first"));
        Assert.Equal(MCP2210.M_E_ERR_WRONG_PASSWD, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PASSWD_CHANGE, "wrong", "second"));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PASSWD_CHANGE, "first", "second"));
        // After the change the old password no longer unlocks.
        Assert.Equal(MCP2210.M_E_ERR_WRONG_PASSWD, MCP2210.M_Mcp2210_EnterPassword(handle, "first"));
        // Dropping protection needs the current password and an empty new one; writes then succeed
        // without entering a password.
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_NO_PROTECTION, "second", ""));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0007, 0x80, 0, 100));
        MCP2210.M_Mcp2210_Close(handle);
    }

    [Fact]
    public void PermanentLockNeedsThePasswordAndStopsNvramWrites()
    {
        IntPtr handle = Open(0x0008);
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_PROTECTED, "", "lock"));
        // Locking is itself an NVRAM change, refused until the password is entered.
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_PROTECTED, MCP2210.M_Mcp2210_SetPermanentLock(handle));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_EnterPassword(handle, "lock"));
        Assert.Equal(MCP2210.M_E_SUCCESS, MCP2210.M_Mcp2210_SetPermanentLock(handle));
        // Once locked, NVRAM writes, access changes, password entry and a second lock all answer
        // NVRAM_LOCKED, even when given the right password.
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_LOCKED, MCP2210.M_Mcp2210_SetUsbKeyParams(handle, 0x04D8, 0x0008, 0x80, 0, 100));
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_LOCKED, MCP2210.M_Mcp2210_SetAccessControl(handle, (byte)MCP2210.M_MCP2210_NVRAM_NO_PROTECTION, "lock", ""));
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_LOCKED, MCP2210.M_Mcp2210_EnterPassword(handle, "lock"));
        Assert.Equal(MCP2210.M_E_ERR_NVRAM_LOCKED, MCP2210.M_Mcp2210_SetPermanentLock(handle));
        MCP2210.M_Mcp2210_Close(handle);
    }
}
