/*
 * Translates the simulatorEngine attribute text to a SimulatorEngine by exact member name.
 * FrameworkSendKeys is the default used when the attribute is absent, and any unrecognized name
 * throws ArgumentException.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	internal static class SimulatorEngineHelper
	{
		public static SimulatorEngine Default => SimulatorEngine.FrameworkSendKeys;

		internal static SimulatorEngine FromKey(string key)
		{
			switch (key)
			{
				case nameof(SimulatorEngine.FrameworkSendKeys): return SimulatorEngine.FrameworkSendKeys;
				case nameof(SimulatorEngine.InputSimulator): return SimulatorEngine.InputSimulator;
			}
			throw new ArgumentException(key + " unknown");
		}
	}
}
