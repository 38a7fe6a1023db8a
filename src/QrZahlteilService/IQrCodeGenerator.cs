/*
 * Contract that renders a content string into a System.Drawing Bitmap through its single Create
 * call.
 */
using System.Drawing;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
	public interface IQrCodeGenerator
	{

		Bitmap Create(string content);

	}
}
