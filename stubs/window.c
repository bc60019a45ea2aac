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
    char *name = argc > 1 ? argv[1] : "QQ";
    char *file = strrchr(argv[0], '/') ? strrchr(argv[0], '/') + 1 : argv[0];
    Display *d = XOpenDisplay(NULL);
    if (!d)
        return 1;
    /* The extension is cut in argv[0] itself, so that /proc/PID/cmdline shows the name too. */
    if (strchr(file, '.'))
        *strchr(file, '.') = 0;
    prctl(PR_SET_NAME, file);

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
