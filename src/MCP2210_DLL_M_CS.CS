using System;
using mcp2210_dll_m;
using System.Runtime.InteropServices;

namespace mcp2210_dll_m
{
    public class MCP2210
    {
        private MCP2210() { }

        //global variable M_gLastError

        public static int M_Mcp2210_GetLastError()
        {
            return M_gLastError;
        }

        public static int M_Mcp2210_GetConnectedDevCount(ushort vid, ushort pid)
        {
            return NativeMethods.Mcp2210_GetConnectedDevCount(vid, pid);
        }

        public unsafe static IntPtr M_Mcp2210_OpenByIndex(ushort vid, ushort pid, uint index)
        {
            void* handle = NativeMethods.Mcp2210_OpenByIndex(vid, pid, index);
            M_gLastError = NativeMethods.Mcp2210_GetLastError();
            return new IntPtr(handle);
        }

        public unsafe static int M_Mcp2210_Close(IntPtr handle)
        {
            return NativeMethods.Mcp2210_Close(handle.ToPointer());
        }

        public unsafe static int M_Mcp2210_Reset(IntPtr handle)
        {
            return NativeMethods.Mcp2210_Reset(handle.ToPointer());
        }

        public unsafe static int M_Mcp2210_SetUsbKeyParams(IntPtr handle, ushort vid, ushort pid, 
            byte pwrSrc, byte rmtWkup, ushort currentLd)
        {
            return NativeMethods.Mcp2210_SetUsbKeyParams(handle.ToPointer(), vid, pid, pwrSrc, rmtWkup, currentLd);
        }

        public unsafe static int M_Mcp2210_SetGpioPinDir(IntPtr handle, uint gpioDir)
        {
            return NativeMethods.Mcp2210_SetGpioPinDir(handle.ToPointer(), gpioDir);
        }

        public unsafe static int M_Mcp2210_RequestSpiBusRel(IntPtr handle, byte ackPinVal)
        {
            return NativeMethods.Mcp2210_RequestSpiBusRel(handle.ToPointer(), ackPinVal);
        }

        public unsafe static int M_Mcp2210_WriteEEProm(IntPtr handle, byte address, byte content)
        {
            return NativeMethods.Mcp2210_WriteEEProm(handle.ToPointer(), address, content);
        }

        public unsafe static int M_Mcp2210_EnterPassword(IntPtr handle, string passwd)
        {
            sbyte* pPasswd = null;
            bool allocated = true;
            try
            {
                pPasswd = (sbyte*)Marshal.StringToHGlobalAnsi(passwd).ToPointer();
            }
            catch(OutOfMemoryException)
            {
                allocated = false;
            }
            int res = M_E_ERR_MALLOC;
            if (allocated)
            {
                res = NativeMethods.Mcp2210_EnterPassword(handle.ToPointer(), pPasswd);
            }
            Marshal.FreeHGlobal(new IntPtr(pPasswd));
            return res;
        }

        public unsafe static int M_Mcp2210_SetAccessControl(IntPtr handle, byte accessConfig, 
            string currentPasswd, string newPasswd)
        {
            sbyte* pCurrentPasswd = null;
            sbyte* pNewPasswd = null;
            bool allocated = true;
            try
            {
                pCurrentPasswd = (sbyte*)Marshal.StringToHGlobalAnsi(currentPasswd).ToPointer();
                pNewPasswd = (sbyte*)Marshal.StringToHGlobalAnsi(newPasswd).ToPointer();
            }
            catch (OutOfMemoryException)
            {
                allocated = false;
            }

            int res = M_E_ERR_MALLOC;
            if (allocated)
            {
                res = NativeMethods.Mcp2210_SetAccessControl(handle.ToPointer(), accessConfig, pCurrentPasswd, pNewPasswd);
            }
            Marshal.FreeHGlobal(new IntPtr(pCurrentPasswd));
            Marshal.FreeHGlobal(new IntPtr(pNewPasswd));
            return res;
        }

        public unsafe static int M_Mcp2210_SetPermanentLock(IntPtr handle)
        {
            return NativeMethods.Mcp2210_SetPermanentLock(handle.ToPointer());
        }



