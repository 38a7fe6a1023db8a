/*
 * Turns the XML-deserialized configuration into App objects. Each application element becomes an
 * App with its identification rules and per-type configs, sorted by display name. A config's
 * action sequence is built from its own actions and, when copyOf is set, also from the same-type
 * actions of another application. The serializer's choice arrays are read pairwise: the element
 * name at index i decides how the value at index i is interpreted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Identification;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	internal class ConfigImporter
	{
		internal App[] Import(config config)
		{
			var list = new List<App>();
			foreach(var app in config.application)
			{
				list.Add(new App
				{
					Id				= app.id
					, DisplayName		= app.displayName
					, Identification	= ToIdentification(app.identification) 
					, Configs			= ToConfigs(config, app.config)
				});
			}
			// OrderBy is stable, so apps with equal display names keep their file order.
			return list.OrderBy(o => o.DisplayName).ToArray();
		}

		private static IIdentification[] ToIdentification(appIdentification identification)
		{
			// A missing identification element, or one with no children, yields an empty array
			// rather than null.
			if(identification?.Items == null)
			{
				return new IIdentification[0]; 
			}
			var result = new List<IIdentification>();
			for(var i = 0; i < identification.Items.Length; i++)
			{
				// Items and ItemsElementName are parallel arrays filled through
				// XmlChoiceIdentifier. The name tells whether the string is a process name or a
				// window title; any other name throws ArgumentException.
				result.Add(CreateIdentification(identification.ItemsElementName[i], identification.Items[i]));
			}
			return result.ToArray();
		}

		private static IIdentification CreateIdentification(ItemsChoiceType type, string value)
		{
			switch(type)
			{
				case ItemsChoiceType.processName : return new ProcessNameIdentification{ProcessName = value};
				case ItemsChoiceType.windowTitle : return new WindowTitleIdentification{Text = value};
				default:
					throw new ArgumentException($"{type}");
			}
		}

		private static Config[] ToConfigs(config config, configApplicationConfig[] configs)
		{
			var list = new List<Config>();
			foreach(var appConfig in configs)
			{
				var item = new Config
				{
					Type = ConfigTypeHelper.FromKey(appConfig.type)
				};

				if(appConfig.actions != null)
				{
					// Own actions are read first, so copied actions are appended after them in the
					// same sequence.
					ReadSequence(item.Actions, appConfig.actions);
				}

				if(appConfig.copyOf != null)
				{
					// The source must be exactly one application with that id holding exactly one
					// config of the same type, or Single throws InvalidOperationException. Only
					// the source's own actions element is read, so a copyOf inside the source is
					// not followed. When the copied actions exist, their engine setting, or the
					// default if they name none, replaces the one taken from the own actions.
					var copiedActions = config.application
						.Single(app => app.id == appConfig.copyOf.applicationId).config
						.Single(cfg => cfg.type == appConfig.type)
						.actions;
					ReadSequence(item.Actions, copiedActions);
				}
				list.Add(item);
			}
			return list.ToArray();
		}

		private static ContentAction ReadContent(string content)
		{
			// Trimmed text that VariableResolver recognizes becomes a variable. Anything else,
			// including an unknown variable name, is taken as a formula.
			var trimmed = content.Trim();

			var resolver = new VariableResolver();
			if(resolver.IsKnown(trimmed))
			{
				return new ContentAction(new Content.Variable(trimmed));
			}
			return new ContentAction(new Content.Formula(trimmed));
		}

		private static ISequenceAction ReadSendToClipboard(string content)
		{
			// Reuses content parsing and keeps only the parsed IContent, wrapped in a clipboard
			// action.
			return new SendToClipboardAction(ReadContent(content).Content);
		}

		private static void ReadSequence(Sequence.Sequence sequence, actionSequence actions)
		{
			if(actions == null)
			{
				return;
			}
			// The engine is set whenever an actions element exists, falling back to the default
			// when the attribute is absent. An unknown name throws ArgumentException from FromKey.
			sequence.SimulatorEngine = actions.simulatorEngine == null
				? SimulatorEngineHelper.Default
				: SimulatorEngineHelper.FromKey(actions.simulatorEngine);
			// An actions element with no children leaves the sequence without steps, but with its
			// engine already set.
			if(actions.Items == null)
			{
				return;
			}
			for(var i = 0; i < actions.Items.Length; i++)
			{
				sequence.Add(CreateAction(actions.ItemsElementName[i], actions.Items[i]));
			}
		}

		private static ISequenceAction CreateAction(ItemsChoiceType1 type, string value)
		{
			switch(type)
			{
				case ItemsChoiceType1.content   : return ReadContent(value);
				case ItemsChoiceType1.sendtoclipboard   : return ReadSendToClipboard(value);
				case ItemsChoiceType1.key : return new KeyAction { KeyText = value};
				// The value is read as milliseconds: "500" gives a half-second wait. Non-numeric
				// text throws FormatException, and values beyond the int range throw
				// OverflowException.
				case ItemsChoiceType1.wait: return new Wait  {Time = TimeSpan.FromMilliseconds(int.Parse(value))};
				default:
					throw new ArgumentOutOfRangeException(nameof(type), type, null);
			}
		}
	}

}
