/*
 * Stand-in for the storage service's native API library "swapi" (libswapi.so), which 030 sylerix
 * loads with DllImport("swapi"). The real library talks to the iSCSI/HA/VTL storage service of a
 * node; that service can't be had here, so this library keeps the service's state itself: image
 * devices, HA devices and their partners and channels (an HA pair shows one serial, the one the
 * partner's device has in its state), targets, iSCSI ACL rules and VTL libraries
 * with their tapes, per connection address, in a state file
 * ($SWAPI_STATE_DIR/<address>.state, default ${TMPDIR:-/tmp}/swapi-state). No image files are
 * written. Only the exports that MiveRel.Service.Client reaches are here. It is also the node's
 * licence server: it reports that no licence is installed and refuses every licence file.
 * Structures follow the layouts that 030's swapi.cs marshals (enums are 64-bit, I1 booleans one
 * byte, out structures and strings allocated with malloc, freed by the .NET marshaller).
 */
#define _GNU_SOURCE
#include <stdarg.h>
#include <stddef.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <errno.h>
#include <unistd.h>
#include <fcntl.h>
#include <pthread.h>
#include <sys/file.h>
#include <sys/random.h>
#include <sys/stat.h>
#include <sys/utsname.h>
#include <sys/sysinfo.h>
#include <sys/types.h>
#include <sys/socket.h>
#include <ifaddrs.h>
#include <arpa/inet.h>
#include <netpacket/packet.h>
#include <net/if.h>
#include <time.h>

#define EXPORT __attribute__((visibility("default")))
typedef int32_t BOOL32;

/* ---- enums (values of swapi.cs) ---- */
enum { DEV_IMAGE = 0, DEV_HA = 4, DEV_VTL = 5 };
enum { ST_ACTIVE = 0 };
enum { SYNC_UNKNOWN = 0, SYNC_SYNCHRONIZED = 1, SYNC_INPROGRESS = 2, SYNC_NOTSYNCHRONIZED = 3 };
enum { HASYNC_STOP = 4 };
enum { MN_OFF = 0, MN_ON = 1 };
enum { CH_SYNC = 0, CH_HEARTBEAT = 1 };
enum { SLOT_STORAGE = 2, SLOT_IMPEXP = 3, SLOT_DRIVE = 4 };
enum { SHELF_LOCAL = 0x1, SHELF_READONLY_PROTECTED = 0x4000000 };

/* ---- marshalled structures ---- */
typedef struct { uint32_t qty; void *ptr; } NArray;

#define DEVICE_FIELDS \
    char *name, *id; int64_t type, busType; char *serialId, *eui64Id, *naa64Id, *header; \
    uint8_t mounted; char *targetName, *targetId, *parent, *storage; int64_t state; \
    uint8_t reservation; int32_t numaNode, adapter, bus, scsiLun;

typedef struct { DEVICE_FIELDS } SwDevice;

typedef struct {
    DEVICE_FIELDS
    char *file; uint8_t buffering, async, readOnly; int64_t imgState; uint32_t sizeLow, sizeHigh;
    int64_t logicalSector, physicalSector, cacheMode; uint64_t cacheSize;
    uint32_t cacheExp, cacheUsage, cacheHits; int64_t cacheMode2; uint64_t cacheSize2;
    uint32_t cacheUsage2, cacheHits2;
} SwImgDevice;

typedef struct {
    DEVICE_FIELDS
    char *haSerialId; int64_t syncStatus; uint32_t syncPercent; int64_t syncType;
    uint32_t syncTimeElaps, syncTimeEstim, priority;
    uint8_t removedFromPartners, storageExtend, storageSnapshot, storageReady, storageReadonly, SMISHidden,
        autosync, waitingAutosync;
    uint32_t autosyncPriority; int64_t maintenanceMode; uint32_t syncTrafficShare; int64_t aluaGroupState;
    uint8_t tracker, trackerFrozen; char *trackerStorage; uint64_t trackerMountTime; char *trackerMountSnapshot;
    int64_t trackerStatus; uint32_t trackerPending; uint64_t trackerReplicated, trackerReplicating, trackerScheduled;
    int64_t nodeType; uint32_t sizeLow, sizeHigh; int64_t logicalSector, physicalSector, cacheMode;
    uint64_t cacheSize; uint32_t cacheExp, partnersCount; int64_t failoverType; char *pathDirSyncJournal;
    int64_t typeSyncStrategy;
} SwHaDevice;

typedef struct {
    DEVICE_FIELDS
    char *tapespath; int32_t driveType, slotstrans, slotsdrive, slotsimpexp, slotsstorage, slotsavailable;
    NArray offlineshelf, tapesinfo;
    int32_t tapesfree, tapesincloud, cloudreplicatorready; uint8_t createTapeOnExport;
    char *awskey, *awsregion, *awssecretkey, *awsbucket, *serviceurl; uint8_t awsready;
    int32_t replicationtarget, timestart, timeglassier, timearchieve, timedelete;
} SwVtlDevice;

typedef struct { char *barcode; int64_t state; char *replicationStatus, *type, *size, *used, *path; } SwOfflineShelf;
typedef struct {
    char *location, *barcode, *type, *used, *size; uint8_t deduplication; char *dedupRatio;
    uint8_t removable, writeProtected; char *path;
} SwTapeInfo;
typedef struct { int32_t count; NArray slots; } SwListSlotsInfo;
typedef struct { int32_t key; int64_t type; char *barcode, *name; } SwSlotsInfoItem;
typedef struct { NArray patterns; } SwVtlPatterns;

typedef struct {
    char *name, *id, *alias; uint8_t clustered; int32_t numaNode; NArray devices; char *luns;
    int32_t targetLun; char *targetLunId, *eui64Id, *naa64Id, *deviceId, *deviceLun, *lunNumaNode;
} SwTarget;

typedef struct { int16_t b1, b2, b3, b4; uint16_t port; uint8_t valid; } SwHaChannelInfo;
typedef struct {
    char *target; uint32_t priority; int64_t type; char *storageType; NArray syncChannels, hbChannels;
    uint8_t syncConnection, hbConnection, syncChannel, hbChannel; int64_t syncStatus; uint32_t syncPercent;
    int64_t syncType; uint32_t syncTimeElaps, syncTimeEstim; uint8_t trackerFrozen; char *trackerStorage;
    uint64_t trackerMountTime; char *trackerMountSnapshot; int64_t authType;
    char *chapLogin, *chapPassword, *mutualChapName, *mutualChapSecret; int64_t typeSyncJournal;
    char *pathSyncJournal, *pathDirSyncJournalRemote;
} SwHaPartner;

typedef struct { char *descr, *version, *build, *type, *platform; } SwBanner;
typedef struct {
    SwBanner serviceInfo; uint8_t valid; char *machineId; uint32_t id; char *name, *org, *issuer;
    int64_t type; int32_t hosts; uint8_t free_, trial, nfr; char *expDate, *asmExpDate; uint8_t asmExpired;
    char *psExpDate, *psExpired, *flagsText; NArray plugins, pluginsUnlim; int32_t adapters, processors;
    uint64_t maxStorageMB, attachedStorageMB; int32_t servers, majorVersion, minorVersion; char *signature;
    int32_t activeCount;
    uint8_t guiManagement, guiMonitoring, webFilesharesAllowed, webVcenterpluginAllowed, webBackuprepoAllowed,
        webSpdkNvmf, webSwVsan, webVtlAllowed, webHaAllowed, isLocalConnectionForbidden,
        isLocalHypervisorForbidden, isLocalHypervisorDetected;
} SwLicenseInfo;
typedef struct {
    char *arch; uint16_t cpuCount, osVersionMaj, osVersionMin; uint32_t build; char *servicePack;
    uint64_t ramTotal, ramAvailMB, time;
} SwSystemInfo;
typedef struct { char *ip, *mask; uint16_t port; uint64_t speed; char *mac; } SwNetInterface;
typedef struct { char *id, *name; NArray sources, destinations; int64_t action; NArray targets; } SwAclRuleIscsi;

