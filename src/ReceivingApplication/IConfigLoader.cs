/*
 * Loader contract whose single Load call returns a config instance.
 */
using System.Xml.Serialization;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	interface IConfigLoader
	{

		config Load();

	}
}
