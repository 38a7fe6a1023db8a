/*
 * Stand-in for the Windows user32.dll, written for this project: the few user32 functions the
 * program calls through [DllImport("user32.dll")] when it runs under Mono on Linux. The build
 * compiles it with gcc into libuser32.dll.so beside the exe, the name Mono looks for.
 * Windows itself uses the real user32.dll.
 */

/* DPI awareness is a Windows notion; X does no bitmap scaling, so there is nothing to do. */
int SetProcessDPIAware(void)
{
	return 1;
}

/*
 * Reports success, but registers nothing: a global hotkey cannot fire under X through this
 * stand-in, so WM_HOTKEY never arrives and the hotkey scan is only reachable from the menus.
 */
int RegisterHotKey(void *hWnd, int id, unsigned int fsModifiers, unsigned int vk)
{
	(void)hWnd;
	(void)id;
	(void)fsModifiers;
	(void)vk;
	return 1;
}

/* Nothing was registered, so there is nothing to release. */
int UnregisterHotKey(void *hWnd, int id)
{
	(void)hWnd;
	(void)id;
	return 1;
}
