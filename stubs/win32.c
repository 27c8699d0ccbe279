/* Stand-in for the Windows host (kernel32, user32) off Windows: the two calls SCR makes. */
#include <string.h>
#include <X11/Xlib.h>

static int IgnoreError(Display *display, XErrorEvent *error)
{
	return 0;
}

/* Linux has no 8.3 short names: the path is long already. */
int GetLongPathName(const char *path, char *longPath, int longPathLength)
{
	strncpy(longPath, path, longPathLength);
	return strlen(path);
}

/* An hwnd is an X11 window id; a window that is gone is not visible. */
int IsWindowVisible(unsigned long hwnd)
{
	static Display *display;
	XWindowAttributes attributes;
	if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
	{
		return 0;
	}
	XErrorHandler previous = XSetErrorHandler(IgnoreError);
	int visible = XGetWindowAttributes(display, hwnd, &attributes) && attributes.map_state == IsViewable;
	XSetErrorHandler(previous);
	return visible;
}
