/*
 * Contract for converting strings to byte arrays and back, alongside its Secret and IV byte
 * arrays.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
	public interface IEncryption
	{

		byte[] Secret { get; }
		byte[] IV { get; }

		byte[] Encrypt(string value);
		string Decrypt(byte[] value);

	}
}
