/*
 * Stand-in for the Windows API that the keyboard programmer calls, and for the keyboard's HID side:
 * hid.dll, setupapi.dll, kernel32.dll's CreateFile and user32.dll, for Mono on Linux. It is no
 * Windows and no USB: the keyboard is played from the stand-ins' shared folder, named by the
 * environment variable KEYBOARD_STUB_DIR (nothing is connected where it is unset). Built as one
 * library; Mono finds it under the names libhid.so, libsetupapi.so and libuser32.so, and CreateFile
 * when it is preloaded (LD_PRELOAD). Every file of the folder is plain text:
 *   mode      `keyboard` while the keyboard's HID interfaces are connected, `dfu` while its
 *             bootloader is (the WinUsbNet stand-in)
 *   product   the product name (HidD_GetProductString; the ProductName report sets it)
 *   serial    the serial number (SerialNumber report, both ways)
 *   firmware  the firmware version (FirmwareVersion report)
 *   mapname   the name of the map (MapName report; Commit sets it)
 *   keys      a line for each key sent with the KeyCode report: "col=C row=R type=T code=K", or
 *             for a macro "col=C row=R macro=I codes=K,K,..."; Reset with 0 empties it
 *   groups    a line for each KeyGroup report: "col=C row=R parent=C,R"; Reset with 0 empties it
 *   sent      every feature report set, in hex, trailing zeros left out
 *   reports   the file that CreateFile opens for the keyboard: output reports are written to it
 *             and input reports read from it
 *   events    key events for the low-level keyboard hook, one a line: "down VK" or "up VK" (VK in
 *             decimal or 0x hex); keybd_event's events reach the hook as well
 *   numlock   `on` or `off`, NumLock's toggle (GetKeyState), flipped by a NumLock key down
 * Reset with 1 (DropToBootloader) sets mode to dfu.
 */
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int BOOL;
typedef uint32_t DWORD;
typedef struct { uint32_t a; uint16_t b, c; uint8_t d[8]; } GUID;

