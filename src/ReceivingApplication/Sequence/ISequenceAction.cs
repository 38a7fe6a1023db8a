/*
 * Sequence step contract that performs its action for a text through a given input simulator.
 */
using RenraNex.QrZahlteilScanner.WinUi.InputSim;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{

	interface ISequenceAction
	{

		void Perform(IInputSimulator sim, string text);

	}
}
