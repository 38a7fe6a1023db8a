/*
 * Holds one config type with its action sequence. GetDefault supplies the built-in generic app's
 * configuration for a scanned type as the fallback.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class Config
	{
		public ConfigType Type { get; set; }
		public Sequence.Sequence Actions { get; set; } = new Sequence.Sequence();

		public override string ToString()
		{
			return $"Config {Type}";
		}

		public static Config GetDefault(QrZahlteilService.ScannedType scannedType)
		{
			if(Repo.GenericApp.TryGetConfig(scannedType, out var result))
			{
				return result;
			}
			throw new ArgumentOutOfRangeException(nameof(Config) + "default", scannedType, null);
		}
	}
}
