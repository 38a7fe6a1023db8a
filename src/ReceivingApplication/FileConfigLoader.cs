/*
 * Loads the configuration by deserializing an XML file with XmlSerializer. The path is fixed at
 * construction, and the file is opened and read again on every Load call.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class FileConfigLoader : IConfigLoader
	{
		private readonly FileInfo _file;

		public FileConfigLoader(FileInfo file)
		{
			_file = file ?? throw new ArgumentNullException(nameof(file));
		}
		public config Load()
		{
			using(var fs = File.OpenRead(_file.FullName))
			{
				var ser = new XmlSerializer(typeof(config));
				return (config) ser.Deserialize(fs);
			}
		}
	}
}
