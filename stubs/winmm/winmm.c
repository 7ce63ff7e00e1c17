/*
 * Stand-in for winmm.dll, the Windows audio device API, as NAudio 1.10.0 (WaveIn, WaveOut) and
 * MixerControl (002) call it. Built by build.sh into bin/libwinmm.so; Mono finds it for
 * DllImport("winmm.dll").
 *
 * One input, one output and one mixer, no sound hardware:
 *  - waveOut plays each written buffer for as long as its bytes last at the format's byte rate,
 *    then marks it done (WHDR_DONE) and reports MM_WOM_DONE;
 *  - waveIn fills each added buffer, at the format's byte rate, with a sawtooth of 16-bit samples
 *    (1, 2, ... 1000, 1, 2, ... going on from buffer to buffer), marks it done and reports
 *    MM_WIM_DATA;
 *  - the mixer has a speaker line and a microphone line, each with a volume and a mute control,
 *    whose values are kept in memory; waveOutSetVolume accepts the wave output volume.
 * Reports go the way the device was opened: CALLBACK_FUNCTION calls the function on the device's
 * own thread; CALLBACK_WINDOW hands the message to the window, as Windows posts it, through
 * Mono's Windows Forms (XplatUI.PostMessage, which queues it for the window's thread and wakes
 * that thread's message loop); any other mode only marks the buffers done.
 */
#include <dlfcn.h>
#include <errno.h>
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

typedef uint32_t DWORD;
typedef uint16_t WORD;
typedef uintptr_t DWORD_PTR;

#define MMSYSERR_NOERROR 0
#define MMSYSERR_BADDEVICEID 2
#define MMSYSERR_INVALHANDLE 5
#define MMSYSERR_INVALPARAM 11
#define WAVERR_STILLPLAYING 33
#define MIXERR_INVALLINE 1024
#define MIXERR_INVALCONTROL 1025

#define CALLBACK_TYPEMASK 0x00070000
#define CALLBACK_WINDOW 0x00010000
#define CALLBACK_FUNCTION 0x00030000

#define WHDR_DONE 0x01
#define WHDR_PREPARED 0x02
#define WHDR_INQUEUE 0x10

#define MM_WOM_DONE 0x3BD
#define MM_WIM_DATA 0x3C0

typedef struct wavehdr {
    char *lpData;
    DWORD dwBufferLength;
    DWORD dwBytesRecorded;
    DWORD_PTR dwUser;
    DWORD dwFlags;
    DWORD dwLoops;
    struct wavehdr *lpNext;
    DWORD_PTR reserved;
} WAVEHDR;

#pragma pack(push, 2)
typedef struct {
    WORD wFormatTag;
    WORD nChannels;
    DWORD nSamplesPerSec;
    DWORD nAvgBytesPerSec;
    WORD nBlockAlign;
    WORD wBitsPerSample;
    WORD cbSize;
} WAVEFORMATEX;
#pragma pack(pop)

typedef void (*wave_proc)(void *h, unsigned msg, DWORD_PTR inst, DWORD_PTR p1, DWORD_PTR p2);

/* ---- handing a message to a Windows Forms window through Mono ---- */

static void *(*p_domain_get)(void);
static void *(*p_thread_attach)(void *);
static void (*p_thread_detach)(void *);
static int (*p_shutting_down)(void);
static int (*p_domain_unloading)(void *);
static void *(*p_enter_gc_safe)(void **);
static void (*p_exit_gc_safe)(void *, void **);
static void *(*p_runtime_invoke)(void *, void *, void **, void **);
static void *post_message;   /* System.Windows.Forms.XplatUI::PostMessage(IntPtr, Msg, IntPtr, IntPtr) */
static void *set_background; /* System.Threading.Thread::set_IsBackground(bool) */
static pthread_once_t symbols_once = PTHREAD_ONCE_INIT, method_once = PTHREAD_ONCE_INIT, thread_once = PTHREAD_ONCE_INIT;

