/*
 * Stand-in for DemoConfigUtilitiesDll, the game's native helper (DirectInput/XInput pads, display
 * modes, DDS writing, pak packing), built as libDemoConfigUtilitiesDll.so for Mono.
 *
 * Game pads are a device: by default no controller is connected and nothing is pressed. The pad
 * state is plain state that a test sets through SetPadState; every reader answers from it. The
 * device numbers its buttons in eButton order and its axes in eAnalogControl order; the mapping
 * from the program's buttons and axes to device indexes is kept as it is given (identity at start).
 *
 * The display is a device too: a few 32-bit 60 Hz modes, the first being the current one.
 *
 * SaveToDDS_NVTT writes an uncompressed 32-bit BGRA DDS file. PackFile writes this replacement's
 * own pak layout: "PAK1", the file count (uint32), then per file its name length (uint32), its
 * name as listed (bytes, no terminator), its size (uint32) and its bytes; all numbers little-endian.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <dirent.h>
#include <strings.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))

#define BUTTON_COUNT 19 /* eButton.BUTTON_END */
#define ANALOG_COUNT 11 /* eAnalogControl.ANALOGCONTROL_END */
#define PAD_AXIS_COUNT 6 /* the triggers and the thumb axes */

static int s_connected = 0;
static int s_xbox360 = 0;
static unsigned char s_deviceButtons[BUTTON_COUNT];
static float s_deviceAxes[ANALOG_COUNT];
static int s_buttonMapping[BUTTON_COUNT];
static int s_axisMapping[ANALOG_COUNT];
static int s_mappingReady = 0;

static void EnsureMapping(void)
{
    if (!s_mappingReady)
    {
        for (int i = 0; i < BUTTON_COUNT; i++) s_buttonMapping[i] = i;
        for (int i = 0; i < ANALOG_COUNT; i++) s_axisMapping[i] = i;
        s_mappingReady = 1;
    }
}

/* Test hook: the pad's connection, kind, buttons and axis values (-1 to 1) by device index. */
EXPORT void SetPadState(int connected, int xbox360, const unsigned char *buttons, int buttonCount, const float *axes, int axisCount)
{
    s_connected = connected;
    s_xbox360 = xbox360;
    memset(s_deviceButtons, 0, sizeof(s_deviceButtons));
    memset(s_deviceAxes, 0, sizeof(s_deviceAxes));
    for (int i = 0; buttons && i < buttonCount && i < BUTTON_COUNT; i++) s_deviceButtons[i] = buttons[i];
    for (int i = 0; axes && i < axisCount && i < ANALOG_COUNT; i++) s_deviceAxes[i] = axes[i];
}

static int LogicalButton(int button)
{
    int index = s_buttonMapping[button];
    return s_connected && index >= 0 && index < BUTTON_COUNT && s_deviceButtons[index];
}

static float LogicalAxis(int axis)
{
    int index = s_axisMapping[axis];
    return (s_connected && index >= 0 && index < ANALOG_COUNT) ? s_deviceAxes[index] : 0.0f;
}

EXPORT int InitDirectInput(void) { EnsureMapping(); return 1; }
EXPORT int UpdateInputsState(void *window) { (void)window; EnsureMapping(); return 1; }
EXPORT int HasController(void) { return s_connected; }
EXPORT int HasControllerXBox360(void) { return s_connected && s_xbox360; }
EXPORT int UpdateControllerStatus(void) { return s_connected; }
EXPORT void GetControllerName(void) { }
EXPORT int IsTriggerAnAxis(void) { return 1; }
EXPORT int IsDPadAPOV(void) { return 1; }

EXPORT int GetInGameButtonsState(unsigned char *state, int maxCount)
{
    EnsureMapping();
    int count = maxCount < BUTTON_COUNT ? maxCount : BUTTON_COUNT;
    for (int i = 0; i < count; i++) state[i] = (unsigned char)LogicalButton(i);
    return count;
}

EXPORT int GetInGameAnalogsControlState(float *values, int maxCount)
{
    EnsureMapping();
    int count = maxCount < ANALOG_COUNT ? maxCount : ANALOG_COUNT;
    for (int i = 0; i < count; i++) values[i] = LogicalAxis(i);
    return count;
}

/* No keyboard device is read here: keys come through user32's GetAsyncKeyState. */
EXPORT int GetInGameKeysState(unsigned char *keys, int maxCount)
{
    memset(keys, 0, maxCount);
    return 0;
}

EXPORT int ButtonPressed(void)
{
    EnsureMapping();
    for (int i = 0; i < BUTTON_COUNT; i++) if (LogicalButton(i)) return 1;
    return 0;
}

EXPORT int AnalogControlPressed(float threshold)
{
    EnsureMapping();
    for (int i = 0; i < ANALOG_COUNT; i++) if (fabsf(LogicalAxis(i)) >= threshold) return 1;
    return 0;
}

