/*
 * Stand-in for the DisplayPass SDK's native CalteNor_DLL.dll, which finds the receiving tablets,
 * connects to one and streams the screen to it. That SDK can't be had, so this file keeps the
 * state the app sees and streams nothing. The receivers come from the environment variable
 * CALTENOR_RX_DEVICES, names separated by ';' (for example "Tablet A;Tablet B"); a search finds
 * exactly those, and none when it is unset or empty.
 * Linux: gcc -shared -fPIC -o CalteNor_DLL.dll CalteNor_DLL.c (the 002 build does this).
 */
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

#ifdef _WIN32
#define DPS_API __declspec(dllexport)
#define DPS_CALL __stdcall
#else
#define DPS_API __attribute__((visibility("default")))
#define DPS_CALL
#endif

#define DPS_ERROR_SUCCESS 0
#define DPS_ERROR_CONNECT_DEVICE_FAIL 1
#define DPS_ERROR_ALREADY_IN_DISPLAY_MODE 2

#define MODE_OFF -1
#define MAX_DEVICES 16

typedef struct {
    char *customname;
    char *hostname;
    char *ipaddress;
} DEVICE_LIST;

typedef int (DPS_CALL *RX_STATUS_CALLBACK)(int isConnected);

static int g_initialized;
static void *g_window;
static int g_use_hw_encoder;
static int g_log_level;
static unsigned int g_fps = 30;
static DEVICE_LIST g_devices[MAX_DEVICES];
static unsigned int g_device_count;
static int g_connected = -1;
static int g_mode = MODE_OFF;
static RX_STATUS_CALLBACK g_callback;
static int g_callback_enabled;

static void clear_devices(void)
{
    for (unsigned int i = 0; i < g_device_count; i++) {
        free(g_devices[i].customname);
        free(g_devices[i].hostname);
        free(g_devices[i].ipaddress);
    }
    memset(g_devices, 0, sizeof(g_devices));
    g_device_count = 0;
}

static void add_device(const char *name, size_t len)
{
    DEVICE_LIST *d = &g_devices[g_device_count++];
    d->customname = malloc(len + 1);
    memcpy(d->customname, name, len);
    d->customname[len] = '\0';
    /* host name: the receiver's name in lower case, anything but letters and digits as '-' */
    d->hostname = malloc(len + 1);
    for (size_t i = 0; i < len; i++) {
        unsigned char c = (unsigned char)name[i];
        d->hostname[i] = isalnum(c) ? (char)tolower(c) : '-';
    }
    d->hostname[len] = '\0';
    /* the stand-in's receivers all answer on this machine */
    d->ipaddress = malloc(sizeof("127.0.0.1"));
    strcpy(d->ipaddress, "127.0.0.1");
}

DPS_API int DPS_CALL Init_DisplayPass(void *hWnd, int useHWEncoder)
{
    g_window = hWnd;
    g_use_hw_encoder = useHWEncoder;
    g_initialized = 1;
    return 1;
}

DPS_API void DPS_CALL Destroy_DisplayPass(void)
{
    clear_devices();
    g_connected = -1;
    g_mode = MODE_OFF;
    g_initialized = 0;
}

DPS_API void DPS_CALL SetLogLevel(int level)
{
    g_log_level = level;
}

DPS_API void DPS_CALL SetFPS(unsigned int fps)
{
    g_fps = fps;
}

DPS_API void DPS_CALL SetCallback(RX_STATUS_CALLBACK fn)
{
    g_callback = fn;
}

DPS_API void DPS_CALL SetRxStatusCallback(void)
{
    g_callback_enabled = 1;
}

DPS_API int DPS_CALL Rx_DeviceSearch(unsigned int *count, int interval)
{
    const char *setting = getenv("CALTENOR_RX_DEVICES");
    (void)interval;
    clear_devices();
    *count = 0;
    if (!g_initialized)
        return 0;
    while (setting && *setting && g_device_count < MAX_DEVICES) {
        const char *end = strchr(setting, ';');
        size_t len = end ? (size_t)(end - setting) : strlen(setting);
        if (len > 0)
            add_device(setting, len);
        setting = end ? end + 1 : setting + len;
    }
    *count = g_device_count;
    return 1;
}

DPS_API DEVICE_LIST *DPS_CALL Get_Current_Device_List(void)
{
    return g_devices;
}

DPS_API int DPS_CALL Select_Rx_Connection(unsigned int index)
{
    if (index >= g_device_count)
        return 0;
    if (g_connected != (int)index)
        g_mode = MODE_OFF;
    g_connected = (int)index;
    return 1;
}

static int set_mode(int mode)
{
    if (g_connected < 0)
        return DPS_ERROR_CONNECT_DEVICE_FAIL;
    if (g_mode != MODE_OFF)
        return DPS_ERROR_ALREADY_IN_DISPLAY_MODE;
    g_mode = mode;
    return DPS_ERROR_SUCCESS;
}

DPS_API int DPS_CALL Display_Mirror_Mode(void)
{
    return set_mode(0);
}

DPS_API int DPS_CALL Display_Extended_Mode(void)
{
    return set_mode(1);
}

DPS_API int DPS_CALL Display_Off_Mode(void)
{
    if (g_connected < 0)
        return DPS_ERROR_CONNECT_DEVICE_FAIL;
    g_mode = MODE_OFF;
    return DPS_ERROR_SUCCESS;
}

DPS_API void DPS_CALL Disconnect_Device(void)
{
    int was_connected = g_connected >= 0;
    g_connected = -1;
    g_mode = MODE_OFF;
    if (was_connected && g_callback && g_callback_enabled)
        g_callback(0);
}
