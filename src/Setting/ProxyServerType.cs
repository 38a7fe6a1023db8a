/*
 * Proxy choice numbered zero to two: none, the system proxy, or manual settings.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
	public enum ProxyServerType
	{

		None = 0,
		System = 1,
		Manual = 2

	}
}
