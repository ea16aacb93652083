/* Stand-in for the toys' native Bluetooth stack (libCore): the eight SCB_* exports the SDK loads, and
 * one simulated car. The car is found by lookfortoys, connects on connecttoyds, keeps what each
 * command sets, and answers requests with the replies the SDK reads. Its name, versions and other
 * values come from settings (CARS_TOY_* environment variables, see the README). The CoreStub_*
 * exports let the host read every text received, set a value, and make the car send a notification
 * or lose its link. Replies are handed to the registered callback at once; the SDK queues them for
 * the next frame. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <stdarg.h>

typedef void (*sistr_callback)(void *toy, const char *text);

typedef struct {
    int id;
} native_toy;

#define MAX_VALUES 256
#define KEY_SIZE 64
#define VALUE_SIZE 512

static char value_keys[MAX_VALUES][KEY_SIZE];
static char value_texts[MAX_VALUES][VALUE_SIZE];
static int value_count;

static char **records;
static int record_count;
static int record_capacity;

static sistr_callback callback;
static int initialized;
static int loaded;
static native_toy *linked_toy;
static int next_toy_id;

/* ---- the car's values ---- */

static char *find_value(const char *key)
{
    for (int i = 0; i < value_count; i++)
        if (strcmp(value_keys[i], key) == 0)
            return value_texts[i];
    return NULL;
}

static void set_value(const char *key, const char *text)
{
    char *slot = find_value(key);
    if (slot == NULL) {
        if (value_count == MAX_VALUES)
            return;
        snprintf(value_keys[value_count], KEY_SIZE, "%s", key);
        slot = value_texts[value_count++];
    }
    snprintf(slot, VALUE_SIZE, "%s", text);
}

static const char *value(const char *key)
{
    const char *text = find_value(key);
    return text == NULL ? "" : text;
}

static void set_default(const char *key, const char *env, const char *fallback)
{
    const char *text = getenv(env);
    set_value(key, text != NULL && *text ? text : fallback);
}

/* The car as it leaves the box; each value can be set by an environment variable. */
static void load_defaults(void)
{
    value_count = 0;
    set_default("name", "CARS_TOY_NAME", "LM-1A2B");
    set_default("address", "CARS_TOY_ADDRESS", "C0:FF:EE:00:1A:2B");
    set_default("rssi", "CARS_TOY_RSSI", "-52");
    set_default("nordicversion", "CARS_TOY_NORDIC_VERSION", "3.12");
    set_default("stversion", "CARS_TOY_ST_VERSION", "1.4.7");
    set_default("battery", "CARS_TOY_BATTERY", "87");
    set_default("batterystate", "CARS_TOY_BATTERY_STATE", "ok");
    set_default("model", "CARS_TOY_MODEL", "1");
    set_default("statsid", "CARS_TOY_STATS_ID", "16");
    set_default("macaddress", "CARS_TOY_MAC", "C0:FF:EE:00:1A:2B");
    set_default("wifimac", "CARS_TOY_WIFI_MAC", "192,255,238,0,26,44");
    set_default("pendingupdates", "CARS_TOY_PENDING_UPDATES", "none");
    set_default("mcustatus", "CARS_TOY_MCU_STATUS", "1");
    set_default("audiocrc", "CARS_TOY_AUDIO_CRC", "0");
    set_default("animationcrc", "CARS_TOY_ANIMATION_CRC", "0");
    set_default("lastfile", "CARS_TOY_LAST_FILE", "0");
    set_default("audioheadercrc", "CARS_TOY_AUDIO_HEADER_CRC", "0");
    set_default("fail", "CARS_TOY_FAIL", "");
    set_default("bluetooth", "CARS_PHONE_BLUETOOTH", "on");
    set_default("handshake", "CARS_TOY_HANDSHAKE", "");
    set_value("tempc", "31.5");
    set_value("tempf", "88.7");
    set_value("voltage", "3.9");
    set_value("chassisid", "2");
    set_value("sku", "0042");
    set_value("fcbcrc", "0x5A17");
    set_value("setheadposition.heading", "0");
    set_value("doshoulder.action", "threelegs");
    set_value("setcurweap.weap", "saber");
    set_value("volume", "128");
    set_value("filter", "");
    set_value("logs", "off");
    loaded = 1;
}

