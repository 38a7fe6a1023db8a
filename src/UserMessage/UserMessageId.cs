/*
 * User message identifiers, with zero for Unknown, then Fullversion and QrBillCc.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.UserMessage
{
	public enum UserMessageId
	{

		Unknown = 0,
		Fullversion = 1,
		QrBillCc = 2

	}
}