/* input structures */
typedef struct { const char *iqn, *channels; } SwChannelsHaPartner;
typedef struct {
    const char *addr, *user, *password, *name, *storage, *location, *target; int64_t type;
    SwChannelsHaPartner *channels; uint32_t qnt; const char *pathDirSyncJournal;
} SwHaPartnerParams;
typedef struct { int64_t typeJournal, typeStrategy; const char *pathDir; } SwHaSettingsSyncJournal;
typedef int32_t (*SwProgressProc)(uint32_t progress, const char *description);

/* ---- kept state ---- */
#define S 256
#define L 1024
typedef struct {
    char name[S], id[S], file[L], storage[S], journalPath[L], pattern[S], serial[S];
    int64_t type, sector, cacheMode, nodeType, failover, syncStatus, syncType, mnMode, journalType, journalStrategy;
    uint64_t size, cacheSize;
    uint32_t trafficShare;
    int32_t slotsStorage, slotsDrive, slotsImpExp, driveType;
} Dev;
typedef struct { char name[S], alias[S], id[S], devices[L]; } Tgt;
typedef struct {
    char device[S], target[S], addr[S], storage[S], sync[L], hb[L], journalPath[L];
    int64_t type, syncStatus, journalType; uint32_t priority;
} Partner;
typedef struct { char device[S], barcode[S]; int64_t type; uint64_t sizeMb; int32_t wp, slot; } Tape;
typedef struct { char id[S], name[S], sources[L], dests[L], targets[L]; int64_t scope, action; } Acl;

#define MAXN 512
typedef struct {
    uint64_t seq; char pool[L]; uint32_t svc;
    int ndev, ntgt, npart, ntape, nacl;
    Dev dev[MAXN]; Tgt tgt[MAXN]; Partner part[MAXN]; Tape tape[MAXN * 4]; Acl acl[MAXN];
} State;

typedef struct { char addr[S]; } Conn;

static State st;
static pthread_mutex_t mtx = PTHREAD_MUTEX_INITIALIZER;
static __thread char lastMsg[L], lastExt[L];
static int lockFd = -1;

static int fail(const char *ext, const char *fmt, ...) __attribute__((format(printf, 2, 3)));
static int fail(const char *ext, const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    vsnprintf(lastMsg, sizeof lastMsg, fmt, ap);
    va_end(ap);
    snprintf(lastExt, sizeof lastExt, "%s", ext ? ext : "");
    return 1;
}

static char *dup_(const char *s) { return s ? strdup(s) : NULL; }
static void cp(char *dst, const char *src) { snprintf(dst, S, "%s", src ? src : ""); }
static void cpl(char *dst, const char *src) { snprintf(dst, L, "%s", src ? src : ""); }
static int empty(const char *s) { return !s || !*s; }

static void state_dir(char *out)
{
    const char *d = getenv("SWAPI_STATE_DIR");
    if (!empty(d))
        snprintf(out, L, "%s", d);
    else
        snprintf(out, L, "%s/swapi-state", empty(getenv("TMPDIR")) ? "/tmp" : getenv("TMPDIR"));
}

static void state_path(const Conn *c, char *out)
{
    char dir[L], name[S];
    state_dir(dir);
    mkdir(dir, 0700);
    int i;
    for (i = 0; c->addr[i] && i < S - 1; i++)
        name[i] = (c->addr[i] == '/' || c->addr[i] == ':') ? '_' : c->addr[i];
    name[i] = 0;
    snprintf(out, L, "%s/%s.state", dir, name);
}

/* one record a line, fields split by tabs */
static int split(char *line, char **f, int max)
{
    int n = 0;
    char *p = line;
    while (n < max) {
        f[n++] = p;
        p = strchr(p, '\t');
        if (!p)
            break;
        *p++ = 0;
    }
    return n;
}
#define I64(x) strtoll(x, NULL, 10)

static void load(const Conn *c)
{
    char path[L];
    state_path(c, path);
    memset(&st, 0, sizeof st);
    state_dir(st.pool);
    lockFd = open(path, O_RDWR | O_CREAT, 0600);
    if (lockFd < 0)
        return;
    flock(lockFd, LOCK_EX);
    FILE *fp = fdopen(dup(lockFd), "r");
    if (!fp)
        return;
    static char line[8 * L];
    char *f[32];
    while (fgets(line, sizeof line, fp)) {
        line[strcspn(line, "\n")] = 0;
        int n = split(line, f, 32);
        if (!strcmp(f[0], "N") && n >= 3) {
            st.seq = strtoull(f[1], NULL, 10);
            cpl(st.pool, f[2]);
            st.svc = n >= 4 ? strtoul(f[3], NULL, 10) : 0;
        } else if (!strcmp(f[0], "D") && n >= 25 && st.ndev < MAXN) {
            Dev *d = &st.dev[st.ndev++];
            cp(d->name, f[1]); cp(d->id, f[2]); d->type = I64(f[3]); d->size = strtoull(f[4], NULL, 10);
            d->sector = I64(f[5]); d->cacheMode = I64(f[6]); d->cacheSize = strtoull(f[7], NULL, 10);
            cpl(d->file, f[8]); cp(d->storage, f[9]); d->nodeType = I64(f[10]); d->failover = I64(f[11]);
            d->syncStatus = I64(f[12]); d->syncType = I64(f[13]); d->mnMode = I64(f[14]);
            d->journalType = I64(f[15]); d->journalStrategy = I64(f[16]); cpl(d->journalPath, f[17]);
            d->trafficShare = I64(f[18]); cp(d->pattern, f[19]); d->slotsStorage = I64(f[20]);
            d->slotsDrive = I64(f[21]); d->slotsImpExp = I64(f[22]); d->driveType = I64(f[23]);
            cp(d->serial, strcmp(f[24], "-") ? f[24] : "");
        } else if (!strcmp(f[0], "T") && n >= 5 && st.ntgt < MAXN) {
            Tgt *t = &st.tgt[st.ntgt++];
            cp(t->name, f[1]); cp(t->alias, f[2]); cp(t->id, f[3]); cpl(t->devices, f[4]);
        } else if (!strcmp(f[0], "P") && n >= 13 && st.npart < MAXN) {
            Partner *p = &st.part[st.npart++];
            cp(p->device, f[1]); cp(p->target, f[2]); cp(p->addr, f[3]); cp(p->storage, f[4]);
            cpl(p->sync, f[5]); cpl(p->hb, f[6]); cpl(p->journalPath, f[7]); p->type = I64(f[8]);
            p->syncStatus = I64(f[9]); p->journalType = I64(f[10]); p->priority = I64(f[11]);
        } else if (!strcmp(f[0], "V") && n >= 7 && st.ntape < MAXN * 4) {
            Tape *t = &st.tape[st.ntape++];
            cp(t->device, f[1]); cp(t->barcode, f[2]); t->type = I64(f[3]); t->sizeMb = strtoull(f[4], NULL, 10);
            t->wp = I64(f[5]); t->slot = I64(f[6]);
        } else if (!strcmp(f[0], "A") && n >= 8 && st.nacl < MAXN) {
            Acl *a = &st.acl[st.nacl++];
            cp(a->id, f[1]); cp(a->name, f[2]); cpl(a->sources, f[3]); cpl(a->dests, f[4]);
            cpl(a->targets, f[5]); a->scope = I64(f[6]); a->action = I64(f[7]);
        }
    }
    fclose(fp);
    while (!st.svc)
        getrandom(&st.svc, sizeof st.svc, 0);
}