/* ---- records of every text received ---- */

static void record(const char *text)
{
    if (record_count == record_capacity) {
        record_capacity = record_capacity ? record_capacity * 2 : 64;
        records = realloc(records, sizeof(char *) * record_capacity);
    }
    records[record_count++] = strdup(text);
}

static void clear_records(void)
{
    for (int i = 0; i < record_count; i++)
        free(records[i]);
    record_count = 0;
}

/* ---- the text format "t:name(key=value;key=value;)" ---- */

typedef struct {
    char type;
    char name[KEY_SIZE];
    const char *args;
    size_t args_length;
} sistr;

static int parse(const char *text, sistr *out)
{
    const char *open = strchr(text, '(');
    const char *close = strrchr(text, ')');
    if (strlen(text) < 3 || text[1] != ':' || open == NULL || close == NULL || close < open)
        return -1;
    out->type = text[0];
    snprintf(out->name, KEY_SIZE, "%.*s", (int)(open - text - 2), text + 2);
    out->args = open + 1;
    out->args_length = (size_t)(close - open - 1);
    return 0;
}

/* Copies the value of key into buffer; returns 0 if the key is there. */
static int arg(const sistr *s, const char *key, char *buffer, size_t size)
{
    size_t key_length = strlen(key);
    const char *p = s->args, *end = s->args + s->args_length;
    while (p < end) {
        const char *stop = memchr(p, ';', (size_t)(end - p));
        if (stop == NULL)
            stop = end;
        if ((size_t)(stop - p) > key_length && strncmp(p, key, key_length) == 0 && p[key_length] == '=') {
            snprintf(buffer, size, "%.*s", (int)(stop - p - key_length - 1), p + key_length + 1);
            return 0;
        }
        p = stop + 1;
    }
    if (size)
        buffer[0] = '\0';
    return -1;
}

/* Keeps every argument of a command as "<command>.<key>". */
static void keep_args(const sistr *s)
{
    const char *p = s->args, *end = s->args + s->args_length;
    while (p < end) {
        const char *stop = memchr(p, ';', (size_t)(end - p));
        const char *equals;
        if (stop == NULL)
            stop = end;
        equals = memchr(p, '=', (size_t)(stop - p));
        if (equals != NULL) {
            char key[KEY_SIZE * 2], text[VALUE_SIZE];
            snprintf(key, sizeof key, "%s.%.*s", s->name, (int)(equals - p), p);
            snprintf(text, sizeof text, "%.*s", (int)(stop - equals - 1), equals + 1);
            set_value(key, text);
        }
        p = stop + 1;
    }
}

static void send_text(void *toy, const char *format, ...)
    __attribute__((format(printf, 2, 3)));

static void send_text(void *toy, const char *format, ...)
{
    char text[2048];
    va_list list;
    va_start(list, format);
    vsnprintf(text, sizeof text, format, list);
    va_end(list);
    if (callback != NULL)
        callback(toy, text);
}

static char *out_text(const char *text, int *length)
{
    *length = (int)strlen(text);
    return strdup(text);
}

/* ---- discovery strings: "<name>/<address>/<rssi>" ---- */

static void ds_field(const char *ds, int index, char *buffer, size_t size)
{
    const char *p = ds;
    for (int i = 0; i < index && p != NULL; i++) {
        p = strchr(p, '/');
        if (p != NULL)
            p++;
    }
    if (p == NULL) {
        buffer[0] = '\0';
        return;
    }
    const char *stop = strchr(p, '/');
    snprintf(buffer, size, "%.*s", (int)(stop ? stop - p : (long)strlen(p)), p);
}

/* The toy type's number (Sytavan.ToyType) from the name's prefix. */
static int type_of(const char *name)
{
    static const char *prefixes[] = { "", "BB-", "FB-", "LM-", "2B-", "SK-", "D2-", "", "GB-", "SM-", "Q5-" };
    for (int i = 1; i < (int)(sizeof prefixes / sizeof prefixes[0]); i++)
        if (*prefixes[i] && strncmp(name, prefixes[i], 3) == 0)
            return i;
    return 0;
}

