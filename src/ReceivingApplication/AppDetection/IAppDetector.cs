/*
 * Detector contract in the Try pattern: it returns whether an app was found and passes it out.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection
{

	interface IAppDetector
	{

		bool TryFind(out App value);

	}
}
