/*
 * Configuration kinds, one for Kodierzeile input and one for Swiss QR bill input.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{

	enum ConfigType
	{

		Kodierzeile,
		SwissQrBill

	}
}
