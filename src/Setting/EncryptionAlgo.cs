/*
 * Encryption choices, with zero as Undefined, then Unencrypted and AES-256 in CBC mode.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
	public enum EncryptionAlgo
	{

		Undefined = 0,
		Unencrypted = 1,
		Aes256Cbc = 2

	}
}
