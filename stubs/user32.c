/* Stand-in for Windows' user32.dll, shell32.dll and kernel32.dll over Xlib, with only the functions
   that the program calls. A window is a top-level X window (a child of the root); its process and
   thread id are its _NET_WM_PID. Built as libuser32.so and libshell32.so beside the executable;
   GetCurrentThreadId is found through LD_PRELOAD, since Mono maps kernel32.dll to itself. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef int (*EnumWindowsProc)(Window, void *);
typedef long (*HookProc)(int, long, void *);
typedef struct { int vkCode, scanCode, flags, time, dwExtraInfo; } KBDLLHOOKSTRUCT;
typedef struct { unsigned char fmtid[16]; unsigned pid; } PROPERTYKEY;

static Display *dpy;
static XErrorHandler other_handler;
static HookProc hooks[16];
static int hook_count;
static unsigned char keys[256];

/* An X error on this library's connection (a window that is gone) is ignored, never fatal. */
static int on_error(Display *d, XErrorEvent *e)
{
    return d == dpy || !other_handler ? 0 : other_handler(d, e);
}

static Display *X(void)
{
    if (!dpy) {
        dpy = XOpenDisplay(NULL);
        other_handler = XSetErrorHandler(on_error);
    }
    return dpy;
}

static long property(Window w, const char *name, Atom type)
{
    Atom actual;
    int format;
    unsigned long count, after;
    unsigned char *data = NULL;
    long value = 0;
    if (XGetWindowProperty(X(), w, XInternAtom(X(), name, False), 0, 1, False, type, &actual,
                           &format, &count, &after, &data) == Success && data && count)
        value = *(long *)data;
    if (data)
        XFree(data);
    return value;
}

static Window top_level(Window w)
{
    Window root, parent, *children;
    unsigned count;
    while (w && XQueryTree(X(), w, &root, &parent, &children, &count)) {
        if (children)
            XFree(children);
        if (parent == root)
            return w;
        w = parent;
    }
    return 0;
}

int EnumWindows(EnumWindowsProc proc, void *param)
{
    Window root, parent, *children;
    unsigned count;
    if (!XQueryTree(X(), DefaultRootWindow(X()), &root, &parent, &children, &count))
        return 0;
    while (count-- && proc(children[count], param)) /* top of the stack first */
        ;
    if (children)
        XFree(children);
    return 1;
}

int IsWindowVisible(Window w)
{
    XWindowAttributes a;
    return XGetWindowAttributes(X(), w, &a) && a.map_state != IsUnmapped;
}

unsigned GetWindowThreadProcessId(Window w, unsigned *process_id)
{
    unsigned pid = property(w, "_NET_WM_PID", XA_CARDINAL);
    if (process_id)
        *process_id = pid;
    return pid;
}

Window GetForegroundWindow(void)
{
    Window focus;
    int revert;
    XGetInputFocus(X(), &focus, &revert);
    return focus == None || focus == PointerRoot ? 0 : top_level(focus);
}

int SetForegroundWindow(Window w)
{
    XSetInputFocus(X(), w, RevertToParent, CurrentTime);
    XSync(X(), False);
    return GetForegroundWindow() == w;
}

Window SetFocus(Window w)
{
    Window previous = GetForegroundWindow();
    SetForegroundWindow(w);
    return previous;
}

int BringWindowToTop(Window w)
{
    XRaiseWindow(X(), w);
    XSync(X(), False);
    return 1;
}

int SetWindowPos(Window w, Window after, int x, int y, int cx, int cy, unsigned flags)
{
    return BringWindowToTop(w);
}

int ShowWindow(Window w, int command)
{
    int was_visible = IsWindowVisible(w);
    if (command == 0) /* SW_HIDE */
        XUnmapWindow(X(), w);
    else
        XMapRaised(X(), w);
    XSync(X(), False);
    return was_visible;
}

int IsIconic(Window w)
{
    return property(w, "WM_STATE", AnyPropertyType) == IconicState;
}

int GetWindowRect(Window w, int rect[4])
{
    XWindowAttributes a;
    Window child;
    if (!XGetWindowAttributes(X(), w, &a)
        || !XTranslateCoordinates(X(), w, a.root, 0, 0, &rect[0], &rect[1], &child))
        return 0;
    rect[2] = rect[0] + a.width;
    rect[3] = rect[1] + a.height;
    return 1;
}

int GetWindowLong(Window w, int index)
{
    XWindowAttributes a;
    /* GWL_EXSTYLE: an override-redirect window is a tool window (WS_EX_TOOLWINDOW). */
    return index == -20 && XGetWindowAttributes(X(), w, &a) && a.override_redirect ? 0x80 : 0;
}

