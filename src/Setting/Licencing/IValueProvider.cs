using System.Security.Permissions;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
	interface IValueProvider
	{

		bool IsEditable { get; }

		void Refresh(); //should be called after open and save

		string Get();
		/// <summary>
		/// Set takes unformatted input, while Get returns the value as stored.
		/// </summary>
		void Set(string unformatted);
	}
}