static int passes_filter(const char *name)
{
    char prefixes[VALUE_SIZE];
    snprintf(prefixes, sizeof prefixes, "%s", value("filter"));
    if (prefixes[0] == '\0')
        return 1;
    for (char *prefix = strtok(prefixes, ","); prefix != NULL; prefix = strtok(NULL, ","))
        if (strncmp(name, prefix, strlen(prefix)) == 0)
            return 1;
    return 0;
}

/* One more byte into a CRC-32 that starts at 0xFFFFFFFF and ends inverted. */
static unsigned long crc32_byte(unsigned long crc, unsigned char byte)
{
    crc ^= byte;
    for (int k = 0; k < 8; k++)
        crc = (crc >> 1) ^ (0xEDB88320ul & (0ul - (crc & 1ul)));
    return crc;
}

static unsigned long file_crc32(const char *path, int *ok)
{
    FILE *file = fopen(path, "rb");
    unsigned long crc = 0xFFFFFFFFul;
    int c;
    *ok = file != NULL;
    if (file == NULL)
        return 0;
    while ((c = fgetc(file)) != EOF)
        crc = crc32_byte(crc, (unsigned char)c);
    fclose(file);
    return crc ^ 0xFFFFFFFFul;
}

/* ---- bridge operations ('b') ---- */

static int bridge(void *toy, const sistr *s, char **out, int *out_length)
{
    char ds[VALUE_SIZE], field[VALUE_SIZE];
    arg(s, "ds", ds, sizeof ds);
    if (strcmp(s->name, "getnameds") == 0 || strcmp(s->name, "getidds") == 0 || strcmp(s->name, "getrssids") == 0) {
        ds_field(ds, s->name[3] == 'n' ? 0 : s->name[3] == 'i' ? 1 : 2, field, sizeof field);
        *out = out_text(field, out_length);
    } else if (strcmp(s->name, "gettypeds") == 0) {
        ds_field(ds, 0, field, sizeof field);
        snprintf(field, sizeof field, "%d", type_of(field));
        *out = out_text(field, out_length);
    } else if (strcmp(s->name, "settoyfilter") == 0) {
        arg(s, "name", field, sizeof field);
        if (strcmp(field, "prefix") == 0)
            arg(s, "prefixes", field, sizeof field);
        else
            field[0] = '\0';
        set_value("filter", field);
    } else if (strcmp(s->name, "lookfortoys") == 0) {
        set_value("scanning", "1");
        if (linked_toy == NULL && strcmp(value("away"), "1") != 0 && strcmp(value("bluetooth"), "on") == 0 && passes_filter(value("name")))
            send_text(NULL, "b:toyfound(ds=%s/%s/%s;)", value("name"), value("address"), value("rssi"));
    } else if (strcmp(s->name, "getbthstate") == 0) {
        send_text(NULL, "b:getbthstate(state=%s;)", value("bluetooth"));
    } else if (strcmp(s->name, "stoplookfortoys") == 0) {
        set_value("scanning", "0");
    } else if (strcmp(s->name, "connecttoyds") == 0) {
        if (toy == NULL)
            return -1;
        ds_field(ds, 0, field, sizeof field);
        send_text(toy, "b:toychangedstate(state=connecting;)");
        if (strcmp(field, value("name")) != 0 || linked_toy != NULL || strcmp(value("fail"), "connect") == 0 || strcmp(value("bluetooth"), "on") != 0) {
            send_text(toy, "b:toychangedstate(state=failedconnect;)");
        } else if (strcmp(value("fail"), "corrupt") == 0) {
            send_text(toy, "b:toychangedstate(state=mainappcorrupt;)");
        } else {
            linked_toy = toy;
            set_value("scanning", "0");
            send_text(toy, "b:toychangedstate(state=connected;)");
            if (*value("handshake"))
                send_text(toy, "b:toychangedstate(state=%s;)", value("handshake"));
        }
    } else if (strcmp(s->name, "disconnecttoy") == 0) {
        if (toy == NULL || toy != linked_toy)
            return -2;
        linked_toy = NULL;
        send_text(toy, "b:toychangedstate(state=disconnected;)");
    } else if (strcmp(s->name, "setlogs") == 0) {
        if (arg(s, "enable", field, sizeof field) == 0)
            set_value("logs", "on");
        else if (arg(s, "disable", field, sizeof field) == 0)
            set_value("logs", "off");
    } else {
        keep_args(s);
    }
    return 0;
}

