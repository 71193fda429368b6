/* Stand-in for the Windows user32 library under Mono on Linux, where no Windows window exists:
   no window is found, none has children or a class name, client rectangles are empty, PrintWindow
   fails and SendMessage answers 0. */
#include <string.h>

typedef int (*EnumWindowsProc)(void *hwnd, void *lparam);

void *FindWindow(const char *class_name, const char *window_name) { return 0; }

void *FindWindowEx(void *parent, void *child_after, const char *class_name, const char *window_name) { return 0; }

int EnumChildWindows(void *parent, EnumWindowsProc callback, void *lparam) { return 0; }

int GetClassName(void *hwnd, char *class_name, int max_count)
{
    if (max_count > 0)
        class_name[0] = 0;
    return 0;
}

typedef struct { int left, top, right, bottom; } RECT;

int GetClientRect(void *hwnd, RECT *rect)
{
    memset(rect, 0, sizeof *rect);
    return 0;
}

int PrintWindow(void *hwnd, void *hdc, unsigned int flags) { return 0; }

void *SendMessage(void *hwnd, int msg, void *wparam, void *lparam) { return 0; }
