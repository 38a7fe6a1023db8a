/*
 * Named variable contract whose Eval reports success and passes out a value for a text.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
	interface IVariable
	{

		string Name { get; }
		bool Eval(string text, out string value);

	}
}
