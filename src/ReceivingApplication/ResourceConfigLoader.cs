/*
 * Loads the configuration from an XML resource embedded in the assembly that contains Repo. The
 * resource name is Repo's namespace followed by ".Int.Repository.xml".
 */
using System.Resources;
using System.Xml.Serialization;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class ResourceConfigLoader : IConfigLoader
	{
		public config Load()
		{
			var t = typeof(Repo);
			using(var stream = t.Assembly.GetManifestResourceStream(t.Namespace + ".Int.Repository.xml"))
			{
				var ser = new XmlSerializer(typeof(config));
				return (config) ser.Deserialize(stream);
			}
		}
	}
}