/* ---- the other toy kinds' requests ---- */

/* Replies that only the other kinds (not the car) send: the request, then the reply with
 * {key} standing for the toy's value of that key. */
static const char *kind_replies[][2] = {
    { "gettemp", "r:gettemp(tempc={tempc};tempf={tempf};)" },
    { "getbthinfo", "r:getbthinfo(addr={macaddress};name={setbthname.name};)" },
    { "getbluetoothname", "r:getbluetoothname(name={setbluetoothname.name};)" },
    { "getcfgblkcrc", "r:getcfgblkcrc(crc={fcbcrc};)" },
    { "getchassisid", "r:getchassisid(id={chassisid};)" },
    { "getsku", "r:getsku(sku={sku};)" },
    { "ping", "r:ping()" },
    { "echo", "r:echo()" },
    { "sleep", "r:sleep()" },
    { "entersoftsleep", "r:entersoftsleep()" },
    { "getbatt", "r:getbatt(state={batterystate};)" },
    { "getbattvolt", "r:getbattvolt(volt={voltage};state={batterystate};)" },
    { "getautonomyoptionflags", "r:getautonomyoptionflags(flg={setautonomyoptionflags.flg};)" },
    { "getheadposition", "r:getheadposition(heading={setheadposition.heading};)" },
    { "getshoulder", "r:getshoulder(action={doshoulder.action};)" },
    { "doshoulder", "a:shoulderactioncomplete(action={doshoulder.action};)" },
    { "playaudiofile", "r:playaudiofile(sector={playaudiofile.sec};)" },
    { "getcurweap", "r:getcurweap(weap={setcurweap.weap};)" },
};

static void kind_reply(void *toy, const char *name)
{
    for (size_t i = 0; i < sizeof kind_replies / sizeof kind_replies[0]; i++) {
        const char *p = kind_replies[i][1];
        char text[2048], key[KEY_SIZE * 2];
        size_t length = 0;
        if (strcmp(name, kind_replies[i][0]) != 0)
            continue;
        while (*p && length < sizeof text - 1) {
            const char *close = *p == '{' ? strchr(p, '}') : NULL;
            if (close == NULL) {
                text[length++] = *p++;
                continue;
            }
            snprintf(key, sizeof key, "%.*s", (int)(close - p - 1), p + 1);
            length += (size_t)snprintf(text + length, sizeof text - length, "%s", value(key));
            p = close + 1;
        }
        text[length < sizeof text ? length : sizeof text - 1] = '\0';
        send_text(toy, "%s", text);
    }
}

/* ---- car commands ('c') ---- */

