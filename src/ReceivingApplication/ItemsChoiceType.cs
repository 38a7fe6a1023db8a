using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{

	[Serializable]
	[XmlType(IncludeInSchema = false)]
	[GeneratedCode("xsd", "4.8.3928.0")]
	public enum ItemsChoiceType
	{

		processName,
		windowTitle

	}

	[Serializable]
	[XmlType(IncludeInSchema = false)]
	[GeneratedCode("xsd", "4.8.3928.0")]
	public enum ItemsChoiceType1
	{

		content,
		key,
		sendtoclipboard,
		wait

	}
}
