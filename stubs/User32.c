/* Stand-in for the two user32.dll raw-input calls that the UltraX plug-in makes, which Windows alone
 * has. Mono loads it as libUser32.so for DllImport("User32.dll"). It keeps the registered HID
 * collections, and reads the raw input blocks that the remote's stand-in (UltraXRemote.cs) lays out. */
#include <string.h>

typedef unsigned short USHORT;
typedef unsigned int UINT;
typedef int BOOL;
typedef void *HWND;

typedef struct
{
    USHORT usUsagePage;
    USHORT usUsage;
    UINT dwFlags;
    HWND hwndTarget;
} RAWINPUTDEVICE;

#define MAX_DEVICES 64

static RAWINPUTDEVICE registered[MAX_DEVICES];
static UINT registeredCount;

/* The entry of a registered collection, or registeredCount when there is none. */
static UINT FindRegistered(USHORT usUsagePage, USHORT usUsage)
{
    UINT j;

    for (j = 0; j < registeredCount; j++)
        if (registered[j].usUsagePage == usUsagePage && registered[j].usUsage == usUsage)
            break;
    return j;
}

BOOL RegisterRawInputDevices(const RAWINPUTDEVICE *devices, UINT count, UINT cbSize)
{
    UINT i, j;

    if (cbSize != sizeof(RAWINPUTDEVICE))
        return 0;
    for (i = 0; i < count; i++)
    {
        j = FindRegistered(devices[i].usUsagePage, devices[i].usUsage);
        if (j == MAX_DEVICES)
            return 0;
        registered[j] = devices[i];
        if (j == registeredCount)
            registeredCount++;
    }
    return 1;
}

/* The handle is the address of a raw input block; its dwSize, at offset 4, is its length. */
UINT GetRawInputData(void *hRawInput, UINT uiCommand, void *pData, UINT *pcbSize, UINT cbSizeHeader)
{
    UINT size;

    memcpy(&size, (char *) hRawInput + 4, sizeof size);
    if (pData == NULL)
    {
        *pcbSize = size;
        return 0;
    }
    if (*pcbSize < size)
        return (UINT) -1;
    memcpy(pData, hRawInput, size);
    return size;
}

/* For the remote's side: whether a window registered this usage page and usage, and which. */
BOOL GetRegisteredRawInputTarget(USHORT usUsagePage, USHORT usUsage, HWND *hwndTarget)
{
    UINT j = FindRegistered(usUsagePage, usUsage);

    if (j == registeredCount)
        return 0;
    *hwndTarget = registered[j].hwndTarget;
    return 1;
}