static void find_symbols(void)
{
    p_domain_get = dlsym(RTLD_DEFAULT, "mono_domain_get");
    p_thread_attach = dlsym(RTLD_DEFAULT, "mono_thread_attach");
    p_thread_detach = dlsym(RTLD_DEFAULT, "mono_thread_detach");
    p_shutting_down = dlsym(RTLD_DEFAULT, "mono_runtime_is_shutting_down");
    p_domain_unloading = dlsym(RTLD_DEFAULT, "mono_domain_is_unloading");
    p_enter_gc_safe = dlsym(RTLD_DEFAULT, "mono_threads_enter_gc_safe_region_unbalanced");
    p_exit_gc_safe = dlsym(RTLD_DEFAULT, "mono_threads_exit_gc_safe_region_unbalanced");
    p_runtime_invoke = dlsym(RTLD_DEFAULT, "mono_runtime_invoke");
}

/* Looks a method up; runs on a thread attached to the runtime. */
static void *find(void *image, const char *space, const char *name, const char *method, int params)
{
    void *(*class_from_name)(void *, const char *, const char *) = dlsym(RTLD_DEFAULT, "mono_class_from_name");
    void *(*method_from_name)(void *, const char *, int) = dlsym(RTLD_DEFAULT, "mono_class_get_method_from_name");
    void *klass = image && class_from_name ? class_from_name(image, space, name) : 0;
    return klass && method_from_name ? method_from_name(klass, method, params) : 0;
}

static void find_method(void)
{
    void *(*image_loaded)(const char *) = dlsym(RTLD_DEFAULT, "mono_image_loaded");
    post_message = find(image_loaded ? image_loaded("System.Windows.Forms") : 0, "System.Windows.Forms", "XplatUI", "PostMessage", 4);
}

static void find_thread_method(void)
{
    void *(*get_corlib)(void) = dlsym(RTLD_DEFAULT, "mono_get_corlib");
    set_background = find(get_corlib ? get_corlib() : 0, "System.Threading", "Thread", "set_IsBackground", 1);
}

/* Joins the device's thread to the runtime as a background thread. Returns the thread, 0 when it
   cannot. */
static void *attach(void *domain)
{
    pthread_once(&symbols_once, find_symbols);
    if (!domain || !p_thread_attach || !p_thread_detach || !p_shutting_down || !p_domain_unloading || !p_runtime_invoke
        || !p_enter_gc_safe || !p_exit_gc_safe)
        return 0;
    void *thread = p_thread_attach(domain);
    pthread_once(&thread_once, find_thread_method);
    if (thread && set_background) {
        int yes = 1;
        void *args[1] = { &yes };
        void *exc = 0;
        p_runtime_invoke(set_background, thread, args, &exc);
    }
    return thread;
}

/* Runs on a thread attached to the runtime. */
static void post_to_window(DWORD_PTR hwnd, unsigned msg, void *handle, WAVEHDR *hdr)
{
    pthread_once(&method_once, find_method);
    if (!post_message || !p_runtime_invoke) return;
    void *wparam = handle, *lparam = hdr;
    int message = (int)msg;
    void *args[4] = { &hwnd, &message, &wparam, &lparam };
    void *exc = 0;
    p_runtime_invoke(post_message, 0, args, &exc);
}

/* ---- wave devices ---- */

#define QMAX 64

typedef struct {
    int is_in;
    pthread_mutex_t mu;
    pthread_cond_t cv;
    WAVEHDR *queue[QMAX]; int queued;   /* written (out) or added (in), oldest first */
    WAVEHDR *done[QMAX]; int ndone;     /* done, not yet reported */
    int running;                        /* out: not paused; in: started */
    int closing;
    struct timespec due; int due_set;   /* when the oldest queued buffer is done */
    DWORD rate;                         /* bytes per second */
    unsigned short sample;              /* in: the last sample given */
    DWORD flags;
    DWORD_PTR callback, instance;
    void *domain;                       /* the Mono application domain that opened the device */
    void *runtime_thread;               /* the device's thread once it has joined the runtime */
    pthread_t thread;
} device;

static void take(WAVEHDR **list, int *n, int i)
{
    memmove(list + i, list + i + 1, (size_t)(*n - i - 1) * sizeof(WAVEHDR *));
    (*n)--;
}

static void finish(device *d, WAVEHDR *h, DWORD recorded)
{
    h->dwBytesRecorded = recorded;
    h->dwFlags = (h->dwFlags & ~WHDR_INQUEUE) | WHDR_DONE;
    if (d->ndone < QMAX) d->done[d->ndone++] = h;
}

