/*
 * Stand-in for the printer maker's hardware library RaldeRioAPI.dll and the printers behind it.
 * No real I/O to devices: the printers are simulated, read by RaldeRioInitLibrary from the file
 * RaldeRioAPI.devices beside this library, one a line (# starts a comment):
 *     KIND ADDRESS ID NAME MODEL FIRMWARE DPI WIDTH STATUS
 *     USB  VID:PID (hex)  serial      ETH  ip:port  MAC      COM  port  baud rate
 *     PRINTER  installed-name  -      (STATUS: 0 ready, else the printer's status word)
 *     OUTPUT folder                   (where output goes; default: this library's folder)
 * Each printer appends what it prints and does to OUTPUT/NAME.txt, one readable line a call.
 * Strings are UTF-16LE, structs are packed to 1 byte, as the wrapper's DeviceInterop declares them.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <limits.h>
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

enum {
    RESULT_OK = 0, RESULT_UNSUPPORTEDFUNCTION = 2, RESULT_INVALIDPARAMETER = 3, RESULT_NULLPOINTER = 5,
    RESULT_NOTINIZIALIZED = 6, RESULT_INVALIDDEVICEID = 7, RESULT_WRITEERROR = 9, RESULT_BARCODEUNSUPPORTEDERROR = 12,
    RESULT_BARCODEWIDTHERROR = 13, RESULT_DEVICEALREADYOPENERROR = 14, RESULT_PRINTERNOTEXISTERROR = 15,
    RESULT_OPENFILEERROR = 17
};

/* The kinds are the wrapper's CommunicationPortType values. */
enum { KIND_USB = 0x01, KIND_COM = 0x02, KIND_ETH = 0x03, KIND_PRINTER = 0xFF };
enum { NONE = -1, LINES, CUTS, FEEDS, EJECTS, PRESENTS, DRAWERS, BARCODES, IMAGES, COUNTERS };

#define API_VERSION 0x0101u
#define LAST_BARCODE_TYPE 0x0A
#define TEXT 1024

#pragma pack(push, 1)
typedef struct { uint8_t width_size, height_size, justification, font_type, charset, flags;
                 uint32_t weight, pitch, color; int16_t angle, spacing; uint8_t reserved[1024]; } FontSettings;
typedef struct { uint8_t align; uint32_t offset_x, offset_y; uint8_t scale; uint8_t reserved[1023]; } ImageSettings;
typedef struct { uint32_t slot[15]; uint8_t reserved[1024]; } CounterBlock;
typedef struct { uint16_t port[TEXT]; uint8_t baudrate, parity, data_bits, stop_bits, flow_control;
                 uint8_t reserved[2048]; } ComSettings;
typedef struct { uint32_t width, height, rotation; uint8_t align, hri, type; uint8_t reserved[1023]; } BarcodeSettings;
typedef struct { int16_t vid, pid; uint16_t serial[TEXT]; uint16_t name[TEXT]; uint8_t interface_type;
                 uint8_t reserved[2043]; } UsbDevice;
typedef struct { uint16_t name[TEXT]; uint32_t size, flags; uint8_t reserved[10240]; } PrinterRecord;
typedef struct { uint16_t ip[TEXT]; uint32_t port; uint16_t mac[TEXT]; uint16_t name[TEXT]; uint8_t reserved[2048]; } EthDevice;
#pragma pack(pop)

typedef struct {
    int kind;
    char address[256], id[256], name[256], model[256], firmware[256];
    unsigned vid, pid, ip_port, baud_code;
    uint32_t dpi, width, status;
    uint32_t handle;                 /* 0 while closed */
    uint32_t print_width, read_timeout, write_timeout, top_margin, roll_mode, gr_mode, threshold;
    uint32_t counters[COUNTERS];
    int line_open;                   /* the last text had no line feed */
} Printer;

static const unsigned BAUDRATES[] = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

static int g_initialized;
static Printer *g_printers;
static int g_count;
static uint32_t g_next_handle = 1, g_last_error, g_auto_reconnect, g_status_check;
static char g_output[PATH_MAX];

