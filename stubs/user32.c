/* Stand-in for user32.dll and Oleacc.dll, and for the mail client's windows, so that IEDom runs off
   Windows. It is no window system: it keeps the windows in a table, a handle being the row's number,
   and does only what IEDom, the example and the tests ask of them. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>

#define WM_GETTEXT 0x000D
#define WM_COMMAND 0x0111
#define WM_PASTE 0x0302

typedef struct { void **vtbl; int refs; } Document;
typedef struct { intptr_t parent; const char *cls; char text[256]; Document document; } Window;
typedef int (*EnumChildProc)(intptr_t hWnd, intptr_t *lParam);

static Window windows[1024];
static int window_count;
static const char *messages[16];
static int message_count;

static const unsigned char IID_IUnknown[16] = { 0, 0, 0, 0, 0, 0, 0, 0, 0xC0, 0, 0, 0, 0, 0, 0, 0x46 };
static const unsigned char IID_IHTMLDocument[16] =
    { 0x20, 0xC5, 0x6F, 0x62, 0x1E, 0xA4, 0xCF, 0x11, 0xA7, 0x31, 0x00, 0xA0, 0xC9, 0x08, 0x26, 0x37 };

/* the embedding functions of the mono binary that runs the caller, to read Clipboard.GetText() */
void *mono_image_loaded(const char *name);
void *mono_class_from_name(void *image, const char *name_space, const char *name);
void *mono_class_get_method_from_name(void *klass, const char *name, int param_count);
void *mono_runtime_invoke(void *method, void *obj, void **params, void **exc);
char *mono_string_to_utf8(void *string);
void mono_free(void *ptr);

static intptr_t create(intptr_t parent, const char *cls)
{
    windows[window_count].parent = parent;
    windows[window_count].cls = cls;
    return ++window_count;
}

__attribute__((constructor)) static void start(void)
{
    create(0, "Outlook Express Browser Class");
}

static Window *window(intptr_t hWnd)
{
    return hWnd > 0 && hWnd <= window_count ? &windows[hWnd - 1] : NULL;
}

intptr_t FindWindowEx(intptr_t hwndParent, intptr_t hwndChildAfter, const char *lpszClass, const char *lpszWindow)
{
    for (intptr_t i = hwndChildAfter; i < window_count; i++)
        if (windows[i].parent == hwndParent && !strcmp(windows[i].cls, lpszClass)
            && (!lpszWindow || !strcmp(windows[i].text, lpszWindow)))
            return i + 1;
    return 0;
}

int FindWindow(const char *strClassName, const char *strWindowName)
{
    return FindWindowEx(0, 0, strClassName, strWindowName);
}

int GetClassName(intptr_t hWnd, char *lpClassName, int nMaxCount)
{
    Window *w = window(hWnd);
    if (!w)
        return 0;
    return snprintf(lpClassName, nMaxCount, "%s", w->cls);
}

int EnumChildWindows(intptr_t hwndParent, EnumChildProc lpEnumFunc, intptr_t *lParam)
{
    for (intptr_t i = 0; i < window_count; i++)
        if (windows[i].parent == hwndParent
            && (!lpEnumFunc(i + 1, lParam) || !EnumChildWindows(i + 1, lpEnumFunc, lParam)))
            return 0;
    return 1;
}

int RegisterWindowMessage(const char *lpString)
{
    int i = 0;
    while (i < message_count && strcmp(messages[i], lpString))
        i++;
    if (i == message_count)
        messages[message_count++] = strdup(lpString);
    return 0xC000 + i;
}

static void paste(Window *w)
{
    void *clipboard = mono_class_from_name(mono_image_loaded("System.Windows.Forms"), "System.Windows.Forms", "Clipboard");
    void *text = mono_runtime_invoke(mono_class_get_method_from_name(clipboard, "GetText", 0), NULL, NULL, NULL);
    char *utf8 = mono_string_to_utf8(text);
    strncat(w->text, utf8, sizeof w->text - strlen(w->text) - 1);
    mono_free(utf8);
}

long SendMessage(intptr_t hWnd, unsigned Msg, int wParam, intptr_t lParam)
{
    Window *w = window(hWnd);
    if (!w)
        return 0;
    if (Msg == WM_COMMAND && wParam == 40465 && !strcmp(w->cls, "Outlook Express Browser Class"))
    {   // a new message: its envelope, with the account, To, CC and Subject fields each after its label, then its body
        intptr_t note = create(0, "ATH_Note");
        intptr_t envelope = create(note, "OE_Envelope");
        for (int i = 0; i < 4; i++)
        {
            create(envelope, "Static");
            create(envelope, "RichEdit20W");
        }
        create(create(create(note, "ME_DocHost"), "##MimeEdit_Server"), "Internet Explorer_Server");
    }
    if (Msg == WM_PASTE)
        paste(w);
    if (Msg == WM_GETTEXT)
        return snprintf((char *)lParam, wParam, "%s", w->text);
    return 0;
}

int SendMessageTimeout(intptr_t hWnd, int Msg, int wParam, int lParam, int fuFlags, int uTimeout, intptr_t *lpdwResult)
{
    Window *w = window(hWnd);
    // only a browser window answers WM_HTML_GETOBJECT, with its own handle naming its document
    if (w && Msg == RegisterWindowMessage("WM_HTML_GETOBJECT") && !strcmp(w->cls, "Internet Explorer_Server"))
        *lpdwResult = hWnd;
    return w != NULL;
}

static int QueryInterface(Document *document, const unsigned char *riid, void **ppvObject)
{
    if (memcmp(riid, IID_IUnknown, 16) && memcmp(riid, IID_IHTMLDocument, 16))
    {
        *ppvObject = NULL;
        return 0x80004002; // E_NOINTERFACE
    }
    *ppvObject = document;
    document->refs++;
    return 0;
}

static int AddRef(Document *document)
{
    return ++document->refs;
}

static int Release(Document *document)
{
    return --document->refs;
}

static void *DocumentVtbl[] = { (void *)QueryInterface, (void *)AddRef, (void *)Release };

int ObjectFromLresult(intptr_t lResult, const unsigned char *riid, int wParam, void **ppvObject)
{
    Window *w = window(lResult);
    if (!w || strcmp(w->cls, "Internet Explorer_Server"))
        return 0x80070057; // E_INVALIDARG
    w->document.vtbl = DocumentVtbl;
    return QueryInterface(&w->document, riid, ppvObject);
}
