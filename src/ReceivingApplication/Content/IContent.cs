/*
 * Content contract that resolves a text, returning success and the resolved string through an out
 * value.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content
{
	interface IContent
	{

		bool Resolve(string text, out string value);

	}
}