static int command(void *toy, const sistr *s)
{
    char field[VALUE_SIZE];
    const char *n = s->name;
    if (toy == NULL || toy != linked_toy)
        return -2;
    keep_args(s);
    if (type_of(value("name")) != 3)
        kind_reply(toy, n);
    if (strcmp(n, "getbattpercent") == 0)
        send_text(toy, "r:getbattpercent(val=%s;)", value("battery"));
    else if (strcmp(n, "setaudiovol") == 0)
        set_value("volume", value("setaudiovol.vol"));
    else if (strcmp(n, "getaudiovol") == 0)
        send_text(toy, "r:getaudiovol(vol=%s;)", value("volume"));
    else if (strcmp(n, "getmodelnumber") == 0)
        send_text(toy, "r:getmodelnumber(mdlnum=%s;)", value("model"));
    else if (strcmp(n, "getstatsid") == 0)
        send_text(toy, "r:getstatsid(id=%s;)", value("statsid"));
    else if (strcmp(n, "setaudiocrc") == 0)
        set_value("audiocrc", value("setaudiocrc.crc"));
    else if (strcmp(n, "getaudiocrc") == 0)
        send_text(toy, "r:getaudiocrc(crc=%s;)", value("audiocrc"));
    else if (strcmp(n, "getlastintactfile") == 0)
        send_text(toy, "r:reportlastintactfile(lastfile=%s;crc=%s;)", value("lastfile"), value("audioheadercrc"));
    else if (strcmp(n, "wifigetmac") == 0)
        send_text(toy, "r:wifigetmac(mac=%s;)", value("wifimac"));
    else if (strcmp(n, "getmacaddr") == 0)
        send_text(toy, "r:getmacaddr(addr=%s;)", value("macaddress"));
    else if (strcmp(n, "getpendingupdates") == 0)
        send_text(toy, "r:getpendingupdates(flg=%s;)", value("pendingupdates"));
    else if (strcmp(n, "getbattstate") == 0 || strcmp(n, "getusbstate") == 0)
        send_text(toy, "r:%s(state=%s;)", n, value("batterystate"));
    else if (strcmp(n, "getpoweroptions") == 0) /* the flags' number: sleep while charging 1, double tap to wake 2 */
        send_text(toy, "r:getpoweroptions(flg=%d;)", (strstr(value("setpoweroptions.flg"), "slpwhilechrg") != NULL) | (strstr(value("setpoweroptions.flg"), "dbltapwake") != NULL) << 1);
    else if (strcmp(n, "setpoweroptions") == 0 && arg(s, "flg", field, sizeof field) != 0)
        set_value("setpoweroptions.flg", "");
    else if (strcmp(n, "fwgetversmainapp") == 0)
        send_text(toy, "r:fwgetversmainapp(vers=%s;mdlnum=%s;appver=%s;)", value("nordicversion"), value("model"), value("stversion"));
    else if (strcmp(n, "getsecondarymcuversion") == 0)
        send_text(toy, "a:getsecondarymcuversiondone(vers=%s;)", value("stversion"));
    else if (strcmp(n, "getsecondarymcustatus") == 0)
        send_text(toy, "r:getsecondarymcustatus(msrp=0;status=%s;)", value("mcustatus"));
    else if (strcmp(n, "getanimationversion") == 0)
        send_text(toy, "a:getanimationversionasync(crc=%s;)", value("animationcrc"));
    else if (strcmp(n, "fwconfigwrite") == 0)
        send_text(toy, "r:fwconfigwritecomplete()");
    else if (strcmp(n, "execanimationprofile") == 0 && strcmp(value("execanimationprofile.id"), value("unknownbundle")) != 0)
        send_text(toy, "a:execanimationbundledone(id=%s;)", value("execanimationprofile.id"));
    else if (strcmp(n, "animupload") == 0) {
        int ok;
        unsigned long crc = file_crc32(value("animupload.filepath"), &ok);
        if (ok) {
            snprintf(field, sizeof field, "%lu", crc);
            set_value("animationcrc", field);
        }
        send_text(toy, "r:animuploadresult(id=%s;status=%s;)", value("animupload.id"), ok ? "ok" : "fail");
    } else if (strcmp(n, "entersoftsleep") == 0)
        set_value("sleep", "soft");
    else if (strcmp(n, "enterdeepsleep") == 0)
        set_value("sleep", "deep");
    return 0;
}

/* ---- firmware updates ('f', addressed by the toy's name) ---- */

/* The version an image carries on its first line ("version=2.180"), if any. */
static void image_version(const char *path, char *buffer, size_t size)
{
    char line[VALUE_SIZE] = "";
    FILE *file = fopen(path, "rb");
    buffer[0] = '\0';
    if (file == NULL)
        return;
    if (fgets(line, sizeof line, file) != NULL && strncmp(line, "version=", 8) == 0)
        snprintf(buffer, size, "%.*s", (int)strcspn(line + 8, "\r\n"), line + 8);
    fclose(file);
}

/* Where the last sound of an audio image starts, and the CRC of the sounds' headers: the first
 * 128 KB block is the image's own header; each sound starts a block with a 28-byte header whose
 * bytes 8-11 hold its size, and takes whole blocks for that size and a 32-byte header. */
