/*
 * Stand-in for the USB HID smart-monitor panel, a device that can't be had here. It is built in
 * place of the native hidapi library, as hidapi.dll beside the program (see hidapi.targets), and
 * exports the hidapi calls SmartMonitorHid makes. It answers as the panel does for
 * YmodemThemeSender: 'C' after the "ymodem" command, ACK for a good frame (ACK and 'C' after the
 * header and after EOT), NAK for a frame whose CRC or block number is wrong. The file it receives
 * is kept in the folder HIDAPI_STANDIN_DIR names, else panel_recibido beside this library, with
 * recibido.txt giving its name, size and the frames rejected; "sensor" telemetry reports are
 * written out decoded to telemetria.txt. HIDAPI_STANDIN_FALLO_BLOQUE=n spoils the first copy of
 * data block n, as a noisy line would, so that frame is rejected once and must be resent.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <uchar.h>
#include <unistd.h>

#define VENDOR_ID 0x0483
#define PRODUCT_ID 0x0065
#define SOH 0x01
#define STX 0x02
#define EOT 0x04
#define ACK 0x06
#define NAK 0x15
#define CRC_REQUEST 0x43

enum { ESPERA_ORDEN, ESPERA_CABECERA, DATOS };

/* Field order and types as SmartMonitorHid.Native.HidDeviceInfo reads them; strings are UTF-16. */
struct hid_device_info {
    char *path;
    unsigned short vendor_id;
    unsigned short product_id;
    const char16_t *serial_number;
    unsigned short release_number;
    const char16_t *manufacturer_string;
    const char16_t *product_string;
    unsigned short usage_page;
    unsigned short usage;
    int interface_number;
    struct hid_device_info *next;
};

typedef struct {
    int estado;
    unsigned char trama[1029];
    size_t tengo, necesito;
    unsigned char respuestas[8][64];
    int primera, pendientes;
    char dir[4096];
    char nombre[129];
    FILE *fichero;
    long tamano, recibido;
    int siguiente, rechazados, fallo_bloque;
} hid_device;

int hid_init(void) { return 0; }

struct hid_device_info *hid_enumerate(unsigned short vendor_id, unsigned short product_id)
{
    if ((vendor_id && vendor_id != VENDOR_ID) || (product_id && product_id != PRODUCT_ID))
        return NULL;
    struct hid_device_info *info = calloc(1, sizeof *info);
    info->path = "stand-in";
    info->vendor_id = VENDOR_ID;
    info->product_id = PRODUCT_ID;
    info->manufacturer_string = u"Inutil";
    info->product_string = u"Smart Monitor (stand-in)";
    info->usage_page = 0xFF00;
    info->usage = 0x0001;
    return info;
}

void hid_free_enumeration(struct hid_device_info *devs) { free(devs); }

hid_device *hid_open(unsigned short vendor_id, unsigned short product_id, const char16_t *serial_number)
{
    (void)serial_number;
    if (vendor_id != VENDOR_ID || product_id != PRODUCT_ID)
        return NULL;
    hid_device *dev = calloc(1, sizeof *dev);
    const char *dir = getenv("HIDAPI_STANDIN_DIR");
    if (dir && *dir) {
        snprintf(dev->dir, sizeof dev->dir, "%s", dir);
    } else {
        Dl_info lib;
        char ruta[4096];
        dladdr((void *)hid_open, &lib);
        snprintf(ruta, sizeof ruta, "%s", lib.dli_fname);
        snprintf(dev->dir, sizeof dev->dir, "%s/panel_recibido", dirname(ruta));
    }
    mkdir(dev->dir, 0755);
    const char *fallo = getenv("HIDAPI_STANDIN_FALLO_BLOQUE");
    dev->fallo_bloque = fallo ? atoi(fallo) : 0;
    return dev;
}

void hid_close(hid_device *dev)
{
    if (dev->fichero)
        fclose(dev->fichero);
    free(dev);
}

static void responder(hid_device *dev, unsigned char a, unsigned char b)
{
    if (dev->pendientes == 8)
        return;
    unsigned char *r = dev->respuestas[(dev->primera + dev->pendientes++) % 8];
    memset(r, 0, 64);
    r[0] = a;
    r[1] = b;
}

static uint16_t crc16(const unsigned char *d, size_t n)
{
    uint16_t crc = 0;
    while (n--) {
        crc ^= (uint16_t)(*d++ << 8);
        for (int i = 0; i < 8; i++)
            crc = (crc & 0x8000) ? (uint16_t)((crc << 1) ^ 0x1021) : (uint16_t)(crc << 1);
    }
    return crc;
}

static FILE *abrir(hid_device *dev, const char *nombre, const char *modo)
{
    char ruta[4400];
    snprintf(ruta, sizeof ruta, "%s/%s", dev->dir, nombre);
    return fopen(ruta, modo);
}

