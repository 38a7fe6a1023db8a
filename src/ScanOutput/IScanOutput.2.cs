using System.Xml.Serialization;

namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
	interface IScanOutput
	{

		string DisplayText { get; }

		/// <summary>
		/// Receives the finished JsonOutput; each output decides where it goes.
		/// </summary>
		void Write(JsonOutput output);

	}
}