static void save(const Conn *c)
{
    (void)c;
    /* rewritten in place through the locked descriptor, so other processes wait on the same file */
    if (lockFd < 0 || ftruncate(lockFd, 0))
        return;
    lseek(lockFd, 0, SEEK_SET);
    FILE *fp = fdopen(dup(lockFd), "w");
    if (fp) {
        fprintf(fp, "N\t%llu\t%s\t%u\n", (unsigned long long)st.seq, st.pool, st.svc);
        for (int i = 0; i < st.ndev; i++) {
            Dev *d = &st.dev[i];
            fprintf(fp, "D\t%s\t%s\t%lld\t%llu\t%lld\t%lld\t%llu\t%s\t%s\t%lld\t%lld\t%lld\t%lld\t%lld\t%lld\t%lld\t%s\t%u\t%s\t%d\t%d\t%d\t%d\t%s\n",
                d->name, d->id, (long long)d->type, (unsigned long long)d->size, (long long)d->sector,
                (long long)d->cacheMode, (unsigned long long)d->cacheSize, d->file, d->storage,
                (long long)d->nodeType, (long long)d->failover, (long long)d->syncStatus, (long long)d->syncType,
                (long long)d->mnMode, (long long)d->journalType, (long long)d->journalStrategy, d->journalPath,
                d->trafficShare, d->pattern, d->slotsStorage, d->slotsDrive, d->slotsImpExp, d->driveType,
                empty(d->serial) ? "-" : d->serial);
        }
        for (int i = 0; i < st.ntgt; i++)
            fprintf(fp, "T\t%s\t%s\t%s\t%s\n", st.tgt[i].name, st.tgt[i].alias, st.tgt[i].id, st.tgt[i].devices);
        for (int i = 0; i < st.npart; i++) {
            Partner *p = &st.part[i];
            fprintf(fp, "P\t%s\t%s\t%s\t%s\t%s\t%s\t%s\t%lld\t%lld\t%lld\t%u\t-\n", p->device, p->target, p->addr,
                p->storage, p->sync, p->hb, p->journalPath, (long long)p->type, (long long)p->syncStatus,
                (long long)p->journalType, p->priority);
        }
        for (int i = 0; i < st.ntape; i++) {
            Tape *t = &st.tape[i];
            fprintf(fp, "V\t%s\t%s\t%lld\t%llu\t%d\t%d\n", t->device, t->barcode, (long long)t->type,
                (unsigned long long)t->sizeMb, t->wp, t->slot);
        }
        for (int i = 0; i < st.nacl; i++) {
            Acl *a = &st.acl[i];
            fprintf(fp, "A\t%s\t%s\t%s\t%s\t%s\t%lld\t%lld\n", a->id, a->name, a->sources, a->dests, a->targets,
                (long long)a->scope, (long long)a->action);
        }
        fclose(fp);
    }
}

/* Every call on a connection: lock, load the state, run, save it when it changed, unlock. */
#define BEGIN(h) \
    const Conn *conn_ = (const Conn *)(h); \
    if (!conn_) return fail("The handle is null.", "Invalid handle"); \
    pthread_mutex_lock(&mtx); load(conn_); \
    if (lockFd < 0) { pthread_mutex_unlock(&mtx); return fail(strerror(errno), "Unable to open the service state"); } \
    int rc_ = 0, dirty_ = 0; (void)dirty_;
#define END \
    if (!rc_ && dirty_) save(conn_); \
    if (lockFd >= 0) { flock(lockFd, LOCK_UN); close(lockFd); lockFd = -1; } \
    pthread_mutex_unlock(&mtx); return rc_;
#define FAIL(...) do { rc_ = fail(__VA_ARGS__); goto out_; } while (0)

static Dev *find_dev(const char *name)
{
    for (int i = 0; name && i < st.ndev; i++)
        if (!strcmp(st.dev[i].name, name) || !strcmp(st.dev[i].id, name))
            return &st.dev[i];
    return NULL;
}
static Tgt *find_tgt(const char *name)
{
    for (int i = 0; name && i < st.ntgt; i++)
        if (!strcmp(st.tgt[i].name, name) || !strcmp(st.tgt[i].alias, name) || !strcmp(st.tgt[i].id, name))
            return &st.tgt[i];
    return NULL;
}
static Partner *find_part(const char *dev, const char *target)
{
    for (int i = 0; i < st.npart; i++)
        if (!strcmp(st.part[i].device, dev) && !strcmp(st.part[i].target, target))
            return &st.part[i];
    return NULL;
}
static Tape *find_tape(const char *dev, const char *barcode, int slot)
{
    for (int i = 0; i < st.ntape; i++)
        if (!strcmp(st.tape[i].device, dev) &&
            (empty(barcode) ? (slot > 0 && st.tape[i].slot == slot) : !strcmp(st.tape[i].barcode, barcode)))
            return &st.tape[i];
    return NULL;
}

/* comma lists */
static int in_list(const char *list, const char *item)
{
    size_t n = strlen(item);
    for (const char *p = list; *p;) {
        const char *e = strchr(p, ',');
        size_t len = e ? (size_t)(e - p) : strlen(p);
        if (len == n && !strncmp(p, item, n))
            return 1;
        if (!e)
            break;
        p = e + 1;
    }
    return 0;
}
static void list_add(char *list, const char *item)
{
    if (in_list(list, item))
        return;
    size_t n = strlen(list);
    snprintf(list + n, L - n, "%s%s", n ? "," : "", item);
}
static void list_del(char *list, const char *item)
{
    char out[L] = "", buf[L];
    cpl(buf, list);
    for (char *save = NULL, *t = strtok_r(buf, ",", &save); t; t = strtok_r(NULL, ",", &save))
        if (strcmp(t, item))
            list_add(out, t);
    cpl(list, out);
}
static int list_count(const char *list)
{
    int n = 0;
    for (const char *p = list; *p; p++)
        n += *p == ',';
    return *list ? n + 1 : 0;
}
static void list_join(char *list, const char *const *items, uint32_t count)
{
    list[0] = 0;
    for (uint32_t i = 0; items && i < count; i++)
        if (!empty(items[i]))
            list_add(list, items[i]);
}
/* a string array as the marshaller reads it: malloc'd array of malloc'd strings */
static NArray list_array(const char *list)
{
    NArray a = { 0, NULL };
    int n = list_count(list);
    if (!n)
        return a;
    char **v = malloc(sizeof(char *) * n), buf[L];
    cpl(buf, list);
    int i = 0;
    for (char *save = NULL, *t = strtok_r(buf, ",", &save); t && i < n; t = strtok_r(NULL, ",", &save))
        v[i++] = strdup(t);
    a.qty = i;
    a.ptr = v;
    return a;
}

static const char *target_of(const char *dev)
{
    for (int i = 0; i < st.ntgt; i++)
        if (in_list(st.tgt[i].devices, dev))
            return st.tgt[i].name;
    return NULL;
}
/* the high half is the service's own random number, so two services never hand out the same id */
static void new_id(char *out) { snprintf(out, S, "0x%08X%08llX", st.svc, (unsigned long long)++st.seq); }

static void fill_device(SwDevice *o, const Dev *d)
{
    const char *t = target_of(d->name);
    Tgt *tg = t ? find_tgt(t) : NULL;
    o->name = dup_(d->name);
    o->id = dup_(d->id);
    o->type = d->type;
    o->busType = 14; /* Virtual */
    o->serialId = dup_(d->id);
    o->header = dup_(d->name);
    o->mounted = 1;
    o->targetName = dup_(t);
    o->targetId = tg ? dup_(tg->id) : NULL;
    o->storage = dup_(d->storage);
    o->state = ST_ACTIVE;
    o->numaNode = -1;
}

static size_t device_size(int64_t type)
{
    return type == DEV_HA ? sizeof(SwHaDevice) : type == DEV_VTL ? sizeof(SwVtlDevice) : sizeof(SwImgDevice);
}

static int count_partners(const char *dev)
{
    int n = 0;
    for (int i = 0; i < st.npart; i++)
        n += !strcmp(st.part[i].device, dev);
    return n;
}

