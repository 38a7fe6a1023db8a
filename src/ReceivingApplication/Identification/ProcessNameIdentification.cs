using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Identification
{
	/// <summary>
	/// Identifies an app by the name of its process, e.g. "notepad" (no ".exe").
	/// </summary>
	internal class ProcessNameIdentification : IIdentification
	{
		public string ProcessName { get; set; }

		public IAppDetectionStrategy Strategy => new ProcessNameStrategy(ProcessName);
	}
}
