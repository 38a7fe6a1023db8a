using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.UsageMode
{
	/// <summary>
	/// maps the frontend input from the command like to something api-related
	/// Code here should be versatile to also be usable from other UIs such as a PowerShell CmdLet etc.
	/// Frontend should not be covered here since it is focussed on the Winform WinUi
	/// For example the database could be covered here, since it is also settings related.
	/// </summary>
	interface IUsageModeParameter
	{

		/// <summary>
		/// Only getters are exposed, so callers cannot change the mode's values.
		/// </summary>
		bool CloseAfterScan { get; }

		/// <summary>
		/// Destination for scan results, which it receives as JsonOutput through Write.
		/// </summary>
		ScanOutput.IScanOutput Output { get; }

		bool TestData { get; }

		bool AcceptScannedBatch { get; }

	}
}