static void report(device *d, WAVEHDR *h)
{
    unsigned msg = d->is_in ? MM_WIM_DATA : MM_WOM_DONE;
    switch (d->flags & CALLBACK_TYPEMASK) {
    case CALLBACK_FUNCTION:
        if (d->callback) ((wave_proc)d->callback)(d, msg, d->instance, (DWORD_PTR)h, 0);
        break;
    case CALLBACK_WINDOW:
        if (d->runtime_thread) post_to_window(d->callback, msg, d, h);
        break;
    }
}

/* Once joined to the runtime, the thread stays in a GC safe region (as a blocking native call
   would) except while it reports, so that the garbage collector does not wait for it; and it
   leaves the runtime when the runtime shuts down or the device's application domain unloads,
   which wait for the threads in them. */
static void *run(void *arg)
{
    device *d = arg;
    void *stack_mark, *gc_safe = 0;
    pthread_mutex_lock(&d->mu);
    while (!d->closing && !(d->runtime_thread && (p_shutting_down() || p_domain_unloading(d->domain)))) {
        if (d->ndone > 0) {
            WAVEHDR *h = d->done[0];
            take(d->done, &d->ndone, 0);
            pthread_mutex_unlock(&d->mu);
            if (!d->runtime_thread) d->runtime_thread = attach(d->domain);
            else p_exit_gc_safe(gc_safe, &stack_mark);
            report(d, h);
            if (d->runtime_thread) gc_safe = p_enter_gc_safe(&stack_mark);
            pthread_mutex_lock(&d->mu);
            continue;
        }
        if (d->queued > 0 && d->running) {
            if (!d->due_set) {
                WAVEHDR *h = d->queue[0];
                long long ns = d->rate ? (long long)h->dwBufferLength * 1000000000LL / d->rate : 0;
                clock_gettime(CLOCK_REALTIME, &d->due);
                ns += d->due.tv_nsec;
                d->due.tv_sec += ns / 1000000000LL;
                d->due.tv_nsec = ns % 1000000000LL;
                d->due_set = 1;
            }
            if (pthread_cond_timedwait(&d->cv, &d->mu, &d->due) == ETIMEDOUT
                && d->due_set && d->queued > 0 && d->running && !d->closing) {
                WAVEHDR *h = d->queue[0];
                take(d->queue, &d->queued, 0);
                d->due_set = 0;
                for (DWORD i = 0; d->is_in && i + 1 < h->dwBufferLength; i += 2) {
                    d->sample = d->sample % 1000 + 1;
                    h->lpData[i] = (char)(d->sample & 0xff);
                    h->lpData[i + 1] = (char)(d->sample >> 8);
                }
                finish(d, h, d->is_in ? h->dwBufferLength : 0);
            }
            continue;
        }
        if (d->runtime_thread) {
            struct timespec t;
            clock_gettime(CLOCK_REALTIME, &t);
            t.tv_nsec += 200000000;
            if (t.tv_nsec >= 1000000000) { t.tv_sec++; t.tv_nsec -= 1000000000; }
            pthread_cond_timedwait(&d->cv, &d->mu, &t);
        } else {
            pthread_cond_wait(&d->cv, &d->mu);
        }
    }
    pthread_mutex_unlock(&d->mu);
    if (d->runtime_thread) {
        p_exit_gc_safe(gc_safe, &stack_mark);
        p_thread_detach(d->runtime_thread);
    }
    return 0;
}

static unsigned open_device(int is_in, void **ph, DWORD_PTR id, const WAVEFORMATEX *fmt,
                            DWORD_PTR callback, DWORD_PTR instance, DWORD flags)
{
    if (id != 0 && id != (DWORD_PTR)-1) return MMSYSERR_BADDEVICEID;   /* one device, or WAVE_MAPPER */
    if (!ph || !fmt) return MMSYSERR_INVALPARAM;
    device *d = calloc(1, sizeof(device));
    d->is_in = is_in;
    pthread_once(&symbols_once, find_symbols);
    if (p_domain_get) d->domain = p_domain_get();
    pthread_mutex_init(&d->mu, 0);
    pthread_cond_init(&d->cv, 0);
    d->running = !is_in;
    d->rate = fmt->nAvgBytesPerSec;
    d->flags = flags;
    d->callback = callback;
    d->instance = instance;
    pthread_create(&d->thread, 0, run, d);
    pthread_detach(d->thread);
    *ph = d;
    return MMSYSERR_NOERROR;
}