EXPORT int GetMappedButtonIndex(int button) { EnsureMapping(); return (button >= 0 && button < BUTTON_COUNT) ? s_buttonMapping[button] : -1; }
EXPORT int GetMappedAxisIndex(int axis) { EnsureMapping(); return (axis >= 0 && axis < ANALOG_COUNT) ? s_axisMapping[axis] : -1; }
EXPORT int GetInputDefaultButtonIndex(int button) { return (button >= 0 && button < BUTTON_COUNT) ? button : -1; }
EXPORT int GetInputDefaultAxisIndex(int axis) { return (axis >= 0 && axis < ANALOG_COUNT) ? axis : -1; }

EXPORT void MapButtonToButtonIndex(int button, int index)
{
    EnsureMapping();
    if (button >= 0 && button < BUTTON_COUNT) s_buttonMapping[button] = index;
}

EXPORT void MapAxisToAxisIndex(int axis, int index)
{
    EnsureMapping();
    if (axis >= 0 && axis < ANALOG_COUNT) s_axisMapping[axis] = index;
}

/* The program's button (eButton) that a device button is mapped to, or -1. */
EXPORT int MapCurrentButtonTo360(int deviceButton)
{
    EnsureMapping();
    for (int i = 0; i < BUTTON_COUNT; i++) if (s_buttonMapping[i] == deviceButton) return i;
    return -1;
}

EXPORT int MapCurrentAxisTo360(int deviceAxis)
{
    EnsureMapping();
    for (int i = 0; i < ANALOG_COUNT; i++) if (s_axisMapping[i] == deviceAxis) return i;
    return -1;
}

/* The lowest device button held, or -1. */
EXPORT int GetCurrentPressedButton(void)
{
    for (int i = 0; s_connected && i < BUTTON_COUNT; i++) if (s_deviceButtons[i]) return i;
    return -1;
}

/* The device axis furthest from centre, its value scaled to -32767..32767; -1 when all are centred. */
EXPORT int GetCurrentPressedAxis(short *value)
{
    int best = -1;
    for (int i = 0; s_connected && i < PAD_AXIS_COUNT; i++)
    {
        if (s_deviceAxes[i] != 0.0f && (best < 0 || fabsf(s_deviceAxes[i]) > fabsf(s_deviceAxes[best]))) best = i;
    }
    *value = best < 0 ? 0 : (short)(s_deviceAxes[best] * 32767.0f);
    return best;
}

/* Laid out as GSGraphicsConfig's SBVideoMode; only the int fields are filled. */
typedef struct
{
    int XRes, YRes, BitsPerPixel, RefreshRate, Format, NumAdapter, IsPrimaryDevice;
    char *AspectRatio;
} SBVideoMode;

static const int s_modes[][2] = { { 1920, 1080 }, { 1280, 720 }, { 1024, 768 } };
#define MODE_COUNT ((int)(sizeof(s_modes) / sizeof(s_modes[0])))

EXPORT int EnumVideoModes(void) { return MODE_COUNT; }

EXPORT int GetVideoMode(int numVideoMode, SBVideoMode *mode)
{
    if (numVideoMode < 0 || numVideoMode >= MODE_COUNT) return 0;
    mode->XRes = s_modes[numVideoMode][0];
    mode->YRes = s_modes[numVideoMode][1];
    mode->BitsPerPixel = 32;
    mode->RefreshRate = 60;
    mode->Format = 22; /* X8R8G8B8 */
    mode->NumAdapter = 0;
    mode->IsPrimaryDevice = 1;
    return 1;
}

EXPORT int GetCurrentVideoMode(int numAdapter, SBVideoMode *mode)
{
    if (numAdapter != 0) return -1;
    GetVideoMode(0, mode);
    return 0;
}

EXPORT int GetAdapterFromWindow(void *window, int *isPrimaryDevice)
{
    (void)window;
    *isPrimaryDevice = 1;
    return 0;
}

EXPORT int IsWinXP(void) { return 0; }

/*
 * The Windows file system ignores case, and the program names one folder both "Portrait" and
 * "portrait" (which Mono may create as two): the path is resolved as Windows would find it, each
 * component matching any existing entry that differs only in case, trying the folders that match
 * until the whole path exists. When none does, the path stays as written.
 */
static int ResolveFrom(char *path, char *component)
{
    char *next = strchr(component, '/');
    size_t length = next ? (size_t)(next - component) : strlen(component);
    char name[256];
    struct stat info;
    if (length == 0 || length >= sizeof(name)) return next ? ResolveFrom(path, next + 1) : stat(path, &info) == 0;
    memcpy(name, component, length);
    name[length] = 0;
    char saved = component[-1];
    component[-1] = 0;
    DIR *dir = opendir(component == path + 1 ? "/" : path);
    component[-1] = saved;
    int found = 0;
    for (struct dirent *entry; dir && !found && (entry = readdir(dir)); )
    {
        if (strlen(entry->d_name) != length || strcasecmp(entry->d_name, name) != 0) continue;
        memcpy(component, entry->d_name, length);
        found = next ? ResolveFrom(path, next + 1) : 1;
    }
    if (dir) closedir(dir);
    if (!found) memcpy(component, name, length);
    return found;
}

