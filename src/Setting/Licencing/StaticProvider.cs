/*
 * A value provider backed by settings data, with two modes. Built with predefined settings, it
 * serves their license key read-only; built with user settings, it reads and writes the user's
 * license key. Each constructor sets exactly one of the two fields, and IsEditable, Get and Set
 * all branch on which one is set. Refresh does nothing, because Get reads the settings object on
 * every call.
 */
using System;
using System.Data.Common;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    internal class StaticProvider : IValueProvider
    {
        private readonly SettingData _userSpecific;
        private readonly PredefinedSettingData _predefined;

		public const string Key = "staticLicenseKey";


        public StaticProvider(PredefinedSettingData predefined)
        {
            _predefined = predefined ?? throw new ArgumentNullException(nameof(predefined));
        }

        public StaticProvider(SettingData userSpecific)
        {
            _userSpecific = userSpecific ?? throw new ArgumentNullException(nameof(userSpecific));
        }

        public bool IsEditable => _predefined == null;

        public void Refresh()
        {
            
        }

        public string Get()
        {
            if(_predefined == null)
            {
                return _userSpecific.LicenseKey;
            }
            return _predefined.LicenseKey;
        }

        public void Set(string unformatted)
        {
			// Predefined keys cannot be changed. A user key is stored exactly as passed, without
			// formatting.
			if(_predefined != null)
			{
				throw new InvalidOperationException("op");
			}
            _userSpecific.LicenseKey = unformatted;
        }
    }
}