        private static int M_gLastError = 0;
        /* Error codes, do not change their values!, error codes>=0 mean success */
        public static int M_E_SUCCESS = 0;
        public static int M_E_ERR_UNKOWN_ERROR = -1;
        public static int M_E_ERR_INVALID_PARAMETER = -2;
        public static int M_E_ERR_BUFFER_TOO_SMALL = -3;
        public static int M_E_ERR_NULL = -10;
        public static int M_E_ERR_MALLOC = -20;
        public static int M_E_ERR_INVALID_HANDLE_VALUE = -30;
        public static int M_E_ERR_FIND_DEV = -100;
        public static int M_E_ERR_NO_SUCH_INDEX = -101;
        public static int M_E_ERR_DEVICE_NOT_FOUND = -103;
        public static int M_E_ERR_INTERNAL_BUFFER_TOO_SMALL = -104;
        public static int M_E_ERR_OPEN_DEVICE_ERROR = -105;
        public static int M_E_ERR_CONNECTION_ALREADY_OPENED = -106;
        public static int M_E_ERR_CLOSE_FAILED = -107;
        public static int M_E_ERR_NO_SUCH_SERIALNR = -108;
        public static int M_E_ERR_HID_RW_TIMEOUT = -110;
        public static int M_E_ERR_HID_RW_FILEIO = -111;

        public static int M_E_ERR_CMD_FAILED = -200;
        public static int M_E_ERR_CMD_ECHO = -201;
        public static int M_E_ERR_SUBCMD_ECHO = -202;
        public static int M_E_ERR_SPI_CFG_ABORT = -203;
        public static int M_E_ERR_SPI_EXTERN_MASTER = -204;
        public static int M_E_ERR_SPI_TIMEOUT = -205;
        public static int M_E_ERR_SPI_RX_INCOMPLETE = -206;
        public static int M_E_ERR_SPI_XFER_ONGOING = -207;

        public static int M_E_ERR_BLOCKED_ACCESS = -300;
        public static int M_E_ERR_EEPROM_WRITE_FAIL = -301;
        public static int M_E_ERR_NVRAM_LOCKED = -350;
        public static int M_E_ERR_WRONG_PASSWD = -351;
        public static int M_E_ERR_ACCESS_DENIED = -352;
        public static int M_E_ERR_NVRAM_PROTECTED = -353;
        public static int M_E_ERR_PASSWD_CHANGE = -354;

        public static int M_E_ERR_STRING_DESCRIPTOR = -400;
        public static int M_E_ERR_STRING_TOO_LARGE = -401;


        public static uint M_MPC2210_LIBRARY_VERSION_SIZE = 64;

        public static uint M_MPC2210_SERIAL_NUMBER_LENGTH = 10;
        public static uint M_MCP2210_GPIO_NR = 9;

        //NVRAM constants
        public static uint M_MCP2210_PIN_DES_GPIO = 0;
        public static uint M_MCP2210_PIN_DES_CS = 1;
        public static uint M_MCP2210_PIN_DES_FN = 2;

        public static uint M_MCP2210_VM_CONFIG = 0;
        public static uint M_MCP2210_NVRAM_CONFIG = 1;

        public static uint M_MCP2210_REMOTE_WAKEUP_ENABLED = 1;
        public static uint M_MCP2210_REMOTE_WAKEUP_DISABLED = 0;

        public static int M_MCP2210_INT_MD_CNT_HIGH_PULSES = 4;
        public static uint M_MCP2210_INT_MD_CNT_LOW_PULSES = 3;
        public static uint M_MCP2210_INT_MD_CNT_RISING_EDGES = 2;
        public static uint M_MCP2210_INT_MD_CNT_FALLING_EDGES = 1;
        public static uint M_MCP2210_INT_MD_CNT_NONE = 0x0;

        public static uint M_MCP2210_SPI_BUS_RELEASE_ENABLED = 0;
        public static uint M_MCP2210_SPI_BUS_RELEASE_DISABLED = 1;
        public static uint M_MCP2210_SPI_BUS_RELEASE_ACK_LOW = 0;
        public static uint M_MCP2210_SPI_BUS_RELEASE_ACK_HIGH = 1;

        public static uint M_MCP2210_XFER_RETRIES = 200;

        public static uint M_MCP2210_MIN_USB_AMPERAGE = 2;
        public static uint M_MCP2210_MAX_USB_AMPERAGE = 510;

        public static uint M_MCP2210_DESCRIPTOR_STR_MAX_LEN = 29;


        // spi modes
        public static uint M_MCP2210_SPI_MODE0 = 0;
        public static uint M_MCP2210_SPI_MODE1 = 1;
        public static uint M_MCP2210_SPI_MODE2 = 2;
        public static uint M_MCP2210_SPI_MODE3 = 3;

        public static uint M_MCP2210_GP8CE_MASK = 0x80000000;

        // password
        public static uint M_MCP2210_NVRAM_PASSWD_LEN = 8;

        // nvram access control states
        public static uint M_MCP2210_NVRAM_NO_PROTECTION = 0x00;
        public static uint M_MCP2210_NVRAM_PROTECTED = 0x40;
        public static uint M_MCP2210_NVRAM_LOCKED = 0x80;
        public static uint M_MCP2210_NVRAM_PASSWD_CHANGE = 0xA5;
    }
}
