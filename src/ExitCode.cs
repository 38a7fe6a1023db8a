/*
 * Process exit codes, with zero for success and distinct nonzero values for each other outcome.
 */
namespace RenraNex.QrZahlteilScanner.WinUi
{
	enum ExitCode
	{

		Success = 0,
		AgbRejected = 1,
		OtherInstanceRunning = 2,
		InternalError=3,
		SettingsCaused = 4,

	}
}