static void audio_image_blocks(const char *path)
{
    const unsigned long block = 128 * 1024;
    unsigned char head[28];
    unsigned long blocks = 1, last = 1, crc = 0xFFFFFFFFul, size;
    char text[32];
    long length;
    FILE *file = fopen(path, "rb");
    if (file == NULL)
        return;
    fseek(file, 0, SEEK_END);
    length = ftell(file);
    while ((long)(blocks * block) < length && fseek(file, (long)(blocks * block), SEEK_SET) == 0 && fread(head, 1, 28, file) == 28) {
        size = head[8] | (unsigned long)head[9] << 8 | (unsigned long)head[10] << 16 | (unsigned long)head[11] << 24;
        for (int i = 0; i < 28; i++)
            crc = crc32_byte(crc, head[i]);
        last = blocks;
        blocks += (size + 32 + block - 1) / block;
    }
    fclose(file);
    snprintf(text, sizeof text, "%lu", last);
    set_value("lastfile", text);
    snprintf(text, sizeof text, "%lu", crc ^ 0xFFFFFFFFul);
    set_value("audioheadercrc", text);
}

/* Drops one name from the car's pending update flags ("nordic,animations"); none left is "none". */
static void clear_flag(const char *flag)
{
    char flags[VALUE_SIZE], kept[VALUE_SIZE] = "";
    snprintf(flags, sizeof flags, "%s", value("pendingupdates"));
    for (char *name = strtok(flags, ","); name != NULL; name = strtok(NULL, ","))
        if (strcmp(name, flag) != 0 && strcmp(name, "none") != 0)
            snprintf(kept + strlen(kept), sizeof kept - strlen(kept), "%s%s", *kept ? "," : "", name);
    set_value("pendingupdates", *kept ? kept : "none");
}

/* Writes an image to the named toy once it is no longer linked; with the phone's Bluetooth off or
 * the file missing the write fails. The car takes a firmware or animation image's version from its
 * first line, and drops the image's pending update flag. The audio image ("image=audio") goes
 * over the car's Wi-Fi: the car waits until the phone says it joined (firmwareinterrupt), then
 * writes from the starting block and keeps where its last sound starts and the CRC of the sounds'
 * headers. */
static int firmware(const sistr *s)
{
    static const char *versions[][3] = { { "nordic", "nordicversion", "nordic" }, { "st", "stversion", "st" },
                                         { "animationdata", "animationcrc", "animations" }, { "audio", "", "audio" } };
    char path[VALUE_SIZE], name[VALUE_SIZE], image[KEY_SIZE], version[VALUE_SIZE], crc_text[32];
    int ok, audio;
    unsigned long crc;
    if (strcmp(s->name, "firmwareinterrupt") == 0 && *value("audiowait")) {
        snprintf(path, sizeof path, "%s", value("audiowait"));
        set_value("audiowait", "");
        snprintf(image, sizeof image, "audio");
        crc = file_crc32(path, &ok);
    } else if (strcmp(s->name, "firmwareupdate") == 0) {
        arg(s, "filepath", path, sizeof path);
        arg(s, "robotname", name, sizeof name);
        arg(s, "image", image, sizeof image);
        keep_args(s);
        send_text(NULL, "f:firmwarestate(state=updating;)");
        crc = file_crc32(path, &ok);
        if (!ok || strcmp(value("bluetooth"), "on") != 0 || strcmp(name, value("name")) != 0 || linked_toy != NULL) {
            send_text(NULL, "f:firmwarestatus(status=fail;)");
            return 0;
        }
        if (strcmp(image, "audio") == 0) {
            set_value("audiowait", path);
            send_text(NULL, "f:firmwarestate(state=waitinginterrupt;)");
            return 0;
        }
    } else {
        keep_args(s);
        return 0;
    }
    audio = strcmp(image, "audio") == 0;
    for (int progress = 25; progress <= 100; progress += 25)
        send_text(NULL, "f:firmwareprogress(progress=%d;)", progress);
    snprintf(crc_text, sizeof crc_text, "%lu", crc);
    set_value(audio ? "audioimagecrc" : "firmwarecrc", crc_text);
    if (audio)
        audio_image_blocks(path);
    image_version(path, version, sizeof version);
    for (int i = 0; i < 4; i++)
        if (strcmp(image, versions[i][0]) == 0) {
            clear_flag(versions[i][2]);
            if (*version && *versions[i][1])
                set_value(versions[i][1], version);
        }
    send_text(NULL, "f:firmwarestatus(status=complete;)");
    return 0;
}