static unsigned prepare(WAVEHDR *h)
{
    if (!h) return MMSYSERR_INVALPARAM;
    h->dwFlags |= WHDR_PREPARED;
    return MMSYSERR_NOERROR;
}

static unsigned unprepare(device *d, WAVEHDR *h)
{
    if (!d || !h) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->mu);
    unsigned r = MMSYSERR_NOERROR;
    if (h->dwFlags & WHDR_INQUEUE) r = WAVERR_STILLPLAYING;
    else {
        for (int i = 0; i < d->ndone; i++)
            if (d->done[i] == h) { take(d->done, &d->ndone, i); break; }
        h->dwFlags &= ~WHDR_PREPARED;
    }
    pthread_mutex_unlock(&d->mu);
    return r;
}

static unsigned enqueue(device *d, WAVEHDR *h)
{
    if (!d || !h) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->mu);
    if (d->queued == QMAX) { pthread_mutex_unlock(&d->mu); return MMSYSERR_INVALPARAM; }
    h->dwFlags = (h->dwFlags & ~WHDR_DONE) | WHDR_INQUEUE;
    h->dwBytesRecorded = 0;
    d->queue[d->queued++] = h;
    pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return MMSYSERR_NOERROR;
}

static unsigned set_running(device *d, int running)
{
    if (!d) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->mu);
    d->running = running;
    d->due_set = 0;
    pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return MMSYSERR_NOERROR;
}

/* Returns every queued buffer as done; an output device plays again, an input device stops. */
static unsigned reset(device *d)
{
    if (!d) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->mu);
    while (d->queued > 0) {
        WAVEHDR *h = d->queue[0];
        take(d->queue, &d->queued, 0);
        finish(d, h, 0);
    }
    d->running = !d->is_in;
    d->due_set = 0;
    pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return MMSYSERR_NOERROR;
}

/* Ends the device's thread; it is not joined, as it may be inside a callback waiting for a lock
   the caller holds. The device itself is kept: NAudio's finalizers may still unprepare headers
   of a device that is closed. */
static unsigned close_device(device *d)
{
    if (!d) return MMSYSERR_INVALHANDLE;
    pthread_mutex_lock(&d->mu);
    d->closing = 1;
    pthread_cond_broadcast(&d->cv);
    pthread_mutex_unlock(&d->mu);
    return MMSYSERR_NOERROR;
}

unsigned waveOutGetNumDevs(void) { return 1; }
unsigned waveOutOpen(void **ph, DWORD_PTR id, const WAVEFORMATEX *fmt, DWORD_PTR cb, DWORD_PTR inst, DWORD flags)
{ return open_device(0, ph, id, fmt, cb, inst, flags); }
unsigned waveOutPrepareHeader(void *h, WAVEHDR *hdr, unsigned size) { return prepare(hdr); }
unsigned waveOutUnprepareHeader(void *h, WAVEHDR *hdr, unsigned size) { return unprepare(h, hdr); }
unsigned waveOutWrite(void *h, WAVEHDR *hdr, unsigned size) { return enqueue(h, hdr); }
unsigned waveOutPause(void *h) { return set_running(h, 0); }
unsigned waveOutRestart(void *h) { return set_running(h, 1); }
unsigned waveOutReset(void *h) { return reset(h); }
unsigned waveOutClose(void *h) { return close_device(h); }

unsigned waveOutSetVolume(void *h, DWORD volume) { return MMSYSERR_NOERROR; }

unsigned waveInGetNumDevs(void) { return 1; }
unsigned waveInOpen(void **ph, DWORD_PTR id, const WAVEFORMATEX *fmt, DWORD_PTR cb, DWORD_PTR inst, DWORD flags)
{ return open_device(1, ph, id, fmt, cb, inst, flags); }
unsigned waveInPrepareHeader(void *h, WAVEHDR *hdr, unsigned size) { return prepare(hdr); }
unsigned waveInUnprepareHeader(void *h, WAVEHDR *hdr, unsigned size) { return unprepare(h, hdr); }
unsigned waveInAddBuffer(void *h, WAVEHDR *hdr, unsigned size) { return enqueue(h, hdr); }
unsigned waveInStart(void *h) { return set_running(h, 1); }
unsigned waveInStop(void *h) { return set_running(h, 0); }
unsigned waveInReset(void *h) { return reset(h); }
unsigned waveInClose(void *h) { return close_device(h); }

