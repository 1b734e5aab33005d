/*
 * Stand-in for Windows' user32.dll under Mono (which has no user32). It holds only the calls
 * that JalbeLio imports: the clipboard, Get/SetWindowLong, SetLayeredWindowAttributes,
 * Get/SetForegroundWindow and SetWindowPos/GetWindowRect. Each keeps what is set in memory and gives it back; nothing is drawn
 * and no other program sees this clipboard.
 */
#include <stdint.h>
#include <stddef.h>

#define MAX_FORMATS 32
#define MAX_WINDOWS 256

static int clipboard_open;
static struct { int format; void *data; } clipboard[MAX_FORMATS];
static struct { void *hwnd; int index; int32_t value; } window_longs[MAX_WINDOWS];
static struct { void *hwnd; uint32_t key; uint8_t alpha; uint32_t flags; } layered[MAX_WINDOWS];
static void *foreground;
static struct { void *hwnd; int32_t left, top, right, bottom; int used; } rects[MAX_WINDOWS];

int OpenClipboard(void *owner) { (void)owner; if (clipboard_open) return 0; clipboard_open = 1; return 1; }

int CloseClipboard(void) { if (!clipboard_open) return 0; clipboard_open = 0; return 1; }

int EmptyClipboard(void)
{
    if (!clipboard_open) return 0;
    for (int i = 0; i < MAX_FORMATS; i++) { clipboard[i].format = 0; clipboard[i].data = NULL; }
    return 1;
}

int IsClipboardFormatAvailable(int format)
{
    for (int i = 0; i < MAX_FORMATS; i++) if (clipboard[i].format == format && clipboard[i].data) return 1;
    return 0;
}

void *GetClipboardData(int format)
{
    if (!clipboard_open) return NULL;
    for (int i = 0; i < MAX_FORMATS; i++) if (clipboard[i].format == format) return clipboard[i].data;
    return NULL;
}

/* The data handle becomes the clipboard's, as on Windows; it is kept as it is given. */
void *SetClipboardData(int format, void *data)
{
    if (!clipboard_open) return NULL;
    int slot = -1;
    for (int i = 0; i < MAX_FORMATS; i++)
    {
        if (clipboard[i].format == format) { slot = i; break; }
        if (slot < 0 && clipboard[i].format == 0) slot = i;
    }
    if (slot < 0) return NULL;
    clipboard[slot].format = format;
    clipboard[slot].data = data;
    return data;
}

static int window_long_slot(void *hwnd, int index)
{
    int free_slot = -1;
    for (int i = 0; i < MAX_WINDOWS; i++)
    {
        if (window_longs[i].hwnd == hwnd && window_longs[i].index == index) return i;
        if (free_slot < 0 && window_longs[i].hwnd == NULL) free_slot = i;
    }
    return free_slot;
}

int32_t GetWindowLong(void *hwnd, int index)
{
    int i = window_long_slot(hwnd, index);
    return (i >= 0 && window_longs[i].hwnd == hwnd) ? window_longs[i].value : 0;
}

/* Returns the previous value, as Windows does. */
int32_t SetWindowLong(void *hwnd, int index, int32_t value)
{
    int i = window_long_slot(hwnd, index);
    if (i < 0) return 0;
    int32_t previous = window_longs[i].hwnd == hwnd ? window_longs[i].value : 0;
    window_longs[i].hwnd = hwnd;
    window_longs[i].index = index;
    window_longs[i].value = value;
    return previous;
}

int SetLayeredWindowAttributes(void *hwnd, uint32_t key, uint8_t alpha, uint32_t flags)
{
    for (int i = 0; i < MAX_WINDOWS; i++)
    {
        if (layered[i].hwnd == hwnd || layered[i].hwnd == NULL)
        {
            layered[i].hwnd = hwnd; layered[i].key = key; layered[i].alpha = alpha; layered[i].flags = flags;
            return 1;
        }
    }
    return 0;
}

void *GetForegroundWindow(void) { return foreground; }

int SetForegroundWindow(void *hwnd) { foreground = hwnd; return 1; }

#define SWP_NOSIZE 0x0001
#define SWP_NOMOVE 0x0002

static int rect_slot(void *hwnd)
{
    int free_slot = -1;
    for (int i = 0; i < MAX_WINDOWS; i++)
    {
        if (rects[i].used && rects[i].hwnd == hwnd) return i;
        if (free_slot < 0 && !rects[i].used) free_slot = i;
    }
    return free_slot;
}

/* Keeps the position and size given, as the window's rectangle. */
int SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, uint32_t flags)
{
    (void)after;
    int i = rect_slot(hwnd);
    if (i < 0) return 0;
    if (!rects[i].used) { rects[i].used = 1; rects[i].hwnd = hwnd; }
    int width = rects[i].right - rects[i].left, height = rects[i].bottom - rects[i].top;
    if (!(flags & SWP_NOMOVE)) { rects[i].left = x; rects[i].top = y; }
    if (!(flags & SWP_NOSIZE)) { width = cx; height = cy; }
    rects[i].right = rects[i].left + width;
    rects[i].bottom = rects[i].top + height;
    return 1;
}

int GetWindowRect(void *hwnd, int32_t *rect)
{
    int i = rect_slot(hwnd);
    if (i < 0 || !rects[i].used) return 0;
    rect[0] = rects[i].left; rect[1] = rects[i].top; rect[2] = rects[i].right; rect[3] = rects[i].bottom;
    return 1;
}
