/* Stand-in window program: opens one top-level X window with the title and WM_CLASS it is given
   (QQ when none is), sets _NET_WM_PID and runs until it is killed. The build puts it beside the
   executable as app/QQ.exe, and as stubwindow, which stubs/run starts as the taskbar. Like a
   Windows process, it is named after its file without the extension. */
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <string.h>
#include <sys/prctl.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    char *name = argc > 1 ? argv[1] : "QQ", process_name[16];
    char *file = strrchr(argv[0], '/') ? strrchr(argv[0], '/') + 1 : argv[0];
    Display *d = XOpenDisplay(NULL);
    if (!d)
        return 1;
    strncpy(process_name, file, 15);
    process_name[15] = 0;
    if (strchr(process_name, '.'))
        *strchr(process_name, '.') = 0;
    prctl(PR_SET_NAME, process_name);

    Window w = XCreateSimpleWindow(d, DefaultRootWindow(d), 0, 0, 800, 600, 0, 0, WhitePixel(d, 0));
    XClassHint hint = { name, name };
    long pid = getpid();
    XSetClassHint(d, w, &hint);
    XStoreName(d, w, name);
    XChangeProperty(d, w, XInternAtom(d, "_NET_WM_PID", False), XA_CARDINAL, 32, PropModeReplace,
                    (unsigned char *)&pid, 1);
    XMapWindow(d, w);
    for (XEvent e;;)
        XNextEvent(d, &e);
}