/* ---- audio uploads ('x') ---- */

static int uploader_id;
static int next_uploader_id;

/* Counts the lines of a file after its title line; -1 if it cannot be read. */
static int manifest_files(const char *path)
{
    FILE *file = fopen(path, "r");
    int c, lines = 0, at_line_start = 1;
    if (file == NULL)
        return -1;
    while ((c = fgetc(file)) != EOF) {
        if (at_line_start && c != '\n' && c != '\r')
            lines++;
        at_line_start = c == '\n';
    }
    fclose(file);
    return lines > 0 ? lines - 1 : 0;
}

/* One uploader at a time: createupman returns its id (0 while another is held). austartupload
 * writes a manifest's files (the LMQ image), au writes one .bin file at a sector (Force Band). */
static int upload(void *toy, const sistr *s)
{
    char auid[32], path[VALUE_SIZE], field[VALUE_SIZE];
    const char *n = s->name;
    int ok;
    if (toy == NULL || toy != linked_toy)
        return -2;
    if (strcmp(n, "createupman") == 0) {
        if (uploader_id != 0)
            return 0;
        uploader_id = ++next_uploader_id;
        return uploader_id;
    }
    arg(s, "auid", auid, sizeof auid);
    if (uploader_id == 0 || atoi(auid) != uploader_id)
        return -4;
    arg(s, "path", path, sizeof path);
    if (strcmp(n, "destroyupman") == 0) {
        uploader_id = 0;
    } else if (strcmp(n, "auinfo") == 0) {
        send_text(toy, "x:auinfodone(auid=%s;locked=0;lang=%s;rev=%s;complete=%s;)", auid,
                  *value("austartupload.lang") ? value("austartupload.lang") : "0",
                  *value("austartupload.rev") ? value("austartupload.rev") : "0",
                  *value("austartupload.complete") ? value("austartupload.complete") : "0");
    } else if (strcmp(n, "austartupload") == 0) {
        int files = manifest_files(path);
        if (files < 0 || strcmp(value("bluetooth"), "on") != 0) {
            send_text(toy, "x:aufail(auid=%s;code=%d;)", auid, files < 0 ? 2 : 3);
            return 0;
        }
        for (int i = 1; i <= files; i++) {
            send_text(toy, "x:auadvancedprog(auid=%s;progress=%g;files=%d;currentfile=%d;currentfileprogress=1;)", auid, (double)i / files, files, i);
            send_text(toy, "x:auprog(auid=%s;progress=%g;)", auid, (double)i / files);
        }
        keep_args(s);
        send_text(toy, "x:audone(auid=%s;)", auid);
    } else if (strcmp(n, "au") == 0) {
        unsigned long crc = file_crc32(path, &ok);
        if (!ok) {
            send_text(toy, "x:aufail(auid=%s;code=2;)", auid);
            return 0;
        }
        char key[KEY_SIZE];
        arg(s, "destsec", field, sizeof field);
        snprintf(key, sizeof key, "sector.%.32s", field);
        snprintf(field, sizeof field, "%lu", crc);
        set_value(key, field);
        send_text(toy, "x:auprog(auid=%s;progress=0.5;)", auid);
        send_text(toy, "x:auprog(auid=%s;progress=1;)", auid);
        send_text(toy, "x:audone(auid=%s;)", auid);
    }
    return 0;
}

/* ---- the exports the SDK loads ---- */

int SCB_SDKInit(void)
{
    if (!loaded)
        load_defaults();
    initialized = 1;
    return 0;
}

void SCB_SDKFinal(void)
{
    initialized = 0;
    linked_toy = NULL;
}

void SCB_registerReceivedSistrCallback(sistr_callback cb)
{
    callback = cb;
}

void SCB_unregisterReceivedSistrCallback(sistr_callback cb)
{
    if (callback == cb)
        callback = NULL;
}

int SCB_createToy(void **out_toy)
{
    native_toy *toy = calloc(1, sizeof(native_toy));
    if (toy == NULL)
        return -2;
    toy->id = ++next_toy_id;
    *out_toy = toy;
    return 0;
}

void SCB_destroyToy(void *toy)
{
    if (toy == linked_toy)
        linked_toy = NULL;
    free(toy);
}

