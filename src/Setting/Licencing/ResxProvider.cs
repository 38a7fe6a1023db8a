/*
 * A read-only value provider whose value comes from the ServiceApiKey resource. Get returns null
 * until Refresh has run, and Set always throws.
 */
using System;
using System.Data.Common;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    internal class ResxProvider : IValueProvider
    {
		private string _apiKey;

	    public const string Key = "resx";

        public bool IsEditable => false;



        public void Refresh()
        {
	        _apiKey = MainRes.ServiceApiKey;
        }

        public string Get()
        {
            return _apiKey;
        }

        public void Set(string unformatted)
        {
            throw new InvalidOperationException("unable to set resx");
        }
    }
}