/* ---- the mixer ---- */

#define MIXER_GETLINEINFOF_COMPONENTTYPE 3
#define MIXER_GETLINECONTROLSF_ONEBYTYPE 2
#define MIXERLINE_LINEF_ACTIVE 0x00000001
#define MIXERLINE_LINEF_SOURCE 0x80000000
#define MIXERLINE_COMPONENTTYPE_DST_SPEAKERS 4
#define MIXERLINE_COMPONENTTYPE_DST_WAVEIN 7
#define MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE 0x1003
#define MIXERCONTROL_CONTROLTYPE_MUTE 0x20010002
#define MIXERCONTROL_CONTROLTYPE_VOLUME 0x50030001

#pragma pack(push, 1)
typedef struct {
    DWORD cbStruct, dwDestination, dwSource, dwLineID, fdwLine;
    DWORD_PTR dwUser;
    DWORD dwComponentType, cChannels, cConnections, cControls;
    char szShortName[16];
    char szName[64];
    struct { DWORD dwType, dwDeviceID; WORD wMid, wPid; DWORD vDriverVersion; char szPname[32]; } Target;
} MIXERLINEA;

typedef struct {
    DWORD cbStruct, dwControlID, dwControlType, fdwControl, cMultipleItems;
    char szShortName[16];
    char szName[64];
    union { struct { int32_t lMinimum, lMaximum; } s; DWORD dwReserved[6]; } Bounds;
    union { DWORD cSteps; DWORD dwReserved[6]; } Metrics;
} MIXERCONTROLA;

typedef struct {
    DWORD cbStruct, dwLineID;
    DWORD dwControlType;      /* or dwControlID */
    DWORD cControls, cbmxctrl;
    MIXERCONTROLA *pamxctrl;
} MIXERLINECONTROLSA;

typedef struct {
    DWORD cbStruct, dwControlID, cChannels;
    DWORD_PTR hwndOwner;      /* or cMultipleItems */
    DWORD cbDetails;
    DWORD *paDetails;
} MIXERCONTROLDETAILS;
#pragma pack(pop)

typedef struct { DWORD id, type; const char *name; DWORD max; DWORD value; } control;
typedef struct { DWORD id, destination, source, component, connections, flags; const char *name; control *volume, *mute; } line;

static control controls[] = {
    { 1, MIXERCONTROL_CONTROLTYPE_VOLUME, "Speakers Volume", 0xFFFF, 0xFFFF },
    { 2, MIXERCONTROL_CONTROLTYPE_MUTE, "Speakers Mute", 1, 0 },
    { 3, MIXERCONTROL_CONTROLTYPE_VOLUME, "Microphone Volume", 0xFFFF, 0xFFFF },
    { 4, MIXERCONTROL_CONTROLTYPE_MUTE, "Microphone Mute", 1, 0 },
};
static line lines[] = {
    { 0x00000000, 0, 0, MIXERLINE_COMPONENTTYPE_DST_SPEAKERS, 0, MIXERLINE_LINEF_ACTIVE, "Speakers", &controls[0], &controls[1] },
    { 0x00000001, 1, 0, MIXERLINE_COMPONENTTYPE_DST_WAVEIN, 1, MIXERLINE_LINEF_ACTIVE, "Recording Control", 0, 0 },
    { 0x00010001, 1, 0, MIXERLINE_COMPONENTTYPE_SRC_MICROPHONE, 0, MIXERLINE_LINEF_ACTIVE | MIXERLINE_LINEF_SOURCE, "Microphone", &controls[2], &controls[3] },
};
static pthread_mutex_t mixer_mu = PTHREAD_MUTEX_INITIALIZER;

unsigned mixerGetNumDevs(void) { return 1; }

unsigned mixerOpen(void **ph, unsigned id, DWORD_PTR cb, DWORD_PTR inst, DWORD flags)
{
    if (id != 0) return MMSYSERR_BADDEVICEID;
    if (!ph) return MMSYSERR_INVALPARAM;
    *ph = (void *)lines;
    return MMSYSERR_NOERROR;
}

