/*
 * Window visibility states numbered zero to three: normal, minimized, minimized to tray, quit.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
	enum FormVisibility
	{

		Normal = 0,
		Minimized = 1,
		MinimizedToTray = 2,
		Quit = 3

	}
}
