/*
 * A read-only value provider that takes its value from the first line of a text file, whose path
 * comes from the predefined settings' provider parameter. The path is checked at construction, but
 * the file is read only in Refresh. Get therefore returns null before the first Refresh and the
 * last line read afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.Common;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    internal class TextFileProvider : IValueProvider
    {
	    private readonly ValueProviderParameter _parameter;
	    private string _apiKey;

	    public const string Key = "textfile";

        public TextFileProvider(PredefinedSettingData predefined)
        {
            // A missing parameter throws ArgumentNullException and a missing path throws
            // ArgumentException, both before anything is stored.
            ValidateParameter(predefined?.ApiKeyProviderParameter);
            _parameter = predefined?.ApiKeyProviderParameter;
        }

	    private void ValidateParameter(ValueProviderParameter parameter)
	    {
		    if (parameter == null)
		    {
			    throw new ArgumentNullException(Key);
		    }

		    if (parameter.Path == null)
		    {
			    throw new ArgumentException(nameof(ValueProviderParameter.Path));
		    }
	    }

	    /// <summary>
	    /// Never assigned, so it always reads false.
	    /// </summary>
	    public bool IsEditable { get; }



	    public void Refresh()
        {
	        var apiKeyFileContent = File.ReadAllLines(_parameter.Path);
            // An empty file gives null. If ReadAllLines throws, for example for a missing file,
            // the previously read value stays in place.
            _apiKey = apiKeyFileContent.FirstOrDefault();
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