static void ResolveCase(char *path)
{
    if (path[0] == '/') ResolveFrom(path, path + 1);
}

/* A UTF-16 path from CharSet.Unicode as a UTF-8 path with '/' separators; free() the result. */
static char *ToPath(const uint16_t *text)
{
    size_t length = 0;
    while (text[length]) length++;
    char *out = malloc(length * 3 + 1), *p = out;
    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);
        }
        if (c == '\\') c = '/';
        if (c < 0x80) *p++ = (char)c;
        else if (c < 0x800) { *p++ = (char)(0xC0 | (c >> 6)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { *p++ = (char)(0xE0 | (c >> 12)); *p++ = (char)(0x80 | ((c >> 6) & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
        else { *p++ = (char)(0xF0 | (c >> 18)); *p++ = (char)(0x80 | ((c >> 12) & 0x3F)); *p++ = (char)(0x80 | ((c >> 6) & 0x3F)); *p++ = (char)(0x80 | (c & 0x3F)); }
    }
    *p = 0;
    ResolveCase(out);
    return out;
}

static void PutU32(unsigned char *at, uint32_t value)
{
    for (int i = 0; i < 4; i++) at[i] = (unsigned char)(value >> (8 * i));
}

EXPORT uint32_t SaveToDDS_NVTT(const uint16_t *filepath, const void *data, int width, int height, int hasAlpha)
{
    unsigned char header[128] = { 'D', 'D', 'S', ' ' };
    PutU32(header + 4, 124);                         /* header size */
    PutU32(header + 8, 0x100F);                      /* caps, height, width, pitch, pixel format */
    PutU32(header + 12, (uint32_t)height);
    PutU32(header + 16, (uint32_t)width);
    PutU32(header + 20, (uint32_t)width * 4);        /* pitch */
    PutU32(header + 76, 32);                         /* pixel format size */
    PutU32(header + 80, hasAlpha ? 0x41 : 0x40);     /* RGB, with alpha pixels */
    PutU32(header + 88, 32);                         /* bits per pixel */
    PutU32(header + 92, 0x00FF0000);
    PutU32(header + 96, 0x0000FF00);
    PutU32(header + 100, 0x000000FF);
    PutU32(header + 104, hasAlpha ? 0xFF000000u : 0);
    PutU32(header + 108, 0x1000);                    /* texture */

    char *path = ToPath(filepath);
    FILE *file = fopen(path, "wb");
    free(path);
    if (!file || width <= 0 || height <= 0) { if (file) fclose(file); return 1; }
    size_t size = (size_t)width * (size_t)height * 4;
    int ok = fwrite(header, 1, sizeof(header), file) == sizeof(header) && fwrite(data, 1, size, file) == size;
    return (fclose(file) == 0 && ok) ? 0 : 1;
}

EXPORT int PackFile(const uint16_t *rootDirectory, const uint16_t *sourceListFilePath, const uint16_t *packedFilePath, const uint16_t *localEncoding)
{
    (void)localEncoding;
    char *root = ToPath(rootDirectory), *listPath = ToPath(sourceListFilePath), *pakPath = ToPath(packedFilePath);
    FILE *list = fopen(listPath, "r");
    FILE *pak = list ? fopen(pakPath, "wb") : NULL;
    int result = pak ? 0 : 1;
    uint32_t count = 0;
    unsigned char word[4];
    if (pak) fwrite("PAK1\0\0\0\0", 1, 8, pak);
    char line[4096];
    while (result == 0 && fgets(line, sizeof(line), list))
    {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0]) continue;
        for (char *c = line; *c; c++) if (*c == '\\') *c = '/';
        char *full = malloc(strlen(root) + strlen(line) + 1);
        strcpy(full, root);
        strcat(full, line);
        ResolveCase(full);
        FILE *in = fopen(full, "rb");
        free(full);
        if (!in) { result = 2; break; }
        fseek(in, 0, SEEK_END);
        long size = ftell(in);
        fseek(in, 0, SEEK_SET);
        char *content = malloc(size > 0 ? (size_t)size : 1);
        size_t got = fread(content, 1, (size_t)size, in);
        fclose(in);
        PutU32(word, (uint32_t)strlen(line));
        fwrite(word, 1, 4, pak);
        fwrite(line, 1, strlen(line), pak);
        PutU32(word, (uint32_t)got);
        fwrite(word, 1, 4, pak);
        fwrite(content, 1, got, pak);
        free(content);
        count++;
    }
    if (pak)
    {
        PutU32(word, count);
        fseek(pak, 4, SEEK_SET);
        fwrite(word, 1, 4, pak);
        if (fclose(pak) != 0 && result == 0) result = 3;
        if (result != 0) remove(pakPath);
    }
    if (list) fclose(list);
    free(root); free(listPath); free(pakPath);
    return result;
}
