/*
 * Describes one receiving application: an id, a display name, the rules that recognize it, and one
 * action configuration per config type. TryGetConfig maps a scanned type onto a config type and
 * picks the matching configuration.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Identification;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class App
	{
		/// <summary>
		/// for internal only
		/// </summary>
		public string Id { get; set; }

		/// <summary>
		/// display name 
		/// </summary> 
		public string DisplayName { get; set; }

		public Config[] Configs { get; set; }

		/// <summary>
		/// Defaults to an empty array, so an app built without identification rules can still be
		/// enumerated.
		/// </summary>
		public IIdentification[] Identification { get; set; } = new IIdentification[0];

		public bool TryGetConfig(QrZahlteilService.ScannedType type, out Config value)
		{
			var configTypeByScannedType = new Dictionary<QrZahlteilService.ScannedType, ConfigType>
			{
				{QrZahlteilService.ScannedType.Kodierzeile, ConfigType.Kodierzeile},
				{QrZahlteilService.ScannedType.QrCode, ConfigType.SwissQrBill}
			};
			// The dictionary indexer throws KeyNotFoundException for any scanned type other than
			// the two mapped ones. If several configs share one type, the first one wins.
			value = Configs.FirstOrDefault(o => o.Type == configTypeByScannedType[type]);
			return value != null;
		}

		public override string ToString()
		{
			return Id + " - " + DisplayName;
		}


	}
}
