/* Stand-in for Windows' user32.dll under Mono on X11 (libX11): only the two members that Form1
   calls. FindWindow looks a window up by its caption; SendMessage knows only WM_CLOSE (16).
   The build compiles it into libuser32.so beside ProcessExecute.exe, where Mono looks for it. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <string.h>

static Display *display;

static int IgnoreError(Display *errorDisplay, XErrorEvent *error)
{
    return 0;
}

/* The caption is _NET_WM_NAME (UTF-8), else WM_NAME turned into UTF-8. */
static int HasCaption(Window window, const char *caption)
{
    Atom type;
    int format, found = 0;
    unsigned long count, after;
    unsigned char *name = NULL;
    XTextProperty property;
    char **list;

    if (XGetWindowProperty(display, window, XInternAtom(display, "_NET_WM_NAME", False), 0, 1024, False,
            XInternAtom(display, "UTF8_STRING", False), &type, &format, &count, &after, &name) == Success
        && name != NULL)
    {
        found = strcmp((char *)name, caption) == 0;
        XFree(name);
        if (count > 0)
            return found;
    }
    if (XGetWMName(display, window, &property))
    {
        if (Xutf8TextPropertyToTextList(display, &property, &list, &format) >= Success && format > 0)
        {
            found = strcmp(list[0], caption) == 0;
            XFreeStringList(list);
        }
        XFree(property.value);
    }
    return found;
}

static Window Find(Window window, const char *caption)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int count, i;

    if (HasCaption(window, caption))
        return window;
    if (XQueryTree(display, window, &root, &parent, &children, &count))
    {
        for (i = 0; i < count && !found; i++)
            found = Find(children[i], caption);
        if (children != NULL)
            XFree(children);
    }
    return found;
}

void *FindWindow(const char *className, const char *windowName)
{
    XErrorHandler previous;
    Window found;

    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return NULL;
    /* A window that closes during the search must not end the program. */
    previous = XSetErrorHandler(IgnoreError);
    found = Find(DefaultRootWindow(display), windowName);
    XSync(display, False);
    XSetErrorHandler(previous);
    return (void *)found;
}

void *SendMessage(void *hWnd, unsigned int msg, int wParam, int lParam)
{
    XEvent event;

    if (msg == 16 && display != NULL)
    {
        memset(&event, 0, sizeof event);
        event.xclient.type = ClientMessage;
        event.xclient.window = (Window)hWnd;
        event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
        event.xclient.format = 32;
        event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
        event.xclient.data.l[1] = CurrentTime;
        XSendEvent(display, (Window)hWnd, False, NoEventMask, &event);
        XFlush(display);
    }
    return NULL;
}