static void orden(hid_device *dev, const unsigned char *p)
{
    if (memcmp(p, "ymodem", 7) == 0) {
        dev->estado = ESPERA_CABECERA;
        responder(dev, CRC_REQUEST, 0);
    } else if (memcmp(p, "sensor", 6) == 0) {
        FILE *f = abrir(dev, "telemetria.txt", "a");
        for (int i = 0; f && i < p[6] && i < 9; i++) {
            const unsigned char *e = p + 7 + i * 6;
            int32_t valor = (int32_t)(e[2] | e[3] << 8 | e[4] << 16 | (uint32_t)e[5] << 24);
            fprintf(f, "%d=%d\n", e[0] | e[1] << 8, valor);
        }
        if (f)
            fclose(f);
    }
}

static void fin_fichero(hid_device *dev)
{
    if (dev->estado != DATOS) {
        responder(dev, NAK, 0);
        return;
    }
    fclose(dev->fichero);
    dev->fichero = NULL;
    FILE *f = abrir(dev, "recibido.txt", "w");
    if (f) {
        fprintf(f, "nombre=%s\nbytes=%ld\nrechazados=%d\n", dev->nombre, dev->recibido, dev->rechazados);
        fclose(f);
    }
    dev->estado = ESPERA_CABECERA;
    responder(dev, ACK, CRC_REQUEST);
}

static void trama_completa(hid_device *dev)
{
    size_t datos = dev->necesito - 5;
    unsigned char *d = dev->trama + 3;
    int bloque = dev->trama[1];
    if (dev->estado == DATOS && dev->siguiente == dev->fallo_bloque && bloque == (dev->siguiente & 0xFF)) {
        d[0] ^= 0xFF;
        dev->fallo_bloque = 0;
    }
    uint16_t crc = (uint16_t)(d[datos] << 8 | d[datos + 1]);
    if ((unsigned char)~dev->trama[2] != dev->trama[1] || crc16(d, datos) != crc) {
        dev->rechazados++;
        responder(dev, NAK, 0);
        return;
    }

    if (dev->estado == ESPERA_CABECERA && bloque == 0) {
        if (d[0] == 0) {
            /* The empty header ends the batch. */
            dev->estado = ESPERA_ORDEN;
            responder(dev, ACK, 0);
            return;
        }
        snprintf(dev->nombre, sizeof dev->nombre, "%s", (char *)d);
        dev->tamano = atol((char *)d + strlen(dev->nombre) + 1);
        dev->fichero = abrir(dev, dev->nombre, "wb");
        if (!dev->fichero) {
            responder(dev, NAK, 0);
            return;
        }
        dev->recibido = 0;
        dev->siguiente = 1;
        dev->rechazados = 0;
        dev->estado = DATOS;
        responder(dev, ACK, CRC_REQUEST);
    } else if (dev->estado == DATOS && bloque == (dev->siguiente & 0xFF)) {
        long resto = dev->tamano - dev->recibido;
        size_t n = resto < (long)datos ? (size_t)resto : datos;
        fwrite(d, 1, n, dev->fichero);
        dev->recibido += (long)n;
        dev->siguiente++;
        responder(dev, ACK, 0);
    } else if (dev->estado == DATOS && bloque == ((dev->siguiente - 1) & 0xFF)) {
        /* A repeat of the block already written, sent again because its ACK was lost. */
        responder(dev, ACK, 0);
    } else {
        dev->rechazados++;
        responder(dev, NAK, 0);
    }
}

/* data[0] is the report id; the 64-byte payload follows. Frames start at a payload's first byte. */
int hid_write(hid_device *dev, const unsigned char *data, size_t length)
{
    const unsigned char *p = data + 1;
    size_t n = length > 65 ? 64 : length - 1;
    if (dev->necesito == 0) {
        if (p[0] == SOH) {
            dev->necesito = 133;
        } else if (p[0] == STX) {
            dev->necesito = 1029;
        } else if (p[0] == EOT) {
            fin_fichero(dev);
            return (int)length;
        } else {
            orden(dev, p);
            return (int)length;
        }
    }
    size_t copia = dev->necesito - dev->tengo < n ? dev->necesito - dev->tengo : n;
    memcpy(dev->trama + dev->tengo, p, copia);
    dev->tengo += copia;
    if (dev->tengo == dev->necesito) {
        trama_completa(dev);
        dev->tengo = dev->necesito = 0;
    }
    return (int)length;
}

/* An answer waiting is returned at once as a 64-byte report; otherwise the timeout passes empty. */
int hid_read_timeout(hid_device *dev, unsigned char *data, size_t length, int milliseconds)
{
    if (dev->pendientes == 0) {
        if (milliseconds > 0)
            usleep((useconds_t)milliseconds * 1000);
        return 0;
    }
    size_t n = length < 64 ? length : 64;
    memcpy(data, dev->respuestas[dev->primera], n);
    dev->primera = (dev->primera + 1) % 8;
    dev->pendientes--;
    return (int)n;
}
