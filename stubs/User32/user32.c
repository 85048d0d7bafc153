/*
 * Stand-in for the window functions of Windows' user32 that the add-in calls through DllImport
 * ("User32"), for Mono on X11, where a window handle of Windows Forms is the X11 window's id.
 * Only the functions that the add-in's jobs reach: IsIconic and GetWindowRect.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef struct { int left, top, right, bottom; } RECT;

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