static void *make_device(const Dev *d)
{
    void *o = calloc(1, device_size(d->type));
    fill_device(o, d);
    if (d->type == DEV_IMAGE) {
        SwImgDevice *m = o;
        m->file = dup_(d->file);
        m->imgState = 1; /* Ready */
        m->sizeLow = (uint32_t)d->size;
        m->sizeHigh = (uint32_t)(d->size >> 32);
        m->logicalSector = m->physicalSector = d->sector;
        m->cacheMode = d->cacheMode;
        m->cacheSize = d->cacheSize;
    } else if (d->type == DEV_HA) {
        SwHaDevice *m = o;
        const Dev *s = find_dev(d->storage);
        m->haSerialId = dup_(empty(d->serial) ? d->id : d->serial);
        m->syncStatus = d->syncStatus;
        m->syncPercent = d->syncStatus == SYNC_SYNCHRONIZED ? 100 : 0;
        m->syncType = d->syncType;
        m->storageReady = 1;
        m->maintenanceMode = d->mnMode;
        m->syncTrafficShare = d->trafficShare;
        m->nodeType = d->nodeType;
        m->sizeLow = (uint32_t)(s ? s->size : 0);
        m->sizeHigh = (uint32_t)((s ? s->size : 0) >> 32);
        m->logicalSector = m->physicalSector = s ? s->sector : 512;
        m->partnersCount = count_partners(d->name);
        m->failoverType = d->failover;
        m->pathDirSyncJournal = dup_(d->journalPath);
        m->typeSyncStrategy = d->journalStrategy;
    } else if (d->type == DEV_VTL) {
        SwVtlDevice *m = o;
        int inSlots = 0, onShelf = 0, j = 0, k = 0;
        for (int i = 0; i < st.ntape; i++)
            if (!strcmp(st.tape[i].device, d->name))
                st.tape[i].slot > 0 ? inSlots++ : onShelf++;
        SwTapeInfo *ti = inSlots ? calloc(inSlots, sizeof *ti) : NULL;
        SwOfflineShelf *os = onShelf ? calloc(onShelf, sizeof *os) : NULL;
        for (int i = 0; i < st.ntape; i++) {
            const Tape *t = &st.tape[i];
            if (strcmp(t->device, d->name))
                continue;
            char type[32], size[64], loc[64], path[L + S];
            snprintf(type, sizeof type, "LTO%lld", (long long)t->type);
            snprintf(size, sizeof size, "%llu MB", (unsigned long long)t->sizeMb);
            snprintf(path, sizeof path, "%s/%s.tape", d->file, t->barcode);
            if (t->slot > 0) {
                snprintf(loc, sizeof loc, "Slot %d", t->slot);
                ti[j] = (SwTapeInfo){ .location = strdup(loc), .barcode = strdup(t->barcode), .type = strdup(type),
                    .used = strdup("0 MB"), .size = strdup(size), .dedupRatio = strdup("1.0"), .removable = 1,
                    .writeProtected = (uint8_t)t->wp, .path = strdup(path) };
                j++;
            } else {
                os[k] = (SwOfflineShelf){ .barcode = strdup(t->barcode),
                    .state = SHELF_LOCAL | (t->wp ? SHELF_READONLY_PROTECTED : 0), .type = strdup(type),
                    .size = strdup(size), .used = strdup("0 MB"), .path = strdup(path) };
                k++;
            }
        }
        m->tapespath = dup_(d->file);
        m->driveType = d->driveType;
        m->slotsdrive = d->slotsDrive;
        m->slotsimpexp = d->slotsImpExp;
        m->slotsstorage = d->slotsStorage;
        m->slotsavailable = m->tapesfree = d->slotsStorage - inSlots;
        m->tapesinfo = (NArray){ (uint32_t)inSlots, ti };
        m->offlineshelf = (NArray){ (uint32_t)onShelf, os };
    }
    return o;
}

/* ---- errors ---- */
EXPORT const char *SwGetLastErrorMessage(void) { return strdup(lastMsg); }
EXPORT const char *SwGetLastErrorMessageExtended(void) { return strdup(lastExt); }

/* ---- connection ---- */
EXPORT int32_t SwConnect(const char *addr, const char *login, const char *password, uint32_t tSend, uint32_t tRecv,
    void **handle)
{
    (void)password; (void)tSend; (void)tRecv;
    *handle = NULL;
    if (empty(addr))
        return fail("SwConnect: no address given.", "Unable to connect to the service");
    if (empty(login))
        return fail("SwConnect: no login given.", "Authentication failed");
    Conn *c = calloc(1, sizeof *c);
    cp(c->addr, addr);
    *handle = c;
    return 0;
}
EXPORT int32_t SwCloseHandle(void *handle)
{
    free(handle);
    return 0;
}