int SCB_sendSistr(void *toy, const char *text, char **out_data, int *out_length)
{
    sistr s;
    *out_data = NULL;
    *out_length = 0;
    if (!initialized)
        return -1;
    if (!loaded)
        load_defaults();
    record(text);
    if (parse(text, &s) != 0)
        return -3;
    switch (s.type) {
    case 'b':
        return bridge(toy, &s, out_data, out_length);
    case 'c':
        return command(toy, &s);
    case 'f':
        return firmware(&s);
    case 'x':
        return upload(toy, &s);
    default:
        keep_args(&s);
        return 0;
    }
}

int SCB_freeOutData(void *out_data)
{
    free(out_data);
    return 0;
}

/* ---- the host's controls ---- */

/* Starts afresh: the car as it leaves the box, no link, no records. */
void CoreStub_reset(void)
{
    load_defaults();
    clear_records();
    linked_toy = NULL;
    uploader_id = 0;
}

void CoreStub_set(const char *key, const char *text)
{
    if (!loaded)
        load_defaults();
    set_value(key, text);
}

const char *CoreStub_get(const char *key)
{
    return value(key);
}

int CoreStub_recordCount(void)
{
    return record_count;
}

const char *CoreStub_record(int index)
{
    return index >= 0 && index < record_count ? records[index] : NULL;
}

/* The car does something on its own. "advertise" reports it again to a search that runs (with
 * the phone's Bluetooth on);
 * "captouch" (value: hood, ldoor, rdoor, roof, trunk),
 * "collision" and "maneuver" (value: straightaway, donutleft, ...) are sent only when the app
 * turned them on; "sensor" (value: "loc=1,2;vel=0,1") only while sensors stream; "drop" loses the
 * link (value "away": searches miss the car until it advertises again); "text" sends the value as
 * it is. Returns 0 if something was sent. */
int CoreStub_push(const char *event, const char *text)
{
    static const char *maneuvers[] = { "", "straightaway", "donutleft", "donutright", "turnleft", "turnright", "upsidedown" };
    void *toy = linked_toy;
    if (strcmp(event, "advertise") == 0) {
        set_value("away", "0");
        if (toy != NULL || strcmp(value("scanning"), "1") != 0 || strcmp(value("bluetooth"), "on") != 0 || !passes_filter(value("name")))
            return -1;
        send_text(NULL, "b:toyfound(ds=%s/%s/%s;)", value("name"), value("address"), value("rssi"));
        return 0;
    }
    if (toy == NULL)
        return -2;
    if (strcmp(event, "captouch") == 0 && strcmp(value("enablecaptouch.enable"), "1") == 0)
        send_text(toy, "a:captouch(loc=%s;)", text);
    else if (strcmp(event, "collision") == 0 && (strcmp(value("enablecoldet.enable"), "1") == 0 || atoi(value("cfgcoldet.meth")) != 0))
        send_text(toy, "a:collision()");
    else if (strcmp(event, "maneuver") == 0) {
        char data[VALUE_SIZE];
        int id = 0, sent = 0;
        for (int i = 1; i < 7; i++)
            if (strcmp(maneuvers[i], text) == 0)
                id = i;
        snprintf(data, sizeof data, "%s", value("subscribemaneuvernotification.maneuverdata"));
        int index = 0;
        for (char *byte = strtok(data, ","); byte != NULL; byte = strtok(NULL, ","), index++)
            if (index % 3 == 0 && id != 0 && atoi(byte) == id)
                sent = 1;
        if (!sent)
            return -1;
        send_text(toy, "a:maneuvernotification(maneuver=maneuver%s;)", text);
    } else if (strcmp(event, "sensor") == 0 && *value("sensor.req") && strcmp(value("sensor.req"), "none") != 0)
        send_text(toy, "a:sensor(%s)", text);
    else if (strcmp(event, "drop") == 0) {
        set_value("away", strcmp(text, "away") == 0 ? "1" : "0");
        linked_toy = NULL;
        send_text(toy, "b:toychangedstate(state=disconnected;)");
    } else if (strcmp(event, "text") == 0)
        send_text(toy, "%s", text);
    else
        return -1;
    return 0;
}
