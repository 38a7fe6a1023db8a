/*
 * Choice of input engine: the framework SendKeys mechanism or an input simulator.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{

	enum SimulatorEngine
	{

		FrameworkSendKeys,
		InputSimulator

	}
}
