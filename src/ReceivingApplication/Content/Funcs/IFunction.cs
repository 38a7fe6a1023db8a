/*
 * Named function contract that evaluates a text with an argument array into a result string.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
	interface IFunction
	{

		string Name { get; }

		string Eval(string text, Argument[] args);

	}
}
