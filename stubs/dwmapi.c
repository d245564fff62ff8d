/* Stand-in for Windows' dwmapi.dll (Desktop Window Manager), which Linux lacks.
   Only DwmGetWindowAttribute, which KyForm's screenshot mode calls. It answers as
   Windows does when desktop composition is off, so KyForm takes the window's own Bounds.
   Built off Windows into libdwmapi.so beside the exe, where Mono finds it for dwmapi.dll. */

#define DWM_E_COMPOSITIONDISABLED ((int)0x80263001)

int DwmGetWindowAttribute(void *hwnd, int attr, void *value, int size)
{
    (void)hwnd; (void)attr; (void)value; (void)size;
    return DWM_E_COMPOSITIONDISABLED;
}
