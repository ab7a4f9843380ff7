/* Stand-in for Microchip's native library mcp2210_dll_um together with the MCP2210 chips on USB,
   neither of which can be had here. The setting MCP2210_STUB_DEVICES lists the connected chips as
   comma-separated hex VID:PID (e.g. 04D8:00DE,04D8:00DE); unset or empty, no chip. Read at the first call. */
#include <stdlib.h>
#include <string.h>

typedef struct {
    unsigned short vid, pid;                 /* what the chip enumerates with */
    unsigned short nvVid, nvPid, current;    /* NVRAM USB key parameters */
    unsigned char pwrSrc, rmtWkup;
    unsigned int gpioDir;
    unsigned char eeprom[256];
    unsigned char access;                    /* 0x00 no protection, 0x40 protected, 0x80 locked */
    char passwd[9];
    int accepted, open;
} Chip;

static Chip chips[16];
static int count = -1;

static void load(void)
{
    const char *s = getenv("MCP2210_STUB_DEVICES");
    char *e;
    if (count >= 0) return;
    for (count = 0; s && *s && count < 16; s = *e ? e + 1 : e)
    {
        Chip *c = &chips[count++];
        c->vid = c->nvVid = (unsigned short)strtoul(s, &e, 16);
        c->pid = c->nvPid = (unsigned short)strtoul(*e ? e + 1 : e, &e, 16);
    }
}

/* the chip of an open handle, or NULL */
static Chip *chip(void *handle)
{
    for (int i = 0; i < count; i++)
        if (handle == &chips[i] && chips[i].open) return &chips[i];
    return NULL;
}
#define CHIP Chip *c = chip(handle); if (!c) return -30

/* 0 when the NVRAM may be written; -350 locked, -353 protected and the password not accepted */
static int nvramWritable(Chip *c)
{
    return c->access == 0x80 ? -350 : c->access == 0x40 && !c->accepted ? -353 : 0;
}

/* 0 for a password of up to 8 characters; -10 null, -2 too long */
static int passwdValid(const char *s)
{
    return !s ? -10 : strlen(s) > 8 ? -2 : 0;
}

/* passwdValid, then -350 when locked, -351 when protected by another password; else 0 */
static int passwdCheck(Chip *c, const char *s)
{
    int res = passwdValid(s);
    return res ? res : c->access == 0x80 ? -350 : c->access == 0x40 && strcmp(s, c->passwd) ? -351 : 0;
}

/* the index-th chip (from 0) that enumerates with vid/pid, or NULL; *n counts those seen */
static Chip *find(unsigned short vid, unsigned short pid, unsigned int index, unsigned int *n)
{
    load();
    *n = 0;
    for (int i = 0; i < count; i++)
        if (chips[i].vid == vid && chips[i].pid == pid && (*n)++ == index) return &chips[i];
    return NULL;
}

int Mcp2210_GetConnectedDevCount(unsigned short vid, unsigned short pid)
{
    unsigned int n;
    find(vid, pid, (unsigned int)-1, &n);
    return (int)n;
}

static int lastError;

void *Mcp2210_OpenByIndex(unsigned short vid, unsigned short pid, unsigned int index)
{
    unsigned int n;
    Chip *c = find(vid, pid, index, &n);
    lastError = !c ? (n ? -101 : -103) : c->open ? -106 : 0;
    if (lastError) return NULL;
    c->open = 1;
    return c;
}

int Mcp2210_GetLastError(void)
{
    return lastError;
}

int Mcp2210_Close(void *handle)
{
    CHIP;
    c->open = 0;
    return 0;
}

int Mcp2210_Reset(void *handle)
{
    CHIP;
    c->vid = c->nvVid;
    c->pid = c->nvPid;
    c->accepted = c->open = 0;
    return 0;
}

int Mcp2210_SetUsbKeyParams(void *handle, unsigned short vid, unsigned short pid,
    unsigned char pwrSrc, unsigned char rmtWkup, unsigned short currentLd)
{
    CHIP;
    int res = currentLd < 2 || currentLd > 510 ? -2 : nvramWritable(c);
    if (res) return res;
    c->nvVid = vid;
    c->nvPid = pid;
    c->pwrSrc = pwrSrc;
    c->rmtWkup = rmtWkup;
    c->current = currentLd;
    return 0;
}

int Mcp2210_SetGpioPinDir(void *handle, unsigned int gpioDir)
{
    CHIP;
    if (gpioDir > 0x1FF) return -2;
    c->gpioDir = gpioDir;
    return 0;
}

int Mcp2210_RequestSpiBusRel(void *handle, unsigned char ackPinVal)
{
    CHIP;
    return ackPinVal > 1 ? -2 : 0;
}

int Mcp2210_WriteEEProm(void *handle, unsigned char address, unsigned char content)
{
    CHIP;
    c->eeprom[address] = content;
    return 0;
}

int Mcp2210_EnterPassword(void *handle, char *passwd)
{
    CHIP;
    int res = passwdCheck(c, passwd);
    if (!res) c->accepted = c->access == 0x40;
    return res;
}

int Mcp2210_SetAccessControl(void *handle, unsigned char accessConfig, char *currentPasswd, char *newPasswd)
{
    CHIP;
    int res = passwdValid(newPasswd);
    if (res || (res = passwdCheck(c, currentPasswd))) return res;
    if (accessConfig == 0xA5 && c->access != 0x40) return -354;
    if (accessConfig != 0x00 && accessConfig != 0x40 && accessConfig != 0xA5) return -2;
    c->access = accessConfig ? 0x40 : 0x00;
    strcpy(c->passwd, newPasswd);
    return 0;
}

int Mcp2210_SetPermanentLock(void *handle)
{
    CHIP;
    int res = nvramWritable(c);
    if (res) return res;
    c->access = 0x80;
    return 0;
}