unsigned mixerClose(void *h) { return h ? MMSYSERR_NOERROR : MMSYSERR_INVALHANDLE; }

unsigned mixerGetLineInfo(void *obj, MIXERLINEA *ml, DWORD flags)
{
    if (!ml || (flags & 0xF) != MIXER_GETLINEINFOF_COMPONENTTYPE) return MMSYSERR_INVALPARAM;
    for (unsigned i = 0; i < sizeof lines / sizeof lines[0]; i++) {
        line *l = &lines[i];
        if (l->component != ml->dwComponentType) continue;
        ml->dwDestination = l->destination;
        ml->dwSource = l->source;
        ml->dwLineID = l->id;
        ml->fdwLine = l->flags;
        ml->cChannels = 1;
        ml->cConnections = l->connections;
        ml->cControls = l->volume ? 2 : 0;
        strncpy(ml->szShortName, l->name, sizeof ml->szShortName - 1);
        strncpy(ml->szName, l->name, sizeof ml->szName - 1);
        return MMSYSERR_NOERROR;
    }
    return MIXERR_INVALLINE;
}

unsigned mixerGetLineControls(void *obj, MIXERLINECONTROLSA *mlc, DWORD flags)
{
    if (!mlc || !mlc->pamxctrl || (flags & 0xF) != MIXER_GETLINECONTROLSF_ONEBYTYPE) return MMSYSERR_INVALPARAM;
    for (unsigned i = 0; i < sizeof lines / sizeof lines[0]; i++) {
        line *l = &lines[i];
        if (l->id != mlc->dwLineID) continue;
        control *c = l->volume && l->volume->type == mlc->dwControlType ? l->volume
                   : l->mute && l->mute->type == mlc->dwControlType ? l->mute : 0;
        if (!c) return MIXERR_INVALCONTROL;
        MIXERCONTROLA *mc = mlc->pamxctrl;
        memset(mc, 0, sizeof *mc);
        mc->cbStruct = sizeof *mc;
        mc->dwControlID = c->id;
        mc->dwControlType = c->type;
        strncpy(mc->szShortName, c->name, sizeof mc->szShortName - 1);
        strncpy(mc->szName, c->name, sizeof mc->szName - 1);
        mc->Bounds.s.lMinimum = 0;
        mc->Bounds.s.lMaximum = (int32_t)c->max;
        mc->Metrics.cSteps = c->max;
        mlc->cControls = 1;
        return MMSYSERR_NOERROR;
    }
    return MIXERR_INVALLINE;
}

static control *find_control(DWORD id)
{
    for (unsigned i = 0; i < sizeof controls / sizeof controls[0]; i++)
        if (controls[i].id == id) return &controls[i];
    return 0;
}

/* MIXER_GETCONTROLDETAILSF_VALUE / MIXER_SETCONTROLDETAILSF_VALUE: one DWORD (unsigned or boolean) per channel. */
unsigned mixerGetControlDetails(void *obj, MIXERCONTROLDETAILS *d, DWORD flags)
{
    control *c = d ? find_control(d->dwControlID) : 0;
    if (!c) return MIXERR_INVALCONTROL;
    if (!d->paDetails || (flags & 0xF) != 0) return MMSYSERR_INVALPARAM;
    pthread_mutex_lock(&mixer_mu);
    for (DWORD ch = 0; ch < (d->cChannels ? d->cChannels : 1); ch++) d->paDetails[ch] = c->value;
    pthread_mutex_unlock(&mixer_mu);
    return MMSYSERR_NOERROR;
}

unsigned mixerSetControlDetails(void *obj, MIXERCONTROLDETAILS *d, DWORD flags)
{
    control *c = d ? find_control(d->dwControlID) : 0;
    if (!c) return MIXERR_INVALCONTROL;
    if (!d->paDetails || (flags & 0xF) != 0) return MMSYSERR_INVALPARAM;
    pthread_mutex_lock(&mixer_mu);
    c->value = d->paDetails[0] > c->max ? c->max : d->paDetails[0];
    pthread_mutex_unlock(&mixer_mu);
    return MMSYSERR_NOERROR;
}