static const GUID hid_guid = { 0x4d1e55b2, 0xf16f, 0x11cf, { 0x88, 0xcb, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };
static const char *interfaces[] = {
    "\\\\?\\hid#vid_173e&pid_005a&mi_00#7&1a2b3c4d&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
    "\\\\?\\hid#vid_173e&pid_005a&mi_01#7&2b3c4d5e&0&0000#{4d1e55b2-f16f-11cf-88cb-001111000030}",
};
enum { REPORT_LENGTH = 65 };

/* ---- the shared folder ---- */

static char *folder_file(const char *name, char *path, size_t size)
{
    const char *dir = getenv("KEYBOARD_STUB_DIR");
    if (!dir) return NULL;
    snprintf(path, size, "%s/%s", dir, name);
    return path;
}

/* Reads a file's first line into text, without its line end; returns 0 when it is missing. */
static int read_text(const char *name, char *text, size_t size)
{
    char path[4096];
    FILE *f = folder_file(name, path, sizeof path) ? fopen(path, "r") : NULL;
    text[0] = 0;
    if (!f) return 0;
    if (!fgets(text, (int)size, f)) text[0] = 0;
    fclose(f);
    text[strcspn(text, "\r\n")] = 0;
    return 1;
}

static void write_text(const char *name, const char *text, const char *mode)
{
    char path[4096];
    FILE *f = folder_file(name, path, sizeof path) ? fopen(path, mode) : NULL;
    if (!f) return;
    fputs(text, f);
    fclose(f);
}

/* Replaces the line that starts with prefix, or adds it. */
static void replace_line(const char *name, const char *prefix, const char *line)
{
    char path[4096], buffer[1024], *out = NULL;
    size_t length = 0;
    FILE *memory = open_memstream(&out, &length);
    FILE *f = folder_file(name, path, sizeof path) ? fopen(path, "r") : NULL;
    while (f && fgets(buffer, sizeof buffer, f))
        if (strncmp(buffer, prefix, strlen(prefix)) != 0) fputs(buffer, memory);
    if (f) fclose(f);
    fprintf(memory, "%s\n", line);
    fclose(memory);
    write_text(name, out, "w");
    free(out);
}

static int keyboard_connected(void)
{
    char mode[64];
    return read_text("mode", mode, sizeof mode) && strcmp(mode, "keyboard") == 0;
}

/* ---- setupapi ---- */

typedef struct { DWORD cbSize; GUID InterfaceClassGuid; DWORD Flags; uintptr_t Reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { int count; } DeviceInfoList;

void HidD_GetHidGuid(GUID *guid) { *guid = hid_guid; }

void *SetupDiGetClassDevs(const GUID *guid, const char *enumerator, void *parent, DWORD flags)
{
    DeviceInfoList *list = malloc(sizeof *list);
    list->count = guid && memcmp(guid, &hid_guid, sizeof *guid) == 0 && keyboard_connected() ? 2 : 0;
    return list;
}

BOOL SetupDiEnumDeviceInterfaces(void *set, void *info, const GUID *guid, DWORD index, SP_DEVICE_INTERFACE_DATA *data)
{
    if (index >= (DWORD)((DeviceInfoList *)set)->count) return 0;
    data->InterfaceClassGuid = hid_guid;
    data->Flags = 1;
    data->Reserved = index;
    return 1;
}

BOOL SetupDiGetDeviceInterfaceDetail(void *set, SP_DEVICE_INTERFACE_DATA *data, void *detail, DWORD size, DWORD *required, void *info)
{
    const char *path = interfaces[data->Reserved];
    DWORD needed = 4 + (DWORD)strlen(path) + 1;
    if (required) *required = needed < 8 ? 8 : needed;
    if (!detail || size < needed) return 0;
    /* cbSize is the header's size: 8 in a 64-bit process, 5 in a 32-bit ANSI one. */
    if (*(DWORD *)detail != (sizeof(void *) == 8 ? 8 : 5)) return 0;
    strcpy((char *)detail + 4, path);
    return 1;
}

BOOL SetupDiDestroyDeviceInfoList(void *set)
{
    free(set);
    return 1;
}

/* ---- kernel32: CreateFile through Mono's own MonoIO.Open, so that FileStream takes the handle ---- */

typedef void *(*fn_corlib)(void);
typedef void *(*fn_class_from_name)(void *, const char *, const char *);
typedef void *(*fn_get_methods)(void *, void **);
typedef const char *(*fn_method_name)(void *);
typedef void *(*fn_signature)(void *);
typedef void *(*fn_params)(void *, void **);
typedef int (*fn_type)(void *);
typedef void *(*fn_domain)(void);
typedef void *(*fn_string_new)(void *, const char *);
typedef void *(*fn_invoke)(void *, void *, void **, void **);
typedef void *(*fn_unbox)(void *);

static void *mono_open(const char *path)
{
    fn_corlib get_corlib = (fn_corlib)dlsym(RTLD_DEFAULT, "mono_get_corlib");
    fn_class_from_name class_from_name = (fn_class_from_name)dlsym(RTLD_DEFAULT, "mono_class_from_name");
    fn_get_methods get_methods = (fn_get_methods)dlsym(RTLD_DEFAULT, "mono_class_get_methods");
    fn_method_name method_name = (fn_method_name)dlsym(RTLD_DEFAULT, "mono_method_get_name");
    fn_signature signature = (fn_signature)dlsym(RTLD_DEFAULT, "mono_method_signature");
    fn_params params = (fn_params)dlsym(RTLD_DEFAULT, "mono_signature_get_params");
    fn_type type = (fn_type)dlsym(RTLD_DEFAULT, "mono_type_get_type");
    fn_domain domain = (fn_domain)dlsym(RTLD_DEFAULT, "mono_domain_get");
    fn_string_new string_new = (fn_string_new)dlsym(RTLD_DEFAULT, "mono_string_new");
    fn_invoke invoke = (fn_invoke)dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
    fn_unbox unbox = (fn_unbox)dlsym(RTLD_DEFAULT, "mono_object_unbox");
    if (!get_corlib || !invoke) return (void *)-1;

    void *klass = class_from_name(get_corlib(), "System.IO", "MonoIO");
    void *iter = NULL, *method, *open = NULL;
    while (!open && (method = get_methods(klass, &iter))) {
        void *p = NULL;
        /* Open(string, FileMode, FileAccess, FileShare, FileOptions, out MonoIOError) */
        if (strcmp(method_name(method), "Open") == 0 && type(params(signature(method), &p)) == 0x0e)
            open = method;
    }
    if (!open) return (void *)-1;

    int mode = 4 /* OpenOrCreate */, access = 3 /* ReadWrite */, share = 3 /* ReadWrite */, options = 0, error = 0;
    void *args[] = { string_new(domain(), path), &mode, &access, &share, &options, &error };
    void *exception = NULL;
    void *result = invoke(open, NULL, args, &exception);
    return exception || !result ? (void *)-1 : *(void **)unbox(result);
}

void *CreateFile(const char *name, DWORD access, DWORD share, void *security, DWORD creation, DWORD flags, void *template_file)
{
    char path[4096];
    if (!strstr(name, "vid_173e&pid_005a") || !keyboard_connected() || !folder_file("reports", path, sizeof path))
        return (void *)-1;
    return mono_open(path);
}

/* ---- hid ---- */

typedef struct {
    int16_t Usage, UsagePage, InputReportByteLength, OutputReportByteLength, FeatureReportByteLength;
    int16_t Reserved[17];
    int16_t Counts[10];
} HIDP_CAPS;

static int preparsed;

BOOL HidD_GetPreparsedData(void *handle, void **data)
{
    *data = &preparsed;
    return keyboard_connected();
}

BOOL HidD_FreePreparsedData(void *data)
{
    return data == &preparsed;
}

int32_t HidP_GetCaps(void *data, HIDP_CAPS *caps)
{
    memset(caps, 0, sizeof *caps);
    caps->UsagePage = (int16_t)0xFF00;
    caps->Usage = 1;
    caps->InputReportByteLength = caps->OutputReportByteLength = caps->FeatureReportByteLength = REPORT_LENGTH;
    return 0x00110000; /* HIDP_STATUS_SUCCESS */
}

BOOL HidD_GetProductString(void *handle, void *buffer, DWORD length)
{
    char text[256];
    uint8_t *out = buffer;
    if (!keyboard_connected()) return 0;
    read_text("product", text, sizeof text);
    memset(out, 0, length);
    for (DWORD i = 0; text[i] && 2 * i + 1 < length; i++)
        out[2 * i] = (uint8_t)text[i];
    return 1;
}

BOOL HidD_GetFeature(void *handle, void *buffer, DWORD length)
{
    const char *names[] = { [1] = "serial", [2] = "firmware", [6] = "mapname" };
    uint8_t *report = buffer;
    char text[256];
    if (!keyboard_connected() || report[0] > 6 || !names[report[0]]) return 0;
    read_text(names[report[0]], text, sizeof text);
    memset(report + 1, 0, length - 1);
    strncpy((char *)report + 1, text, length - 2);
    return 1;
}

BOOL HidD_SetFeature(void *handle, void *buffer, DWORD length)
{
    uint8_t *r = buffer;
    char line[1024], prefix[64];
    int n = 0, end = (int)length;
    if (!keyboard_connected()) return 0;

    while (end > 1 && r[end - 1] == 0) end--;
    for (int i = 0; i < end; i++) n += sprintf(line + n, i ? " %02x" : "%02x", r[i]);
    strcat(line, "\n");
    write_text("sent", line, "a");

    char text[REPORT_LENGTH + 2] = { 0 };
    memcpy(text, r + 1, length - 1 < REPORT_LENGTH ? length - 1 : REPORT_LENGTH);
    strcat(text, "\n");
    switch (r[0]) {
    case 1: write_text("serial", text, "w"); break;
    case 4: write_text("product", text, "w"); break;
    case 5: write_text("mapname", text, "w"); break;
    case 3:
        sprintf(prefix, "col=%d row=%d ", r[1], r[2]);
        if (r[3] == 0x40) {
            n = sprintf(line, "%smacro=%d codes=", prefix, r[4]);
            for (int i = 0; i < r[6] && 7 + i < (int)length; i++) n += sprintf(line + n, i ? ",%d" : "%d", r[7 + i]);
        } else {
            sprintf(line, "%stype=%d code=%d", prefix, r[3], r[4]);
        }
        replace_line("keys", prefix, line);
        break;
    case 7:
        sprintf(prefix, "col=%d row=%d ", r[1], r[2]);
        sprintf(line, "%sparent=%d,%d", prefix, r[3], r[4]);
        replace_line("groups", prefix, line);
        break;
    case 0x75:
        if (r[1] == 1) {
            write_text("mode", "dfu\n", "w");
        } else {
            write_text("keys", "", "w");
            write_text("groups", "", "w");
        }
        break;
    }
    return 1;
}

/* ---- user32 ---- */

typedef intptr_t (*HOOKPROC)(int code, uintptr_t wparam, intptr_t lparam);
typedef struct { DWORD vkCode, scanCode, flags, time; uintptr_t dwExtraInfo; } KBDLLHOOKSTRUCT;
typedef struct { int vk, down; } KeyEvent;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static HOOKPROC hooks[16];
static int hook_thread_running;
static char events_folder[4096];
static long events_offset;
static uint8_t held[256], pressed[256];
static KeyEvent pending[1024];
static int pending_count;

/* Takes one key event: held keys, presses since GetAsyncKeyState, NumLock's toggle, the hooks. */
static void apply_event(int vk, int down)
{
    char state[16];
    vk &= 0xFF;
    if (down && vk == 0x90) {
        read_text("numlock", state, sizeof state);
        write_text("numlock", strcmp(state, "on") == 0 ? "off\n" : "on\n", "w");
    }
    held[vk] = (uint8_t)down;
    if (down) pressed[vk] = 1;
    for (int i = 0; i < 16; i++)
        if (hooks[i] && pending_count < 1024) {
            pending[pending_count++] = (KeyEvent){ vk, down };
            break;
        }
}

/* Takes the lines added to the folder's events file since the last call; the lock is held. */
static void read_events(void)
{
    const char *dir = getenv("KEYBOARD_STUB_DIR");
    char path[4096], line[256], word[16];
    if (!dir) return;
    if (strcmp(dir, events_folder) != 0) {
        snprintf(events_folder, sizeof events_folder, "%s", dir);
        events_offset = 0;
        memset(held, 0, sizeof held);
        memset(pressed, 0, sizeof pressed);
    }
    FILE *f = fopen(folder_file("events", path, sizeof path), "r");
    if (!f) return;
    fseek(f, events_offset, SEEK_SET);
    while (fgets(line, sizeof line, f) && strchr(line, '\n')) {
        char *vk = NULL;
        events_offset = ftell(f);
        if (sscanf(line, "%15s", word) == 1 && (vk = strchr(line, ' ')) && (!strcmp(word, "down") || !strcmp(word, "up")))
            apply_event((int)strtol(vk, NULL, 0), strcmp(word, "down") == 0);
    }
    fclose(f);
}

static void *hook_thread(void *unused)
{
    for (;;) {
        KeyEvent events[1024];
        HOOKPROC procs[16];
        int count;

        pthread_mutex_lock(&lock);
        read_events();
        count = pending_count;
        memcpy(events, pending, sizeof(KeyEvent) * count);
        pending_count = 0;
        memcpy(procs, hooks, sizeof procs);
        int installed = 0;
        for (int i = 0; i < 16; i++) installed |= hooks[i] != NULL;
        /* The thread ends with the last hook, so that it keeps no process alive. */
        int stop = !installed && !count;
        if (stop) hook_thread_running = 0;
        pthread_mutex_unlock(&lock);
        if (stop) return NULL;

        for (int e = 0; e < count; e++) {
            KBDLLHOOKSTRUCT data = { (DWORD)events[e].vk, 0, events[e].down ? 0 : 0x80, 0, 0 };
            for (int i = 0; i < 16; i++)
                if (procs[i]) procs[i](0, events[e].down ? 0x100 : 0x101, (intptr_t)&data);
        }
        usleep(10000);
    }
    return NULL;
}

void *SetWindowsHookEx(int id, HOOKPROC proc, void *module, DWORD thread)
{
    pthread_t t;
    if (id != 13) return NULL; /* WH_KEYBOARD_LL only */
    pthread_mutex_lock(&lock);
    int i = 0;
    while (i < 16 && hooks[i]) i++;
    if (i < 16) hooks[i] = proc;
    if (i < 16 && !hook_thread_running) {
        hook_thread_running = 1;
        pthread_create(&t, NULL, hook_thread, NULL);
        pthread_detach(t);
    }
    pthread_mutex_unlock(&lock);
    return i < 16 ? (void *)(intptr_t)(i + 1) : NULL;
}

BOOL UnhookWindowsHookEx(void *hook)
{
    intptr_t i = (intptr_t)hook - 1;
    if (i < 0 || i >= 16) return 0;
    pthread_mutex_lock(&lock);
    hooks[i] = NULL;
    pthread_mutex_unlock(&lock);
    return 1;
}

/* The stand-in calls every hook itself, so there is nothing further to call. */
intptr_t CallNextHookEx(void *hook, int code, uintptr_t wparam, intptr_t lparam) { return 0; }

void keybd_event(uint8_t vk, uint8_t scan, DWORD flags, uintptr_t extra)
{
    pthread_mutex_lock(&lock);
    read_events();
    apply_event(vk, !(flags & 2));
    pthread_mutex_unlock(&lock);
}

int16_t GetKeyState(int vk)
{
    char state[16];
    int16_t result;
    pthread_mutex_lock(&lock);
    read_events();
    result = held[vk & 0xFF] ? (int16_t)0x8000 : 0;
    if ((vk & 0xFF) == 0x90 && read_text("numlock", state, sizeof state) && strcmp(state, "on") == 0) result |= 1;
    pthread_mutex_unlock(&lock);
    return result;
}

int16_t GetAsyncKeyState(int vk)
{
    int16_t result;
    pthread_mutex_lock(&lock);
    read_events();
    result = (int16_t)((held[vk & 0xFF] ? 0x8000 : 0) | pressed[vk & 0xFF]);
    pressed[vk & 0xFF] = 0;
    pthread_mutex_unlock(&lock);
    return result;
}

DWORD GetCaretBlinkTime(void) { return 530; }
