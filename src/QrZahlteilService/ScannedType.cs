/*
 * Kinds of scanned input, with zero reserved for Unknown, then QrCode and Kodierzeile.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
	public enum ScannedType
	{

		Unknown = 0,
		QrCode = 1,
		Kodierzeile = 2,

	}
}
