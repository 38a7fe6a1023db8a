/*
 * Identification contract that exposes an IAppDetectionStrategy through its read-only Strategy
 * property.
 */
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Identification
{
	interface IIdentification
	{

		IAppDetectionStrategy Strategy { get; }

	}
}
