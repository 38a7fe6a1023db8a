using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Identification
{
	/// <summary>
	/// Identifies an app by a part of its main window's title.
	/// </summary>
	internal class WindowTitleIdentification : IIdentification
	{
		public string Text { get; set; }

		public IAppDetectionStrategy Strategy => new WindowTitleStrategy(Text);
	}
}
