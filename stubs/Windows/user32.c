/* Stand-in for the two user32 calls that UIManager makes (not Windows' user32): one window, whose
   title starts as "DR". */
#include <string.h>

static char title[256] = "DR";
static int window;

/* The one window when its title is the one asked for, else null; the class name is not kept. */
void *FindWindow(const char *className, const char *windowName)
{
    return windowName != NULL && strcmp(windowName, title) == 0 ? &window : NULL;
}

int SetWindowText(void *hwnd, const char *text)
{
    if (hwnd == NULL)
        return 0;
    strncpy(title, text, sizeof title - 1);
    return 1;
}
