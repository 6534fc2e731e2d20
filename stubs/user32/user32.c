/* Native stand-in for the Windows user32 ClipCursor that Start.Update calls every frame while the
   window is active. There is no user32 here: the cursor is not confined, the call returns. */
typedef struct { int left, top, right, bottom; } RECT;

void ClipCursor(const RECT *rect)
{
    (void)rect;
}