typedef struct { const char *class_name, *window_name; Window found; } FindWindowQuery;

static int find_window_match(Window w, void *param)
{
    FindWindowQuery *query = param;
    XClassHint hint = { NULL, NULL };
    char *name = NULL;
    if (XGetClassHint(X(), w, &hint) && hint.res_class && !strcmp(hint.res_class, query->class_name)
        && (!query->window_name || (XFetchName(X(), w, &name) && !strcmp(name, query->window_name))))
        query->found = w;
    if (hint.res_name)
        XFree(hint.res_name);
    if (hint.res_class)
        XFree(hint.res_class);
    if (name)
        XFree(name);
    return !query->found;
}

Window FindWindow(const char *class_name, const char *window_name)
{
    FindWindowQuery query = { class_name, window_name, 0 };
    EnumWindows(find_window_match, &query);
    return query.found;
}

int AttachThreadInput(unsigned attach, unsigned attach_to, int do_attach)
{
    return 1;
}

/* Low-level keyboard hooks: the newest is called first, and CallNextHookEx passes a key on to
   the next. A key that no hook swallows is recorded as down or up for GetAsyncKeyState. */
void *SetWindowsHookEx(int id, HookProc proc, void *module, unsigned thread_id)
{
    if (id != 13 || hook_count == 16) /* WH_KEYBOARD_LL */
        return NULL;
    hooks[hook_count++] = proc;
    return (void *)proc;
}

int UnhookWindowsHookEx(void *hook)
{
    for (int i = 0; i < hook_count; i++)
        if (hooks[i] == (HookProc)hook) {
            memmove(&hooks[i], &hooks[i + 1], (--hook_count - i) * sizeof *hooks);
            return 1;
        }
    return 0;
}

long CallNextHookEx(void *hook, int code, long message, KBDLLHOOKSTRUCT *key)
{
    for (int i = hook_count - 1; i > 0; i--)
        if (hooks[i] == (HookProc)hook)
            return hooks[i - 1](code, message, key);
    return 0;
}

void keybd_event(unsigned char vk, unsigned char scan, unsigned flags, long extra)
{
    int up = flags & 2; /* KEYEVENTF_KEYUP */
    KBDLLHOOKSTRUCT key = { vk, scan, up ? 0x80 : 0, 0, 0 };
    if (hook_count && hooks[hook_count - 1](0, up ? 0x101 : 0x100, &key)) /* WM_KEYUP, WM_KEYDOWN */
        return;
    keys[vk] = !up;
    if (vk >= 0xA0 && vk <= 0xA5) /* left and right Shift, Ctrl, Alt also set the plain key */
        keys[0x10 + (vk - 0xA0) / 2] = !up;
}

short GetAsyncKeyState(int vk)
{
    return keys[vk & 0xFF] ? (short)0x8000 : 0;
}

unsigned GetCurrentThreadId(void)
{
    return getpid();
}

/* A property store for one window (a C object with the IPropertyStore vtable): SetValue writes a
   VT_BOOL onto the X window as an INTEGER property named after the key. */
typedef struct { void **vtable; Window window; } PropertyStore;

static long store_query_interface(PropertyStore *store, void *iid, void **out)
{
    *out = store;
    return 0;
}

static long store_reference(PropertyStore *store)
{
    return 1;
}

static long store_not_implemented(void)
{
    return 0x80004001; /* E_NOTIMPL */
}

static long store_set_value(PropertyStore *store, const PROPERTYKEY *key, const short *value)
{
    char name[64];
    const unsigned char *g = key->fmtid;
    long data = value[4];
    snprintf(name, sizeof name, "{%08X-%04X-%04X-%02X%02X-%02X%02X%02X%02X%02X%02X} %u",
             *(unsigned *)g, *(unsigned short *)(g + 4), *(unsigned short *)(g + 6), g[8], g[9],
             g[10], g[11], g[12], g[13], g[14], g[15], key->pid);
    XChangeProperty(X(), store->window, XInternAtom(X(), name, False), XA_INTEGER, 32,
                    PropModeReplace, (unsigned char *)&data, 1);
    return 0;
}

static long store_commit(PropertyStore *store)
{
    XSync(X(), False);
    return 0;
}

static void *store_vtable[] = { store_query_interface, store_reference, store_reference, store_not_implemented,
                                store_not_implemented, store_not_implemented, store_set_value, store_commit };

long SHGetPropertyStoreForWindow(Window w, void *iid, void **store)
{
    PropertyStore *s = malloc(sizeof *s);
    s->vtable = store_vtable;
    s->window = w;
    *store = s;
    return 0;
}
