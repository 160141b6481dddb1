/* Stand-in for the devices behind the device maker's AirohaCommandLib.dll: a small table of
 * simulated USB devices, each with an address and one pairing-info slot per device type.
 * PlugDevice and UnplugDevice are for tests only, in place of a hand at a USB port.
 * Functions return 1 or 0, as C# marshals bool. */
#include <stdint.h>
#include <string.h>

void TakeHandle(void); /* from the kernel32 stand-in */

#define MAX_DEVICES 8
#define SLOT_COUNT 256
#define SLOT_SIZE 255

typedef struct {
    int used;
    int plugged;
    unsigned short vid, pid;
    unsigned char address[6];
    unsigned char slot_len[SLOT_COUNT]; /* 0 is an empty slot */
    unsigned char slot[SLOT_COUNT][SLOT_SIZE];
} device;

static device devices[MAX_DEVICES];

static device *find(unsigned short vid, unsigned short pid)
{
    for (int i = 0; i < MAX_DEVICES; i++)
        if (devices[i].used && devices[i].vid == vid && devices[i].pid == pid)
            return &devices[i];
    return NULL;
}

/* A handle is the device's index plus one; it is good while that device is plugged. */
static device *from_handle(void *handle)
{
    intptr_t index = (intptr_t)handle - 1;
    if (index < 0 || index >= MAX_DEVICES || !devices[index].plugged)
        return NULL;
    return &devices[index];
}

void *Open(unsigned short vid, unsigned short pid)
{
    device *d = find(vid, pid);
    if (!d || !d->plugged)
        return NULL;
    TakeHandle();
    return (void *)(intptr_t)(d - devices + 1);
}

int GetWinonaT1DeviceAddress(void *handle, unsigned char *key, unsigned char len)
{
    device *d = from_handle(handle);
    if (!d)
        return 0;
    memcpy(key, d->address, len < 6 ? len : 6);
    return 1;
}

int SetUNIAAByDeviceType(void *handle, const unsigned char *key, unsigned char len, unsigned char devtype)
{
    device *d = from_handle(handle);
    if (!d || len == 0)
        return 0;
    memcpy(d->slot[devtype], key, len);
    d->slot_len[devtype] = len;
    return 1;
}

int GetUNIAAByDeviceType(void *handle, unsigned char *key, unsigned char len, unsigned char devtype)
{
    device *d = from_handle(handle);
    if (!d || d->slot_len[devtype] == 0)
        return 0;
    memcpy(key, d->slot[devtype], len < d->slot_len[devtype] ? len : d->slot_len[devtype]);
    return 1;
}

int ClearPairingInfoSilver(void *handle)
{
    device *d = from_handle(handle);
    if (!d)
        return 0;
    memset(d->slot_len, 0, sizeof d->slot_len);
    return 1;
}

/* The device restarts and keeps its slots. */
int RebootWinonaT1(void *handle)
{
    return from_handle(handle) != NULL;
}

/* A device plugged in again keeps its slots; a new one starts with none. */
int PlugDevice(unsigned short vid, unsigned short pid, const unsigned char *address)
{
    device *d = find(vid, pid);
    for (int i = 0; !d && i < MAX_DEVICES; i++)
        if (!devices[i].used) {
            d = &devices[i];
            memset(d, 0, sizeof *d);
            d->used = 1;
            d->vid = vid;
            d->pid = pid;
        }
    if (!d)
        return 0;
    memcpy(d->address, address, 6);
    d->plugged = 1;
    return 1;
}

int UnplugDevice(unsigned short vid, unsigned short pid)
{
    device *d = find(vid, pid);
    if (!d)
        return 0;
    d->plugged = 0;
    return 1;
}
