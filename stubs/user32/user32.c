/*
 * Stand-in for Windows' desktop: the user32.dll and GDI32.dll entry points the library calls,
 * built by the build into libuser32.so and libGDI32.so beside each assembly that runs, where Mono
 * looks for them. The windows come from the text file named by USER32_DESKTOP, read anew on each
 * call. Each window is one line of tab-separated fields:
 *     handle  parent  class  caption  left  top  right  bottom
 * with parent 0 for a top-level window. The line "clipboard<TAB>handle" names the window that
 * holds the clipboard open, and "dpi<TAB>n" sets the display's dots per inch (96 when absent).
 * Lines starting with # are comments. Focus, cursor, mouse and key calls are printed to standard
 * error, one line each, so a run shows what a chat window would have received.
 */
#define _DEFAULT_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct
{
    int handle;
    int parent;
    char class_name[256];
    char caption[256];
    int rect[4];
} window;

/* Called for each window line; reading stops when it returns 0. */
typedef int (*window_visitor)(const window *w, void *state);

typedef int (*child_callback)(int handle, int param);

static int foreground;

/* Reads the desktop file, handing each window to visit, and gives the value of the line named by
   setting, or fallback when there is none. */
static int read_desktop(const char *setting, int fallback, window_visitor visit, void *state)
{
    const char *path = getenv("USER32_DESKTOP");
    FILE *file = path ? fopen(path, "r") : NULL;
    char line[1024];
    int value = fallback;
    if (!file)
        return fallback;
    while (fgets(line, sizeof line, file))
    {
        char *rest = line, *field[8];
        int count = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || line[0] == 0)
            continue;
        while (count < 8 && rest)
            field[count++] = strsep(&rest, "\t");
        if (count == 2 && setting && strcmp(field[0], setting) == 0)
            value = atoi(field[1]);
        if (count == 8 && visit)
        {
            window w = { atoi(field[0]), atoi(field[1]), "", "",
                         { atoi(field[4]), atoi(field[5]), atoi(field[6]), atoi(field[7]) } };
            snprintf(w.class_name, sizeof w.class_name, "%s", field[2]);
            snprintf(w.caption, sizeof w.caption, "%s", field[3]);
            if (!visit(&w, state))
                break;
        }
    }
    fclose(file);
    return value;
}

static int copy_if_wanted(const window *w, void *state)
{
    window *wanted = state;
    if (w->handle != wanted->handle)
        return 1;
    *wanted = *w;
    return 0;
}

/* Fills found with the window whose handle it holds; gives 0 when there is no such window. */
static int find_window(int handle, window *found)
{
    found->handle = handle;
    found->parent = -1;
    read_desktop(NULL, 0, copy_if_wanted, found);
    return found->parent != -1;
}

static int copy_text(const char *text, char *buffer, int max_count)
{
    if (max_count <= 0)
        return 0;
    snprintf(buffer, max_count, "%s", text);
    return (int)strlen(buffer);
}

int GetForegroundWindow(void)
{
    return foreground;
}

int SetForegroundWindow(int handle)
{
    window w;
    fprintf(stderr, "SetForegroundWindow %d\n", handle);
    if (!find_window(handle, &w))
        return 0;
    foreground = handle;
    return 1;
}

int GetWindowText(int handle, char *text, int max_count)
{
    window w;
    return find_window(handle, &w) ? copy_text(w.caption, text, max_count) : copy_text("", text, max_count);
}

int GetClassName(int handle, char *class_name, int max_count)
{
    window w;
    return find_window(handle, &w) ? copy_text(w.class_name, class_name, max_count) : copy_text("", class_name, max_count);
}

int GetWindowRect(int handle, int *rect)
{
    window w;
    if (!find_window(handle, &w))
        return 0;
    memcpy(rect, w.rect, sizeof w.rect);
    return 1;
}

void *GetDC(void *handle)
{
    return (void *)1;
}

int ReleaseDC(void *handle, void *dc)
{
    return 1;
}

/* Only the display's dots per inch, LOGPIXELSX (88) and LOGPIXELSY (90), are known here. */
int GetDeviceCaps(void *dc, int index)
{
    return index == 88 || index == 90 ? read_desktop("dpi", 96, NULL, NULL) : 0;
}

typedef struct
{
    int parent;
    child_callback callback;
    int param;
} child_walk;

static int visit_child(const window *w, void *state)
{
    child_walk *walk = state;
    return w->parent != walk->parent || walk->callback(w->handle, walk->param);
}

int EnumChildWindows(int parent, child_callback callback, int param)
{
    child_walk walk = { parent, callback, param };
    read_desktop(NULL, 0, visit_child, &walk);
    return 1;
}

int GetOpenClipboardWindow(void)
{
    return read_desktop("clipboard", 0, NULL, NULL);
}

int SetCursorPos(int x, int y)
{
    fprintf(stderr, "SetCursorPos %d %d\n", x, y);
    return 1;
}

void mouse_event(int flags, int dx, int dy, int data, int extra_info)
{
    fprintf(stderr, "mouse_event 0x%x\n", flags);
}

void keybd_event(unsigned char vk, unsigned char scan, int flags, int extra_info)
{
    fprintf(stderr, "keybd_event 0x%02X %s\n", vk, flags & 2 ? "up" : "down");
}
