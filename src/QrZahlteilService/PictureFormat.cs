/*
 * Picture output choices: no pictures, separate pictures, or a PDF.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
	public enum PictureFormat
	{

		NoPictures,
		SeparatePictures,
		Pdf

	}
}
