/*
 * Holds the list of known receiving apps. Load imports them through any IConfigLoader and appends
 * the built-in generic app, which is also reachable statically as the default configuration
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class Repo
	{
		public App[] Apps { get; private set; } = new App[0];

		public void Load(IConfigLoader loader)
		{
			var importer = new ConfigImporter();
			// The generic app is added after the sorted imported apps, so it always comes last
			// whatever its display name.
			var apps = new List<App>(importer.Import(loader.Load()))
			{
				GenericApp
			};
			Apps = apps.ToArray();
		}

		public static bool IsUnknownApp(App app)
		{
			// Identity rests on the fixed id alone, so an imported app declaring the same id would
			// also count as unknown.
			return app.Id == s_UnknownAppId;
		}

		/// <summary>
		/// MainRes and s_UnknownAppId must stay declared above GenericApp. Static initializers run
		/// in textual order, and GenericApp's initializer reads both of them.
		/// </summary>
		private static readonly SingleAssemblyComponentResourceManager MainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));
		
		private static readonly string s_UnknownAppId = "00000000-0000-0000-0000-000000000000";

		/// <summary>
		/// Each of its two configs sends the raw scanned payload as a single content action: the
		/// variable named by KompletteKodierzeileRaw for Kodierzeile, and the one named by
		/// QrCodeRaw for Swiss QR bills.
		/// </summary>
		public static readonly App GenericApp = new App()
		{
			Configs = new []
			{
				new Config
				{
					Type = ConfigType.Kodierzeile
					,
					Actions = new Sequence.Sequence(new[] { new ContentAction(new Variable(new KompletteKodierzeileRaw().Name)) })
				}
				, new Config
				{
					Type = ConfigType.SwissQrBill
					 ,
					Actions = new Sequence.Sequence(new[] { new ContentAction(new Variable(new QrCodeRaw().Name)) })

				}
			}
			,
			DisplayName = MainRes.GetString("sendpayloaddirect")
			,
			Id = s_UnknownAppId
		};


	}
}
