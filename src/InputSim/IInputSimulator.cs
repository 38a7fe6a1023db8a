using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;

namespace RenraNex.QrZahlteilScanner.WinUi.InputSim
{
	/// <summary>
	/// Abstracts keystroke simulation, so sequence actions need no concrete engine.
	/// </summary>
	interface IInputSimulator
	{

		void Text(HotKey hotkey);
		void Text(string text); //text formatting is not supported here. Text will be sent as text, not as key combinations.

	}
}