/* ---- node ---- */
EXPORT int32_t SwGetHostName(void *h, char **hostname)
{
    BEGIN(h)
    char name[S] = "";
    gethostname(name, sizeof name - 1);
    *hostname = strdup(name);
    END
}
static void fill_banner(SwBanner *b)
{
    struct utsname u;
    uname(&u);
    b->descr = strdup("Storage service stand-in (stubs/swapi)");
    b->version = strdup("1.0");
    b->build = strdup("1");
    b->type = strdup("stand-in");
    b->platform = strdup(u.sysname);
}
EXPORT int32_t SwGetVersionInfo(void *h, SwBanner **info)
{
    BEGIN(h)
    *info = calloc(1, sizeof **info);
    fill_banner(*info);
    END
}
EXPORT int32_t SwGetStoragePool(void *h, char **path)
{
    BEGIN(h)
    *path = strdup(st.pool);
    END
}
EXPORT int32_t SwSetStoragePool(void *h, const char *path)
{
    BEGIN(h)
    struct stat sb;
    if (empty(path) || stat(path, &sb) || !S_ISDIR(sb.st_mode))
        FAIL("SwSetStoragePool: the folder does not exist.", "The system cannot find the path specified: %s", path ? path : "");
    cpl(st.pool, path);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwGetSystemInfo(void *h, SwSystemInfo **info)
{
    BEGIN(h)
    struct utsname u;
    struct sysinfo si;
    uname(&u);
    sysinfo(&si);
    SwSystemInfo *o = *info = calloc(1, sizeof *o);
    o->arch = strdup(u.machine);
    o->cpuCount = (uint16_t)sysconf(_SC_NPROCESSORS_ONLN);
    sscanf(u.release, "%hu.%hu", &o->osVersionMaj, &o->osVersionMin);
    o->servicePack = strdup(u.version);
    o->ramTotal = (uint64_t)si.totalram * si.mem_unit;
    o->ramAvailMB = (uint64_t)si.freeram * si.mem_unit / (1024 * 1024);
    o->time = (uint64_t)time(NULL);
    END
}
EXPORT int32_t SwGetNetInterfaces(void *h, NArray **itfs)
{
    BEGIN(h)
    struct ifaddrs *ifa = NULL;
    getifaddrs(&ifa);
    int n = 0;
    for (struct ifaddrs *p = ifa; p; p = p->ifa_next)
        n += p->ifa_addr && p->ifa_addr->sa_family == AF_INET;
    SwNetInterface *v = n ? calloc(n, sizeof *v) : NULL;
    int i = 0;
    for (struct ifaddrs *p = ifa; p; p = p->ifa_next) {
        if (!p->ifa_addr || p->ifa_addr->sa_family != AF_INET || i >= n)
            continue;
        char ip[INET_ADDRSTRLEN] = "", mask[INET_ADDRSTRLEN] = "", mac[32] = "";
        inet_ntop(AF_INET, &((struct sockaddr_in *)p->ifa_addr)->sin_addr, ip, sizeof ip);
        if (p->ifa_netmask)
            inet_ntop(AF_INET, &((struct sockaddr_in *)p->ifa_netmask)->sin_addr, mask, sizeof mask);
        for (struct ifaddrs *q = ifa; q; q = q->ifa_next)
            if (q->ifa_addr && q->ifa_addr->sa_family == AF_PACKET && !strcmp(q->ifa_name, p->ifa_name)) {
                unsigned char *a = ((struct sockaddr_ll *)q->ifa_addr)->sll_addr;
                snprintf(mac, sizeof mac, "%02X-%02X-%02X-%02X-%02X-%02X", a[0], a[1], a[2], a[3], a[4], a[5]);
            }
        v[i++] = (SwNetInterface){ .ip = strdup(ip), .mask = strdup(mask), .port = 3260, .mac = strdup(mac) };
    }
    if (ifa)
        freeifaddrs(ifa);
    *itfs = calloc(1, sizeof **itfs);
    **itfs = (NArray){ (uint32_t)i, v };
    END
}

/* ---- licence: none is installed and every file is refused ---- */
EXPORT int32_t SwGetLicenseInfo(void *h, SwLicenseInfo **license)
{
    BEGIN(h)
    SwLicenseInfo *o = *license = calloc(1, sizeof *o);
    char mid[S] = "";
    FILE *fp = fopen("/etc/machine-id", "r");
    if (fp) {
        if (fgets(mid, sizeof mid, fp))
            mid[strcspn(mid, "\n")] = 0;
        fclose(fp);
    }
    fill_banner(&o->serviceInfo);
    o->valid = 0;
    o->machineId = strdup(mid);
    o->flagsText = strdup("");
    END
}
static int refuse_file(const char *path, const char *call)
{
    char ext[L];
    snprintf(ext, sizeof ext, "%s: %s", call, path ? path : "");
    if (empty(path) || access(path, R_OK))
        return fail(ext, "The license file was not found");
    return fail(ext, "The license file is not valid");
}
EXPORT int32_t SwSetLicense(void *h, const char *path)
{
    BEGIN(h)
    rc_ = refuse_file(path, "SwSetLicense");
    END
}
EXPORT int32_t SwCheckLicense(void *h, const char *path)
{
    BEGIN(h)
    rc_ = refuse_file(path, "SwCheckLicense");
    END
}
EXPORT int32_t SwRemoveLicense(void *h)
{
    BEGIN(h)
    rc_ = fail("SwRemoveLicense: nothing to remove.", "No license is installed");
    END
}

/* ---- ACL ---- */
EXPORT int32_t SwAddAclRecord(void *h, const char *name, const char **sources, uint32_t nSrc, const char **dests,
    uint32_t nDst, int64_t scope, int64_t action, int32_t position, const char **targets, uint32_t nTgt)
{
    (void)position;
    BEGIN(h)
    if (st.nacl >= MAXN)
        FAIL("SwAddAclRecord", "Too many ACL records");
    Acl *a = &st.acl[st.nacl++];
    memset(a, 0, sizeof *a);
    snprintf(a->id, S, "acl%llu", (unsigned long long)++st.seq);
    cp(a->name, name);
    list_join(a->sources, sources, nSrc);
    list_join(a->dests, dests, nDst);
    list_join(a->targets, targets, nTgt);
    a->scope = scope;
    a->action = action;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveAclRecord(void *h, const char *id, int64_t scope)
{
    BEGIN(h)
    int i;
    for (i = 0; i < st.nacl; i++)
        if (!strcmp(st.acl[i].id, id ? id : "") && st.acl[i].scope == scope)
            break;
    if (i == st.nacl)
        FAIL("SwRemoveAclRecord", "ACL record '%s' not found", id ? id : "");
    st.acl[i] = st.acl[--st.nacl];
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwGetACLRecords(void *h, int64_t scope, NArray **records)
{
    BEGIN(h)
    int n = 0;
    for (int i = 0; i < st.nacl; i++)
        n += st.acl[i].scope == scope;
    /* the iSCSI scope (1) reads the longer record with targets, the management scope the shorter */
    size_t sz = scope == 1 ? sizeof(SwAclRuleIscsi) : offsetof(SwAclRuleIscsi, targets);
    char *v = n ? calloc(n, sz) : NULL;
    int j = 0;
    for (int i = 0; i < st.nacl; i++) {
        Acl *a = &st.acl[i];
        if (a->scope != scope)
            continue;
        SwAclRuleIscsi r = { .id = strdup(a->id), .name = strdup(a->name), .sources = list_array(a->sources),
            .destinations = list_array(a->dests), .action = a->action };
        if (scope == 1)
            r.targets = list_array(a->targets);
        memcpy(v + sz * j++, &r, sz);
    }
    *records = calloc(1, sizeof **records);
    **records = (NArray){ (uint32_t)n, v };
    END
}

/* ---- devices and targets ---- */
EXPORT int32_t SwGetDevices(void *h, NArray **devices)
{
    BEGIN(h)
    void **v = st.ndev ? calloc(st.ndev, sizeof(void *)) : NULL;
    for (int i = 0; i < st.ndev; i++)
        v[i] = make_device(&st.dev[i]);
    *devices = calloc(1, sizeof **devices);
    **devices = (NArray){ (uint32_t)st.ndev, v };
    END
}
static void fill_target(SwTarget *o, const Tgt *t)
{
    o->name = strdup(t->name);
    o->id = strdup(t->id);
    o->alias = strdup(t->alias);
    o->numaNode = -1;
    o->devices = list_array(t->devices);
    o->luns = strdup("0");
}
EXPORT int32_t SwGetTargets(void *h, NArray **targets)
{
    BEGIN(h)
    SwTarget *v = st.ntgt ? calloc(st.ntgt, sizeof *v) : NULL;
    for (int i = 0; i < st.ntgt; i++)
        fill_target(&v[i], &st.tgt[i]);
    *targets = calloc(1, sizeof **targets);
    **targets = (NArray){ (uint32_t)st.ntgt, v };
    END
}
static Dev *add_dev(const char *name, const char *prefix, int64_t type)
{
    if (st.ndev >= MAXN)
        return NULL;
    Dev *d = &st.dev[st.ndev++];
    memset(d, 0, sizeof *d);
    new_id(d->id);
    if (empty(name))
        snprintf(d->name, S, "%s%llu", prefix, (unsigned long long)st.seq);
    else
        cp(d->name, name);
    d->type = type;
    return d;
}
EXPORT int32_t SwCreateImageFileDevice(void *h, uint64_t size, const char *name, const char *location, int64_t sector,
    int64_t cacheMode, uint64_t cacheSize, const char *cache2, SwImgDevice **device)
{
    (void)cache2;
    BEGIN(h)
    if (!size)
        FAIL("SwCreateImageFileDevice: size is 0.", "Invalid device size");
    if (find_dev(name))
        FAIL("SwCreateImageFileDevice", "Device '%s' already exists", name);
    Dev *d = add_dev(name, "imagefile", DEV_IMAGE);
    if (!d)
        FAIL("SwCreateImageFileDevice", "Too many devices");
    d->size = size;
    d->sector = sector ? sector : 512;
    d->cacheMode = cacheMode;
    d->cacheSize = cacheSize;
    snprintf(d->file, L, "%s/%s.img", empty(location) ? st.pool : location, d->name);
    *device = make_device(d);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwCreateTarget(void *h, const char *alias, const char *iqn, SwTarget **target)
{
    BEGIN(h)
    if (empty(alias))
        FAIL("SwCreateTarget: no alias given.", "Invalid target alias");
    char name[S], host[64] = "";
    gethostname(host, sizeof host - 1);
    if (empty(iqn)) {
        snprintf(name, S, "iqn.2026-01.local.swapi:%s-%s", host, alias);
        for (char *p = name; *p; p++)
            *p = (*p >= 'A' && *p <= 'Z') ? *p + 32 : (*p == ' ' || *p == '_') ? '-' : *p;
    } else
        cp(name, iqn);
    if (find_tgt(name) || find_tgt(alias))
        FAIL("SwCreateTarget", "Target '%s' already exists", alias);
    if (st.ntgt >= MAXN)
        FAIL("SwCreateTarget", "Too many targets");
    Tgt *t = &st.tgt[st.ntgt++];
    memset(t, 0, sizeof *t);
    cp(t->name, name);
    cp(t->alias, alias);
    new_id(t->id);
    *target = calloc(1, sizeof **target);
    fill_target(*target, t);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveTarget(void *h, const char *name, BOOL32 force)
{
    BEGIN(h)
    Tgt *t = find_tgt(name);
    if (!t)
        FAIL("SwRemoveTarget", "Target '%s' not found", name ? name : "");
    if (*t->devices && !force)
        FAIL("SwRemoveTarget", "Target '%s' has devices attached", t->name);
    *t = st.tgt[--st.ntgt];
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwTargetAttachDevice(void *h, const char *target, const char *device)
{
    BEGIN(h)
    Tgt *t = find_tgt(target);
    Dev *d = find_dev(device);
    if (!t || !d)
        FAIL("SwTargetAttachDevice", "%s '%s' not found", t ? "Device" : "Target", t ? device : target);
    if (target_of(d->name))
        FAIL("SwTargetAttachDevice", "Device '%s' is already attached to a target", d->name);
    list_add(t->devices, d->name);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwTargetDetachDevice(void *h, const char *target, const char *device)
{
    BEGIN(h)
    Tgt *t = find_tgt(target);
    Dev *d = find_dev(device);
    if (!t || !d || !in_list(t->devices, d->name))
        FAIL("SwTargetDetachDevice", "Device '%s' is not attached to target '%s'", device ? device : "", target ? target : "");
    list_del(t->devices, d->name);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveDevice(void *h, const char *name, BOOL32 removeData, BOOL32 force)
{
    (void)removeData;
    BEGIN(h)
    Dev *d = find_dev(name);
    if (!d)
        FAIL("SwRemoveDevice", "Device '%s' not found", name ? name : "");
    for (int i = 0; i < st.ndev; i++)
        if (st.dev[i].type == DEV_HA && !strcmp(st.dev[i].storage, d->name))
            FAIL("SwRemoveDevice", "Device '%s' is the storage of HA device '%s'", d->name, st.dev[i].name);
    if (target_of(d->name) && !force)
        FAIL("SwRemoveDevice", "Device '%s' is attached to target '%s'", d->name, target_of(d->name));
    for (int i = 0; i < st.ntgt; i++)
        list_del(st.tgt[i].devices, d->name);
    for (int i = st.npart - 1; i >= 0; i--)
        if (!strcmp(st.part[i].device, d->name))
            st.part[i] = st.part[--st.npart];
    for (int i = st.ntape - 1; i >= 0; i--)
        if (!strcmp(st.tape[i].device, d->name))
            st.tape[i] = st.tape[--st.ntape];
    *d = st.dev[--st.ndev];
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwResizeDevice(void *h, const char *name, uint64_t newSize)
{
    BEGIN(h)
    Dev *d = find_dev(name);
    if (d && d->type == DEV_HA)
        d = find_dev(d->storage);
    if (!d || d->type != DEV_IMAGE)
        FAIL("SwResizeDevice", "Device '%s' not found", name ? name : "");
    if (newSize < d->size)
        FAIL("SwResizeDevice: the new size is smaller than the current one.", "Device size can only grow");
    d->size = newSize;
    dirty_ = 1;
out_:
    END
}

/* ---- HA ---- */
/* channels text: "ip:port:sync;ip:port:hb" */
static void put_channel(Partner *p, const char *ip, uint16_t port, int64_t type)
{
    char item[S];
    snprintf(item, S, "%s:%u", ip, port);
    char *list = type == CH_SYNC ? p->sync : p->hb;
    if (in_list(list, item))
        return;
    size_t n = strlen(list);
    snprintf(list + n, L - n, "%s%s", n ? "," : "", item);
}
static void parse_channels(Partner *p, const char *text)
{
    char buf[L];
    cpl(buf, text);
    for (char *s1 = NULL, *e = strtok_r(buf, ";", &s1); e; e = strtok_r(NULL, ";", &s1)) {
        char ip[S] = "", kind[16] = "";
        unsigned port = 0;
        if (sscanf(e, "%255[^:]:%u:%15s", ip, &port, kind) == 3)
            put_channel(p, ip, (uint16_t)port, strcmp(kind, "sync") ? CH_HEARTBEAT : CH_SYNC);
    }
}
static NArray channel_array(const char *list)
{
    NArray a = { 0, NULL };
    int n = list_count(list);
    if (!n)
        return a;
    SwHaChannelInfo *v = calloc(n, sizeof *v);
    char buf[L];
    cpl(buf, list);
    int i = 0;
    for (char *s1 = NULL, *e = strtok_r(buf, ",", &s1); e && i < n; e = strtok_r(NULL, ",", &s1)) {
        int b[4] = { 0 };
        unsigned port = 0;
        sscanf(e, "%d.%d.%d.%d:%u", &b[0], &b[1], &b[2], &b[3], &port);
        v[i++] = (SwHaChannelInfo){ (int16_t)b[0], (int16_t)b[1], (int16_t)b[2], (int16_t)b[3], (uint16_t)port, 1 };
    }
    a.qty = i;
    a.ptr = v;
    return a;
}
static const char *channels_for(const SwChannelsHaPartner *ch, uint32_t n, const char *target)
{
    for (uint32_t i = 0; ch && i < n; i++)
        if (ch[i].iqn && target && !strcmp(ch[i].iqn, target))
            return ch[i].channels;
    return NULL;
}
static int add_partner(Dev *d, const SwHaPartnerParams *pp, const SwChannelsHaPartner *ch, uint32_t nch,
    const SwHaSettingsSyncJournal *j)
{
    if (empty(pp->target))
        return fail("The partner's target is not given.", "Invalid HA partner parameters");
    if (find_part(d->name, pp->target))
        return fail("AddHaPartner", "Partner '%s' already exists", pp->target);
    if (count_partners(d->name) >= 2)
        return fail("AddHaPartner: an HA device has at most 3 nodes.", "Too many HA partners");
    if (st.npart >= MAXN)
        return fail("AddHaPartner", "Too many HA partners");
    Partner *p = &st.part[st.npart++];
    memset(p, 0, sizeof *p);
    cp(p->device, d->name);
    cp(p->target, pp->target);
    cp(p->addr, pp->addr);
    cp(p->storage, pp->storage);
    p->type = pp->type;
    p->priority = count_partners(d->name);
    p->syncStatus = SYNC_NOTSYNCHRONIZED;
    p->journalType = j->typeJournal;
    cpl(p->journalPath, pp->pathDirSyncJournal);
    parse_channels(p, channels_for(ch, nch, pp->target));
    return 0;
}
static void fill_partner(SwHaPartner *o, const Partner *p)
{
    o->target = strdup(p->target);
    o->priority = p->priority;
    o->type = p->type;
    o->storageType = strdup(p->storage);
    o->syncChannels = channel_array(p->sync);
    o->hbChannels = channel_array(p->hb);
    o->syncChannel = o->syncChannels.qty > 0;
    o->hbChannel = o->hbChannels.qty > 0;
    o->syncStatus = p->syncStatus;
    o->syncPercent = p->syncStatus == SYNC_SYNCHRONIZED ? 100 : 0;
    o->typeSyncJournal = p->journalType;
    o->pathSyncJournal = strdup(p->journalPath);
}
static Dev *ha_dev(const char *name)
{
    Dev *d = find_dev(name);
    return d && d->type == DEV_HA ? d : NULL;
}
/* An HA pair shows one serial: the HA device on the partner's target, read from the partner's state, gives its own. */
static void partner_serial(const SwHaPartnerParams *p, char *out)
{
    Conn c;
    char path[L], devices[L] = "";
    static char line[8 * L];
    char *f[32];
    cp(c.addr, p->addr);
    state_path(&c, path);
    FILE *fp = fopen(path, "r");
    if (!fp)
        return;
    for (int pass = 0; pass < 2; pass++, rewind(fp))
        while (fgets(line, sizeof line, fp)) {
            line[strcspn(line, "\n")] = 0;
            int n = split(line, f, 32);
            if (!pass && !strcmp(f[0], "T") && n >= 5 && p->target && !strcmp(f[1], p->target))
                cpl(devices, f[4]);
            else if (pass && !strcmp(f[0], "D") && n >= 25 && I64(f[3]) == DEV_HA && in_list(devices, f[1]))
                cp(out, strcmp(f[24], "-") ? f[24] : f[2]);
        }
    fclose(fp);
}

EXPORT int32_t SwCreateHaDevice(void *h, const char *storage, const char *name, const char *target, int64_t type,
    int64_t failover, const SwChannelsHaPartner *channels, uint32_t nch, SwHaSettingsSyncJournal journal,
    const SwHaPartnerParams *params, uint32_t count, int64_t syncType, const char *syncSource,
    SwProgressProc callback, SwHaDevice **device)
{
    (void)syncSource;
    BEGIN(h)
    Dev *s = find_dev(storage);
    if (!s || s->type != DEV_IMAGE)
        FAIL("SwCreateHaDevice", "Storage device '%s' not found", storage ? storage : "");
    if (find_dev(name))
        FAIL("SwCreateHaDevice", "Device '%s' already exists", name);
    if (target_of(s->name))
        FAIL("SwCreateHaDevice", "Device '%s' is attached to a target", s->name);
    Tgt *t = target ? find_tgt(target) : NULL;
    if (!empty(target) && !t)
        FAIL("SwCreateHaDevice", "Target '%s' not found", target);
    Dev *d = add_dev(name, "HAImage", DEV_HA);
    if (!d)
        FAIL("SwCreateHaDevice", "Too many devices");
    cp(d->storage, s->name);
    d->nodeType = type;
    d->failover = failover;
    d->syncType = syncType;
    d->syncStatus = count ? SYNC_NOTSYNCHRONIZED : SYNC_SYNCHRONIZED;
    d->trafficShare = 50;
    d->journalType = journal.typeJournal;
    d->journalStrategy = journal.typeStrategy;
    cpl(d->journalPath, journal.pathDir);
    if (count)
        partner_serial(&params[0], d->serial);
    for (uint32_t i = 0; i < count; i++)
        if ((rc_ = add_partner(d, &params[i], channels, nch, &journal)))
            goto out_;
    if (t)
        list_add(t->devices, d->name);
    if (callback)
        callback(100, "Completed");
    *device = make_device(d);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwAddHaPartner(void *h, const char *device, const SwChannelsHaPartner *channels, uint32_t nch,
    SwHaSettingsSyncJournal journal, SwHaPartnerParams params, SwHaPartner **partner)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwAddHaPartner", "HA device '%s' not found", device ? device : "");
    if ((rc_ = add_partner(d, &params, channels, nch, &journal)))
        goto out_;
    d->syncStatus = SYNC_NOTSYNCHRONIZED;
    *partner = calloc(1, sizeof **partner);
    fill_partner(*partner, find_part(d->name, params.target));
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveHaPartners(void *h, const char *device, const char **targets, uint32_t count, BOOL32 removeData)
{
    (void)removeData;
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwRemoveHaPartners", "HA device '%s' not found", device ? device : "");
    for (uint32_t i = 0; i < count; i++)
        if (!find_part(d->name, targets[i] ? targets[i] : ""))
            FAIL("SwRemoveHaPartners", "Partner '%s' not found", targets[i] ? targets[i] : "");
    for (uint32_t i = 0; i < count; i++) {
        Partner *p = find_part(d->name, targets[i]);
        *p = st.part[--st.npart];
    }
    if (!count_partners(d->name))
        d->syncStatus = SYNC_SYNCHRONIZED;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwGetHaPartners(void *h, const char *device, NArray **partners)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwGetHaPartners", "HA device '%s' not found", device ? device : "");
    int n = count_partners(d->name), j = 0;
    SwHaPartner *v = n ? calloc(n, sizeof *v) : NULL;
    for (int i = 0; i < st.npart; i++)
        if (!strcmp(st.part[i].device, d->name))
            fill_partner(&v[j++], &st.part[i]);
    *partners = calloc(1, sizeof **partners);
    **partners = (NArray){ (uint32_t)n, v };
out_:
    END
}
EXPORT int32_t SwAddHaPartnerChannel(void *h, const char *device, const char *iqn, const char *ip, uint16_t port,
    int64_t type, uint64_t priority)
{
    (void)priority;
    BEGIN(h)
    Dev *d = ha_dev(device);
    Partner *p = d ? find_part(d->name, iqn ? iqn : "") : NULL;
    if (!p)
        FAIL("SwAddHaPartnerChannel", "HA partner '%s' not found", iqn ? iqn : "");
    if (empty(ip))
        FAIL("SwAddHaPartnerChannel: no address given.", "Invalid channel address");
    char item[S];
    snprintf(item, S, "%s:%u", ip, port);
    if (in_list(type == CH_SYNC ? p->sync : p->hb, item))
        FAIL("SwAddHaPartnerChannel", "Channel %s already exists", item);
    put_channel(p, ip, port, type);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveHaPartnerChannel(void *h, const char *device, const char *iqn, const char *ip, uint16_t port,
    int64_t type)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    Partner *p = d ? find_part(d->name, iqn ? iqn : "") : NULL;
    if (!p)
        FAIL("SwRemoveHaPartnerChannel", "HA partner '%s' not found", iqn ? iqn : "");
    char item[S], *list = type == CH_SYNC ? p->sync : p->hb;
    snprintf(item, S, "%s:%u", ip ? ip : "", port);
    if (!in_list(list, item))
        FAIL("SwRemoveHaPartnerChannel", "Channel %s not found", item);
    list_del(list, item);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwSyncHaDevice(void *h, const char *device, int64_t type, const char *source)
{
    (void)source;
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwSyncHaDevice", "HA device '%s' not found", device ? device : "");
    if (!count_partners(d->name))
        FAIL("SwSyncHaDevice: the device has no partners.", "Nothing to synchronize");
    /* there is no data to move: a started synchronization completes at once */
    d->syncType = type;
    d->syncStatus = type == HASYNC_STOP ? SYNC_NOTSYNCHRONIZED : SYNC_SYNCHRONIZED;
    for (int i = 0; i < st.npart; i++)
        if (!strcmp(st.part[i].device, d->name))
            st.part[i].syncStatus = d->syncStatus;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwMarkSynchronized(void *h, const char *device)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwMarkSynchronized", "HA device '%s' not found", device ? device : "");
    d->syncStatus = SYNC_SYNCHRONIZED;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwSetSyncPriority(void *h, const char *device, uint32_t share)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwSetSyncPriority", "HA device '%s' not found", device ? device : "");
    if (share > 100)
        FAIL("SwSetSyncPriority: the share is a percentage.", "Invalid synchronization priority %u", share);
    d->trafficShare = share;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwSwitchMaintenanceMode(void *h, const char *device, BOOL32 on, BOOL32 force, uint64_t *idCmd)
{
    (void)force;
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwSwitchMaintenanceMode", "HA device '%s' not found", device ? device : "");
    d->mnMode = on ? MN_ON : MN_OFF;
    *idCmd = ++st.seq;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwIsCompletedSwitchMaintenanceMode(void *h, const char *device, uint64_t idCmd, BOOL32 *completed)
{
    BEGIN(h)
    if (!ha_dev(device))
        FAIL("SwIsCompletedSwitchMaintenanceMode", "HA device '%s' not found", device ? device : "");
    if (!idCmd || idCmd > st.seq)
        FAIL("SwIsCompletedSwitchMaintenanceMode", "Unknown command %llu", (unsigned long long)idCmd);
    *completed = 1;
out_:
    END
}
EXPORT int32_t SwModifySettingsSyncJournal(void *h, const char *device, int64_t typeJournal, int64_t typeStrategy,
    const char **paths, uint32_t count)
{
    BEGIN(h)
    Dev *d = ha_dev(device);
    if (!d)
        FAIL("SwModifySettingsSyncJournal", "HA device '%s' not found", device ? device : "");
    if (typeJournal == 2 && (!count || empty(paths[0])))
        FAIL("SwModifySettingsSyncJournal: a file journal needs a folder.", "Invalid synchronization journal path");
    d->journalType = typeJournal;
    d->journalStrategy = typeStrategy;
    cpl(d->journalPath, count ? paths[0] : "");
    dirty_ = 1;
out_:
    END
}

/* ---- VTL ---- */
typedef struct { const char *name; int32_t drives, slots, impexp, driveType; } Pattern;
static const Pattern patterns[] = { { "Generic LTO5 library", 1, 24, 4, 5 }, { "Generic LTO7 library", 2, 48, 8, 7 },
    { "Generic LTO8 library", 4, 96, 8, 8 } };
#define NPATTERNS (int)(sizeof patterns / sizeof patterns[0])

EXPORT int32_t SwListVtlPatterns(void *h, SwVtlPatterns **out)
{
    BEGIN(h)
    char **v = calloc(NPATTERNS, sizeof(char *));
    for (int i = 0; i < NPATTERNS; i++)
        v[i] = strdup(patterns[i].name);
    *out = calloc(1, sizeof **out);
    (*out)->patterns = (NArray){ NPATTERNS, v };
    END
}
static int free_slot(const Dev *d)
{
    for (int s = 1; s <= d->slotsStorage; s++)
        if (!find_tape(d->name, NULL, s))
            return s;
    return 0;
}
static Dev *vtl_dev(const char *name)
{
    Dev *d = find_dev(name);
    return d && d->type == DEV_VTL ? d : NULL;
}
static int add_tape(Dev *d, const char *barcode, int64_t type, uint64_t sizeMb)
{
    char bc[S];
    if (empty(barcode))
        snprintf(bc, S, "SW%04lluL%lld", (unsigned long long)(++st.seq % 10000), (long long)(type ? type : d->driveType));
    else
        cp(bc, barcode);
    for (int i = 0; i < st.ntape; i++)
        if (!strcmp(st.tape[i].barcode, bc))
            return fail("CreateVtlTape", "Tape '%s' already exists", bc);
    if (st.ntape >= MAXN * 4)
        return fail("CreateVtlTape", "Too many tapes");
    Tape *t = &st.tape[st.ntape++];
    memset(t, 0, sizeof *t);
    cp(t->device, d->name);
    cp(t->barcode, bc);
    t->type = type ? type : d->driveType;
    t->sizeMb = sizeMb;
    t->slot = free_slot(d);
    return 0;
}
EXPORT int32_t SwCreateVtlDevice(void *h, const char *pattern, const char *name, const char *location, BOOL32 fillSlots,
    SwVtlDevice **device)
{
    BEGIN(h)
    const Pattern *p = NULL;
    for (int i = 0; i < NPATTERNS; i++)
        if (pattern && !strcmp(patterns[i].name, pattern))
            p = &patterns[i];
    if (!p)
        FAIL("SwCreateVtlDevice", "Unknown VTL pattern '%s'", pattern ? pattern : "");
    if (find_dev(name))
        FAIL("SwCreateVtlDevice", "Device '%s' already exists", name);
    Dev *d = add_dev(name, "VTL", DEV_VTL);
    if (!d)
        FAIL("SwCreateVtlDevice", "Too many devices");
    cp(d->pattern, p->name);
    d->slotsDrive = p->drives;
    d->slotsStorage = p->slots;
    d->slotsImpExp = p->impexp;
    d->driveType = p->driveType;
    snprintf(d->file, L, "%s/%s", empty(location) ? st.pool : location, d->name);
    for (int i = 0; fillSlots && i < p->slots; i++)
        if ((rc_ = add_tape(d, NULL, 0, 100 * 1024)))
            goto out_;
    *device = make_device(d);
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwCreateVtlTape(void *h, const char *device, int64_t type, const char *barcode, const char *location,
    int32_t count, uint64_t sizeMb, uint64_t dataFileMax, BOOL32 dedup)
{
    (void)location; (void)dataFileMax; (void)dedup;
    BEGIN(h)
    Dev *d = vtl_dev(device);
    if (!d)
        FAIL("SwCreateVtlTape", "VTL device '%s' not found", device ? device : "");
    if (count < 1 || !sizeMb)
        FAIL("SwCreateVtlTape", "Invalid tape count or size");
    for (int i = 0; i < count; i++)
        if ((rc_ = add_tape(d, count == 1 ? barcode : NULL, type, sizeMb)))
            goto out_;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwRemoveVtlTape(void *h, const char *device, const char *barcode, int32_t slot)
{
    BEGIN(h)
    Dev *d = vtl_dev(device);
    Tape *t = d ? find_tape(d->name, barcode, slot) : NULL;
    if (!t || t->slot <= 0)
        FAIL("SwRemoveVtlTape", "Tape '%s' is not in the library", barcode ? barcode : "");
    t->slot = 0; /* to the offline shelf */
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwInsertVtlTape(void *h, const char *device, const char *barcode, int32_t slot, const char *path)
{
    (void)path;
    BEGIN(h)
    Dev *d = vtl_dev(device);
    Tape *t = d ? find_tape(d->name, barcode, 0) : NULL;
    if (!t || t->slot > 0)
        FAIL("SwInsertVtlTape", "Tape '%s' is not on the shelf", barcode ? barcode : "");
    int s = slot > 0 ? slot : free_slot(d);
    if (s <= 0 || s > d->slotsStorage)
        FAIL("SwInsertVtlTape", "No free slot");
    if (find_tape(d->name, NULL, s))
        FAIL("SwInsertVtlTape", "Slot %d is not empty", s);
    t->slot = s;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwDeleteVtlTape(void *h, const char *device, const char *barcode, BOOL32 deleteFiles, BOOL32 forget,
    BOOL32 fromCloud)
{
    (void)deleteFiles; (void)forget; (void)fromCloud;
    BEGIN(h)
    Dev *d = vtl_dev(device);
    Tape *t = d && !empty(barcode) ? find_tape(d->name, barcode, 0) : NULL;
    if (!t)
        FAIL("SwDeleteVtlTape", "Tape '%s' not found", barcode ? barcode : "");
    *t = st.tape[--st.ntape];
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwWriteProtectVtlTape(void *h, const char *device, const char *barcode, BOOL32 protect)
{
    BEGIN(h)
    Dev *d = vtl_dev(device);
    Tape *t = d && !empty(barcode) ? find_tape(d->name, barcode, 0) : NULL;
    if (!t)
        FAIL("SwWriteProtectVtlTape", "Tape '%s' not found", barcode ? barcode : "");
    t->wp = protect ? 1 : 0;
    dirty_ = 1;
out_:
    END
}
EXPORT int32_t SwListVtlSlots(void *h, const char *device, SwListSlotsInfo **slots)
{
    BEGIN(h)
    Dev *d = vtl_dev(device);
    if (!d)
        FAIL("SwListVtlSlots", "VTL device '%s' not found", device ? device : "");
    int n = d->slotsDrive + d->slotsStorage + d->slotsImpExp, k = 0;
    SwSlotsInfoItem *v = calloc(n ? n : 1, sizeof *v);
    char nm[64];
    for (int i = 1; i <= d->slotsDrive; i++, k++) {
        snprintf(nm, sizeof nm, "Drive %d", i);
        v[k] = (SwSlotsInfoItem){ 2000 + i, SLOT_DRIVE, strdup(""), strdup(nm) };
    }
    for (int i = 1; i <= d->slotsStorage; i++, k++) {
        Tape *t = find_tape(d->name, NULL, i);
        snprintf(nm, sizeof nm, "Slot %d", i);
        v[k] = (SwSlotsInfoItem){ i, SLOT_STORAGE, strdup(t ? t->barcode : ""), strdup(nm) };
    }
    for (int i = 1; i <= d->slotsImpExp; i++, k++) {
        snprintf(nm, sizeof nm, "Import/Export %d", i);
        v[k] = (SwSlotsInfoItem){ 1000 + i, SLOT_IMPEXP, strdup(""), strdup(nm) };
    }
    *slots = calloc(1, sizeof **slots);
    (*slots)->count = n;
    (*slots)->slots = (NArray){ (uint32_t)n, v };
out_:
    END
}