static uint32_t answer(uint32_t code) { g_last_error = code; return code; }

static void own_folder(char *folder, size_t size)
{
    Dl_info info;
    char self[PATH_MAX] = ".";
    if (dladdr((void *)own_folder, &info) && info.dli_fname)
        snprintf(self, sizeof self, "%s", info.dli_fname);
    snprintf(folder, size, "%s", dirname(self));
}

/* UTF-16LE (NUL ended) to UTF-8 and back. */
static void to_utf8(const uint16_t *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        uint32_t c = *in;
        if (c >= 0xD800 && c < 0xDC00 && in[1] >= 0xDC00 && in[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++in - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = (char)(0xC0 | c >> 6); out[n++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { out[n++] = (char)(0xE0 | c >> 12); out[n++] = (char)(0x80 | (c >> 6 & 0x3F));
                                out[n++] = (char)(0x80 | (c & 0x3F)); }
        else { out[n++] = (char)(0xF0 | c >> 18); out[n++] = (char)(0x80 | (c >> 12 & 0x3F));
               out[n++] = (char)(0x80 | (c >> 6 & 0x3F)); out[n++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[n] = 0;
}

static void to_utf16(const char *in, uint16_t *out, size_t size)
{
    const unsigned char *s = (const unsigned char *)in;
    size_t n = 0;
    while (*s && n + 2 < size) {
        uint32_t c = *s++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 0x07 : more == 2 ? 0x0F : more == 1 ? 0x1F : 0x7F;
        for (; more && *s; more--) c = c << 6 | (*s++ & 0x3F);
        if (c >= 0x10000) { out[n++] = (uint16_t)(0xD800 + ((c - 0x10000) >> 10)); c = 0xDC00 + (c & 0x3FF); }
        out[n++] = (uint16_t)c;
    }
    out[n] = 0;
}

/* Reads the device file; a line that does not fit its kind is reported and left out. */
static void read_devices(void)
{
    char folder[PATH_MAX], path[PATH_MAX + 32], line[2048];
    own_folder(folder, sizeof folder);
    snprintf(g_output, sizeof g_output, "%s", folder);
    snprintf(path, sizeof path, "%s/RaldeRioAPI.devices", folder);
    FILE *file = fopen(path, "r");
    if (!file) return;
    while (fgets(line, sizeof line, file)) {
        char kind[32], *hash = strchr(line, '#'), *colon;
        if (hash) *hash = 0;
        if (sscanf(line, "%31s", kind) != 1) continue;
        if (strcmp(kind, "OUTPUT") == 0) {
            char out[PATH_MAX];
            if (sscanf(line, "%*s %4095s", out) == 1) {
                if (out[0] == '/') snprintf(g_output, sizeof g_output, "%s", out);
                else snprintf(g_output, sizeof g_output, "%s/%s", folder, out);
            }
            continue;
        }
        Printer p = { 0 };
        int ok = sscanf(line, "%*s %255s %255s %255s %255s %255s %u %u %i", p.address, p.id, p.name, p.model,
                        p.firmware, &p.dpi, &p.width, &p.status) == 8;
        p.kind = strcmp(kind, "USB") == 0 ? KIND_USB : strcmp(kind, "COM") == 0 ? KIND_COM
               : strcmp(kind, "ETH") == 0 ? KIND_ETH : strcmp(kind, "PRINTER") == 0 ? KIND_PRINTER : 0;
        if (ok && p.kind == KIND_USB) ok = sscanf(p.address, "%x:%x", &p.vid, &p.pid) == 2;
        if (ok && p.kind == KIND_ETH) ok = (colon = strrchr(p.address, ':')) && sscanf(colon + 1, "%u", &p.ip_port) == 1;
        if (ok && p.kind == KIND_ETH) *colon = 0;
        if (ok && p.kind == KIND_COM) {
            unsigned baud = (unsigned)strtoul(p.id, NULL, 10);
            for (p.baud_code = 0; p.baud_code < 8 && BAUDRATES[p.baud_code] != baud; p.baud_code++) {}
            ok = p.baud_code < 8;
        }
        if (!ok || !p.kind) { fprintf(stderr, "RaldeRioAPI.devices: line left out: %s", line); continue; }
        p.print_width = p.width;
        g_printers = realloc(g_printers, (size_t)(g_count + 1) * sizeof(Printer));
        g_printers[g_count++] = p;
    }
    fclose(file);
}

static void close_all(void)
{
    free(g_printers);
    g_printers = NULL;
    g_count = 0;
}

static Printer *open_printer(uint32_t handle)
{
    for (int i = 0; handle && i < g_count; i++)
        if (g_printers[i].handle == handle) return &g_printers[i];
    return NULL;
}

static FILE *output(Printer *p)
{
    char path[PATH_MAX + 300];
    mkdir(g_output, 0777);
    snprintf(path, sizeof path, "%s/%s.txt", g_output, p->name);
    return fopen(path, "ab");
}

/* Appends one bracketed line and counts it (counter NONE: not counted); a text line left open
 * by a text without line feed is ended first. */
static uint32_t action(Printer *p, int counter, const char *format, ...)
{
    va_list args;
    FILE *file = output(p);
    if (!file) return answer(RESULT_WRITEERROR);
    if (counter != NONE) p->counters[counter]++;
    if (p->line_open) fputc('\n', file);
    p->line_open = 0;
    fputc('[', file);
    va_start(args, format);
    vfprintf(file, format, args);
    va_end(args);
    fputs("]\n", file);
    fclose(file);
    return answer(RESULT_OK);
}

#define LIBRARY() do { if (!g_initialized) return answer(RESULT_NOTINIZIALIZED); } while (0)
#define DEVICE(handle) Printer *p; LIBRARY(); if (!(p = open_printer(handle))) return answer(RESULT_INVALIDDEVICEID)
#define POINTER(ptr) do { if (!(ptr)) return answer(RESULT_NULLPOINTER); } while (0)

static uint32_t open_device(Printer *p, uint32_t *handle)
{
    POINTER(handle);
    if (!p) return answer(RESULT_PRINTERNOTEXISTERROR);
    if (p->handle) return answer(RESULT_DEVICEALREADYOPENERROR);
    *handle = p->handle = g_next_handle++;
    return answer(RESULT_OK);
}

/* text: the installed name, ETH ip, COM port, or USB serial (empty: any); number: ETH port or USB VID << 16 | PID */
static Printer *find(int kind, const char *text, unsigned number)
{
    for (int i = 0; i < g_count; i++) {
        Printer *p = &g_printers[i];
        if (p->kind != kind) continue;
        if (kind == KIND_USB && p->vid == (number >> 16) && p->pid == (number & 0xFFFF) && (!*text || !strcmp(text, p->id)))
            return p;
        if (kind == KIND_ETH && !strcmp(text, p->address) && number == p->ip_port) return p;
        if ((kind == KIND_COM || kind == KIND_PRINTER) && !strcmp(text, p->address)) return p;
    }
    return NULL;
}

static uint32_t open_found(int kind, const uint16_t *text, unsigned number, uint32_t *handle)
{
    char utf8[1024];
    LIBRARY();
    POINTER(text);
    to_utf8(text, utf8, sizeof utf8);
    return open_device(find(kind, utf8, number), handle);
}

/* Two-call lists: a NULL list gives the count, then the same call fills count records. */
static uint32_t list(int kind, void *records, size_t size, uint32_t *count,
                     void (*fill)(void *record, const Printer *p))
{
    uint32_t n = 0;
    LIBRARY();
    POINTER(count);
    for (int i = 0; i < g_count; i++) {
        if (g_printers[i].kind != kind) continue;
        if (records && n < *count) {
            memset((char *)records + n * size, 0, size);
            fill((char *)records + n * size, &g_printers[i]);
        } else if (records) break;
        n++;
    }
    *count = n;
    return answer(RESULT_OK);
}

static void fill_record(void *r, const Printer *p) { to_utf16(p->address, ((PrinterRecord *)r)->name, TEXT); }
static void fill_usb(void *r, const Printer *p)
{
    UsbDevice *u = r;
    u->vid = (int16_t)p->vid; u->pid = (int16_t)p->pid;
    to_utf16(p->id, u->serial, TEXT); to_utf16(p->name, u->name, TEXT);
}
static void fill_eth(void *r, const Printer *p)
{
    EthDevice *e = r;
    to_utf16(p->address, e->ip, TEXT); e->port = p->ip_port;
    to_utf16(p->id, e->mac, TEXT); to_utf16(p->name, e->name, TEXT);
}
static void fill_com(void *r, const Printer *p)
{
    ComSettings *c = r;
    to_utf16(p->address, c->port, TEXT);
    c->baudrate = (uint8_t)p->baud_code; c->data_bits = 1; /* 8 data bits, no parity, 1 stop bit */
}

/* ---- library ---- */

uint32_t RaldeRioInitLibrary(uint8_t verbosity, const uint16_t *log_folder)
{
    (void)verbosity; (void)log_folder;   /* the stand-in keeps no log of its own */
    close_all();
    g_auto_reconnect = g_status_check = 0;
    read_devices();
    g_initialized = 1;
    return answer(RESULT_OK);
}

uint32_t RaldeRioDeInitLibrary(void)
{
    LIBRARY();
    close_all();
    g_initialized = 0;
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetLastError(void) { return g_last_error; }

uint32_t RaldeRioGetAPIVersion(uint16_t *version)
{
    char text[32];
    LIBRARY();
    POINTER(version);
    snprintf(text, sizeof text, "%u.%u", API_VERSION >> 8, API_VERSION & 0xFF);
    to_utf16(text, version, 128);
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetVariable(uint32_t device, const uint16_t *name, uint32_t *value)
{
    char var[64];
    LIBRARY();
    POINTER(name); POINTER(value);
    if (device && !open_printer(device)) return answer(RESULT_INVALIDDEVICEID);
    to_utf8(name, var, sizeof var);
    if (!strcmp(var, "API_VERSION")) *value = API_VERSION;
    else if (!strcmp(var, "AUTO_RECONNECT")) *value = g_auto_reconnect;
    else if (!strcmp(var, "STATUS_CHECK")) *value = g_status_check;
    else return answer(RESULT_INVALIDPARAMETER);
    return answer(RESULT_OK);
}

uint32_t RaldeRioSetVariable(uint32_t device, const uint16_t *name, const uint32_t *value)
{
    char var[64];
    LIBRARY();
    POINTER(name); POINTER(value);
    if (device && !open_printer(device)) return answer(RESULT_INVALIDDEVICEID);
    to_utf8(name, var, sizeof var);
    if (!strcmp(var, "AUTO_RECONNECT")) g_auto_reconnect = *value != 0;
    else if (!strcmp(var, "STATUS_CHECK")) g_status_check = *value != 0;
    else return answer(RESULT_INVALIDPARAMETER);
    return answer(RESULT_OK);
}

uint32_t RaldeRioBinFileToPrintSpooler(const uint16_t *printer, const uint16_t *file_path, const uint16_t *document)
{
    char name[1024], path[PATH_MAX], buffer[4096];
    size_t n;
    (void)document;
    LIBRARY();
    POINTER(printer); POINTER(file_path);
    to_utf8(printer, name, sizeof name);
    to_utf8(file_path, path, sizeof path);
    Printer *p = find(KIND_PRINTER, name, 0);
    if (!p) return answer(RESULT_PRINTERNOTEXISTERROR);
    FILE *in = fopen(path, "rb"), *out;
    if (!in) return answer(RESULT_OPENFILEERROR);
    if (!(out = output(p))) { fclose(in); return answer(RESULT_WRITEERROR); }
    while ((n = fread(buffer, 1, sizeof buffer, in)) > 0) {
        fwrite(buffer, 1, n, out);
        p->line_open = buffer[n - 1] != '\n';
    }
    fclose(in);
    fclose(out);
    return answer(RESULT_OK);
}

/* ---- finding and opening printers ---- */

uint32_t RaldeRioEnumInstalledPrinters(PrinterRecord *records, uint32_t *count)
{
    return list(KIND_PRINTER, records, sizeof *records, count, fill_record);
}

uint32_t RaldeRioOpenInstalledPrinter(const uint16_t *name, uint32_t *handle)
{
    return open_found(KIND_PRINTER, name, 0, handle);
}

uint32_t RaldeRioEnumUSBDevices(UsbDevice *records, uint32_t *count)
{
    return list(KIND_USB, records, sizeof *records, count, fill_usb);
}

uint32_t RaldeRioOpenPrinterUSB(const UsbDevice *device, uint32_t *handle)
{
    LIBRARY();
    POINTER(device);
    return open_found(KIND_USB, device->serial, (unsigned)(uint16_t)device->vid << 16 | (uint16_t)device->pid, handle);
}

uint32_t RaldeRioEnumETHDevices(EthDevice *records, uint32_t *count, uint32_t timeout)
{
    (void)timeout;   /* nothing to wait for: the printers are listed in the device file */
    return list(KIND_ETH, records, sizeof *records, count, fill_eth);
}

uint32_t RaldeRioOpenPrinterETH(const uint16_t *ip, uint32_t port, uint32_t *handle)
{
    return open_found(KIND_ETH, ip, port, handle);
}

uint32_t RaldeRioOpenPrinterETHDevice(const EthDevice *device, uint32_t *handle)
{
    LIBRARY();
    POINTER(device);
    return RaldeRioOpenPrinterETH(device->ip, device->port, handle);
}

uint32_t RaldeRioEnumCOMPorts(ComSettings *records, uint32_t *count)
{
    return list(KIND_COM, records, sizeof *records, count, fill_com);
}

uint32_t RaldeRioOpenPrinterCOM(const uint16_t *port, uint32_t *handle)
{
    return open_found(KIND_COM, port, 0, handle);
}

uint32_t RaldeRioOpenPrinterCOMPort(const ComSettings *settings, uint32_t *handle)
{
    LIBRARY();
    POINTER(settings);
    return RaldeRioOpenPrinterCOM(settings->port, handle);
}

uint32_t RaldeRioCloseDevice(uint32_t device)
{
    DEVICE(device);
    p->handle = 0;
    return answer(RESULT_OK);
}

/* ---- information and settings ---- */

static uint32_t give_text(uint32_t device, uint16_t *buffer, size_t field)
{
    DEVICE(device);
    POINTER(buffer);
    to_utf16((const char *)p + field, buffer, 128);
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetFirmwareVersion(uint32_t device, uint16_t *buffer) { return give_text(device, buffer, offsetof(Printer, firmware)); }
uint32_t RaldeRioGetDeviceModel(uint32_t device, uint16_t *buffer) { return give_text(device, buffer, offsetof(Printer, model)); }

uint32_t RaldeRioGetCommPortType(uint32_t device, uint8_t *type)
{
    DEVICE(device);
    POINTER(type);
    *type = (uint8_t)p->kind;
    return answer(RESULT_OK);
}

static uint32_t give(uint32_t device, uint32_t *value, size_t field)
{
    DEVICE(device);
    POINTER(value);
    *value = *(const uint32_t *)((const char *)p + field);
    return answer(RESULT_OK);
}

static uint32_t keep(uint32_t device, uint32_t value, size_t field)
{
    DEVICE(device);
    *(uint32_t *)((char *)p + field) = value;
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetPrintAvailable(uint32_t device, uint32_t *available)
{
    DEVICE(device);
    POINTER(available);
    *available = p->width > 0;
    return answer(RESULT_OK);
}

uint32_t RaldeRioPrinterIsReady(uint32_t device, uint32_t *ready)
{
    DEVICE(device);
    POINTER(ready);
    *ready = p->status == 0;
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetPrinterFullStatus(uint32_t device, uint32_t *status, CounterBlock *block)
{
    DEVICE(device);
    POINTER(status); POINTER(block);
    *status = p->status;
    memset(block, 0, sizeof *block);
    memcpy(block->slot, p->counters, sizeof p->counters);
    return answer(RESULT_OK);
}

uint32_t RaldeRioGetPrinterResolution(uint32_t device, uint32_t *dpi) { return give(device, dpi, offsetof(Printer, dpi)); }
uint32_t RaldeRioGetPrintWidth(uint32_t device, uint32_t *width) { return give(device, width, offsetof(Printer, print_width)); }
uint32_t RaldeRioGetReadTimeout(uint32_t device, uint32_t *ms) { return give(device, ms, offsetof(Printer, read_timeout)); }
uint32_t RaldeRioSetReadTimeout(uint32_t device, uint32_t ms) { return keep(device, ms, offsetof(Printer, read_timeout)); }
uint32_t RaldeRioGetWriteTimeout(uint32_t device, uint32_t *ms) { return give(device, ms, offsetof(Printer, write_timeout)); }
uint32_t RaldeRioSetWriteTimeout(uint32_t device, uint32_t ms) { return keep(device, ms, offsetof(Printer, write_timeout)); }
uint32_t RaldeRioGetGraphicsTopMargin(uint32_t device, uint32_t *margin) { return give(device, margin, offsetof(Printer, top_margin)); }
uint32_t RaldeRioSetGraphicsTopMargin(uint32_t device, uint32_t margin) { return keep(device, margin, offsetof(Printer, top_margin)); }
uint32_t RaldeRioSetPageModeToRoll(uint32_t device, uint32_t roll) { return keep(device, roll != 0, offsetof(Printer, roll_mode)); }

uint32_t RaldeRioSetPrintWidth(uint32_t device, uint32_t width)
{
    DEVICE(device);
    if (width == 0 || width > p->width) return answer(RESULT_INVALIDPARAMETER);
    p->print_width = width;
    return answer(RESULT_OK);
}

uint32_t RaldeRioSetGrMode(uint32_t device, uint8_t mode, uint8_t threshold)
{
    DEVICE(device);
    if (mode > 1) return answer(RESULT_INVALIDPARAMETER);
    p->gr_mode = mode;
    p->threshold = threshold;
    return answer(RESULT_OK);
}

/* ---- printing and paper ---- */

static uint32_t print_text(uint32_t device, const uint16_t *text, uint32_t line_feed)
{
    static char utf8[65536];
    DEVICE(device);
    POINTER(text);
    to_utf8(text, utf8, sizeof utf8);
    FILE *file = output(p);
    if (!file) return answer(RESULT_WRITEERROR);
    fputs(utf8, file);
    if (line_feed) fputc('\n', file);
    fclose(file);
    p->line_open = !line_feed;
    p->counters[LINES]++;
    return answer(RESULT_OK);
}

uint32_t RaldeRioPrintText(uint32_t device, const uint16_t *text, uint32_t line_feed)
{
    return print_text(device, text, line_feed);
}

uint32_t RaldeRioPrintTextWithFont(uint32_t device, const uint16_t *text, const FontSettings *font, uint32_t line_feed)
{
    (void)font;   /* no fonts are drawn: the output shows the text as given */
    return print_text(device, text, line_feed);
}

uint32_t RaldeRioPrintImageFromPath(uint32_t device, const uint16_t *image_path, const ImageSettings *settings)
{
    char path[PATH_MAX];
    DEVICE(device);
    POINTER(image_path); POINTER(settings);
    to_utf8(image_path, path, sizeof path);
    FILE *image = fopen(path, "rb");
    if (!image) return answer(RESULT_OPENFILEERROR);
    fseek(image, 0, SEEK_END);
    long size = ftell(image);
    fclose(image);
    return action(p, IMAGES, "IMAGE %s bytes=%ld align=%u scale=%u offset=%u,%u grmode=%u threshold=%u roll=%u topmargin=%u",
           path, size, settings->align, settings->scale, settings->offset_x, settings->offset_y,
           p->gr_mode, p->threshold, p->roll_mode, p->top_margin);
}

uint32_t RaldeRioPrintBarcode(uint32_t device, const uint16_t *text, const BarcodeSettings *settings)
{
    char data[4096];
    DEVICE(device);
    POINTER(text); POINTER(settings);
    if (settings->type > LAST_BARCODE_TYPE) return answer(RESULT_BARCODEUNSUPPORTEDERROR);
    if (settings->width == 0 || settings->width > p->print_width) return answer(RESULT_BARCODEWIDTHERROR);
    to_utf8(text, data, sizeof data);
    return action(p, BARCODES, "BARCODE type=%u %s width=%u height=%u rotation=%u align=%u hri=%u", settings->type, data,
           settings->width, settings->height, settings->rotation, settings->align, settings->hri);
}

uint32_t RaldeRioFeed(uint32_t device, uint32_t lines)
{
    DEVICE(device);
    return action(p, FEEDS, "FEED %u", lines);
}

uint32_t RaldeRioCut(uint32_t device, uint8_t type)
{
    DEVICE(device);
    if (type > 1) return answer(RESULT_INVALIDPARAMETER);
    return action(p, CUTS, "CUT %s", type ? "PARTIAL" : "TOTAL");
}

uint32_t RaldeRioEjectWithTimeout(uint32_t device, uint8_t type, uint32_t timeout)
{
    DEVICE(device);
    if (type > 1) return answer(RESULT_INVALIDPARAMETER);
    return action(p, EJECTS, "%s timeout=%u", type ? "RETRACT" : "EJECT", timeout);
}

uint32_t RaldeRioEject(uint32_t device, uint8_t type)
{
    DEVICE(device);
    if (type > 1) return answer(RESULT_INVALIDPARAMETER);
    return action(p, EJECTS, "%s", type ? "RETRACT" : "EJECT");
}

uint32_t RaldeRioPresent(uint32_t device, uint32_t millimetres)
{
    DEVICE(device);
    return action(p, PRESENTS, "PRESENT %u mm", millimetres);
}

uint32_t RaldeRioAlign(uint32_t device, uint8_t type)
{
    DEVICE(device);
    if (type > 1) return answer(RESULT_INVALIDPARAMETER);
    return action(p, NONE, "ALIGN %s", type ? "CUT" : "PRINT");
}

uint32_t RaldeRioOpenCashDrawer(uint32_t device, uint8_t drawer, uint32_t time_on, uint32_t time_off)
{
    DEVICE(device);
    if (drawer > 1) return answer(RESULT_INVALIDPARAMETER);
    return action(p, DRAWERS, "CASH DRAWER %u on=%u off=%u", drawer + 1u, time_on, time_off);
}

uint32_t RaldeRioClearReadBuffer(uint32_t device)
{
    DEVICE(device);
    return action(p, NONE, "CLEAR READ BUFFER");
}

uint32_t RaldeRioClearWriteBuffer(uint32_t device)
{
    DEVICE(device);
    return action(p, NONE, "CLEAR WRITE BUFFER");
}

/* ---- exports the wrapper binds but no public call uses ---- */

uint32_t RaldeRioGetProductId(uint32_t d, int16_t *v) { (void)d; (void)v; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioReadData(uint32_t d, void *b, uint32_t s, uint32_t *r) { (void)d; (void)b; (void)s; (void)r; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioWriteData(uint32_t d, const void *b, uint32_t s, uint32_t *w) { (void)d; (void)b; (void)s; (void)w; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioSetFlag(uint32_t d, uint32_t f) { (void)d; (void)f; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioPrintImageRaw(uint32_t d, uint8_t b, const void *data, uint32_t l, uint32_t w, uint32_t h, const ImageSettings *s)
{ (void)d; (void)b; (void)data; (void)l; (void)w; (void)h; (void)s; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioPrintBarcodeBytes(uint32_t d, const void *b, uint32_t l, const BarcodeSettings *s) { (void)d; (void)b; (void)l; (void)s; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioBinDataToPrintSpooler(const uint16_t *p, const void *b, uint32_t l, const uint16_t *n) { (void)p; (void)b; (void)l; (void)n; return answer(RESULT_UNSUPPORTEDFUNCTION); }
uint32_t RaldeRioOpenPrinterUSBById(int16_t v, int16_t p, const uint16_t *s, uint32_t *h) { (void)v; (void)p; (void)s; (void)h; return answer(RESULT_UNSUPPORTEDFUNCTION); }
