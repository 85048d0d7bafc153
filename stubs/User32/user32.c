/*
 * Stand-in for the window functions of Windows' user32 that the add-in calls through DllImport
 * ("User32", "user32.dll"), for Mono on X11, where a window handle of Windows Forms is the X11
 * window's id; Mono keeps a form's window as the only child of an outer top-level X11 window.
 * Only the functions that the add-in's jobs reach: IsIconic, GetWindowRect, FindWindow,
 * BringWindowToTop, GetWindowThreadProcessId and DestroyIcon. SetParent, MoveWindow and SetWindowLong, with
 * which the add-in docks its forms into Visio's windows, are left out: a form moved below another
 * window by X11 alone stays hidden to Windows Forms and is never drawn, so the add-in docks it
 * through Windows Forms when they are missing (Addin Util/DockedForm).
 */
#include <string.h>
#include <strings.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>

typedef struct { int left, top, right, bottom; } RECT;

/* libgdiplus, which makes Mono's icon handles (Bitmap.GetHicon gives a libgdiplus image). */
extern int GdipDisposeImage(void *image);

static Display *display(void)
{
	static Display *opened;
	if (opened == NULL)
		opened = XOpenDisplay(NULL);
	return opened;
}

static int ignore_errors(Display *d, XErrorEvent *e)
{
	return 0;
}

/* The window's top-level ancestor (the child of the root window). */
static Window top_level(Display *d, Window w)
{
	Window root, parent, *children;
	unsigned int count;
	while (XQueryTree(d, w, &root, &parent, &children, &count))
	{
		if (children != NULL)
			XFree(children);
		if (parent == root || parent == 0)
			return w;
		w = parent;
	}
	return w;
}

/* True when the window's top-level window is iconified (its WM_STATE is IconicState). */
int IsIconic(void *hwnd)
{
	Display *d = display();
	Atom type, wm_state;
	int format, iconic = 0;
	unsigned long items, after;
	unsigned char *data = NULL;
	if (d == NULL || hwnd == NULL)
		return 0;
	XSetErrorHandler(ignore_errors);
	wm_state = XInternAtom(d, "WM_STATE", False);
	if (XGetWindowProperty(d, top_level(d, (Window)hwnd), wm_state, 0, 2, False, wm_state, &type, &format, &items, &after, &data) == Success && data != NULL)
	{
		iconic = items > 0 && format == 32 && ((long *)data)[0] == IconicState;
		XFree(data);
	}
	return iconic;
}

/* The window's edges in screen coordinates; 0 when the window is not there. */
int GetWindowRect(void *hwnd, RECT *rect)
{
	Display *d = display();
	XWindowAttributes attributes;
	Window child;
	int x, y;
	if (d == NULL || hwnd == NULL)
		return 0;
	XSetErrorHandler(ignore_errors);
	if (!XGetWindowAttributes(d, (Window)hwnd, &attributes)
		|| !XTranslateCoordinates(d, (Window)hwnd, attributes.root, 0, 0, &x, &y, &child))
		return 0;
	rect->left = x;
	rect->top = y;
	rect->right = x + attributes.width;
	rect->bottom = y + attributes.height;
	return 1;
}

/* The window's title (_NET_WM_NAME, else WM_NAME), to be freed with XFree; NULL when it has none. */
static char *title_of(Display *d, Window w)
{
	Atom type, net_wm_name = XInternAtom(d, "_NET_WM_NAME", False);
	int format;
	unsigned long items, after;
	unsigned char *data = NULL;
	char *name = NULL;
	if (XGetWindowProperty(d, w, net_wm_name, 0, 1024, False, XInternAtom(d, "UTF8_STRING", False), &type, &format, &items, &after, &data) == Success && data != NULL)
	{
		if (items > 0)
			return (char *)data;
		XFree(data);
	}
	if (XFetchName(d, w, &name) && name != NULL)
		return name;
	return NULL;
}

/* Whether the window is of the class (its WM_CLASS, any case, as Windows' class names) and has the title; NULL matches any. */
static int matches(Display *d, Window w, const char *class_name, const char *window_name)
{
	int ok = 1;
	if (class_name != NULL)
	{
		XClassHint hint = { NULL, NULL };
		if (!XGetClassHint(d, w, &hint))
			return 0;
		ok = (hint.res_class != NULL && strcasecmp(hint.res_class, class_name) == 0)
			|| (hint.res_name != NULL && strcasecmp(hint.res_name, class_name) == 0);
		if (hint.res_class != NULL)
			XFree(hint.res_class);
		if (hint.res_name != NULL)
			XFree(hint.res_name);
	}
	if (ok && window_name != NULL)
	{
		char *title = title_of(d, w);
		ok = title != NULL && strcmp(title, window_name) == 0;
		if (title != NULL)
			XFree(title);
	}
	return ok;
}

/*
 * The top-level window of the class and title (NULL for any), the topmost first; a window
 * manager's frame is looked into. Gives the handle that Windows Forms has for it (a form's window
 * inside Mono's outer window), 0 when none matches.
 */
void *FindWindow(const char *class_name, const char *window_name)
{
	Display *d = display();
	Window root, parent, *children, *inner, found = 0;
	unsigned int count, inner_count, i, j;
	if (d == NULL)
		return NULL;
	XSetErrorHandler(ignore_errors);
	if (!XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count))
		return NULL;
	for (i = count; i > 0 && found == 0; i--)
	{
		if (matches(d, children[i - 1], class_name, window_name))
			found = children[i - 1];
		else if (XQueryTree(d, children[i - 1], &root, &parent, &inner, &inner_count))
		{
			for (j = 0; j < inner_count && found == 0; j++)
				if (matches(d, inner[j], class_name, window_name))
					found = inner[j];
			if (inner != NULL)
				XFree(inner);
		}
	}
	if (children != NULL)
		XFree(children);
	if (found != 0 && XQueryTree(d, found, &root, &parent, &inner, &inner_count))
	{
		if (inner_count == 1)
			found = inner[0];
		if (inner != NULL)
			XFree(inner);
	}
	return (void *)found;
}

/* The ANSI name of FindWindow. */
void *FindWindowA(const char *class_name, const char *window_name)
{
	return FindWindow(class_name, window_name);
}

/* Raises the window's top-level window above the others. */
int BringWindowToTop(void *hwnd)
{
	Display *d = display();
	if (d == NULL || hwnd == NULL)
		return 0;
	XSetErrorHandler(ignore_errors);
	XRaiseWindow(d, top_level(d, (Window)hwnd));
	XFlush(d);
	return 1;
}

/* The id of the process that shows the window (its _NET_WM_PID); X11 has no thread ids, so 0 is given for the thread. */
int GetWindowThreadProcessId(int hwnd, int *process_id)
{
	Display *d = display();
	Atom type;
	int format;
	unsigned long items, after;
	unsigned char *data = NULL;
	*process_id = 0;
	if (d == NULL || hwnd == 0)
		return 0;
	XSetErrorHandler(ignore_errors);
	if (XGetWindowProperty(d, top_level(d, (Window)(unsigned int)hwnd), XInternAtom(d, "_NET_WM_PID", False), 0, 1, False, XA_CARDINAL, &type, &format, &items, &after, &data) == Success && data != NULL)
	{
		if (items > 0 && format == 32)
			*process_id = (int)((long *)data)[0];
		XFree(data);
	}
	return 0;
}

/* Frees an icon handle that Bitmap.GetHicon made: under Mono a libgdiplus image. */
int DestroyIcon(void *hicon)
{
	return hicon != NULL && GdipDisposeImage(hicon) == 0;
}
