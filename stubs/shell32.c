/*
 * Stand-in for the Windows shell's icon calls (Shell32.dll, kernel32's GetModuleHandle and
 * user32's DestroyIcon), built as libShell32.so, libkernel32.so and libuser32.so beside the
 * program so that Mono finds them.
 * Every icon handle is a new blank 16x16 GDI+ bitmap made through libgdiplus, which is what
 * Mono's Icon.FromHandle takes on this platform.
 */
#include <stddef.h>

typedef void GpBitmap;
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, unsigned char *scan0, GpBitmap **bitmap);
extern int GdipDisposeImage(GpBitmap *image);

#define PIXELFORMAT_32BPP_ARGB 0x26200A
#define SHGFI_ICON 0x100

/* The first field of SHFILEINFO is the icon handle; the rest is left as the caller gave it. */
typedef struct { void *hIcon; } SHFILEINFO_HEAD;

static void *BlankIcon(void)
{
    GpBitmap *bitmap = NULL;
    if (GdipCreateBitmapFromScan0(16, 16, 0, PIXELFORMAT_32BPP_ARGB, NULL, &bitmap) != 0)
        return NULL;
    return bitmap;
}

int GetModuleHandle(const char *moduleName)
{
    (void)moduleName;
    return 1;
}

void *ExtractIcon(int instance, const char *fileName, int iconIndex)
{
    (void)instance; (void)fileName; (void)iconIndex;
    return BlankIcon();
}

int ExtractIconEx(const char *fileName, int iconIndex, void **largeIcons, void **smallIcons, int icons)
{
    (void)fileName; (void)iconIndex;
    if (icons < 1)
        return 0;
    if (largeIcons != NULL)
        largeIcons[0] = BlankIcon();
    if (smallIcons != NULL)
        smallIcons[0] = BlankIcon();
    return 1;
}

void *SHGetFileInfo(const char *path, unsigned int attributes, SHFILEINFO_HEAD *info, unsigned int infoSize, unsigned int flags)
{
    (void)path; (void)attributes; (void)infoSize;
    if (info == NULL || (flags & SHGFI_ICON) == 0)
        return NULL;
    info->hIcon = BlankIcon();
    return info->hIcon != NULL ? (void *)1 : NULL;
}

int DestroyIcon(void *icon)
{
    return icon != NULL && GdipDisposeImage(icon) == 0;
}
