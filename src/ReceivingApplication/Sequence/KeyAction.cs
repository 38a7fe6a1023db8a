using System;
using System.Windows.Forms;
using System.Windows.Input;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence
{
	/// <summary>
	/// Sends one key or key combination, e.g. "Tab" or "LeftCtrl+v"; the scanned text is not used.
	/// </summary>
	internal class KeyAction : ISequenceAction
	{
		private string _keyText;

		private HotKey _hotKey = new HotKey();

		/// <summary>
		/// Names of <see cref="Key"/> joined by '+', spaces around the '+' allowed (the form
		/// <see cref="HotKey.ToString"/> writes). A single letter keeps its case, so "v" is the
		/// plain key and "V" the key with Shift.
		/// </summary>
		/// <exception cref="ArgumentException">When a name is not a key.</exception>
		public string KeyText
		{
			get => _keyText;
			set
			{
				_hotKey		= Parse(value);
				_keyText	= value;
			}
		}

		public void Perform(IInputSimulator sim, string text)
		{
			sim.Text(_hotKey);
		}

		/// <summary>
		/// The key of one character: a letter with its case, a digit as D0..D9, a space as Space.
		/// Any other text gives null.
		/// </summary>
		public static CasingKey ConvertTo(string character)
		{
			if(character == null || character.Length != 1)
			{
				return null;
			}
			var c = character[0];
			if(c >= 'a' && c <= 'z')
			{
				return new CasingKey(Key.A + (c - 'a'), CharacterCasing.Lower);
			}
			if(c >= 'A' && c <= 'Z')
			{
				return new CasingKey(Key.A + (c - 'A'), CharacterCasing.Upper);
			}
			if(c >= '0' && c <= '9')
			{
				return new CasingKey(Key.D0 + (c - '0'), CharacterCasing.Normal);
			}
			if(c == ' ')
			{
				return new CasingKey(Key.Space, CharacterCasing.Normal);
			}
			return null;
		}

		private static HotKey Parse(string keyText)
		{
			if(keyText == null)
			{
				throw new ArgumentNullException(nameof(keyText));
			}
			var hotKey = new HotKey();
			foreach(var part in keyText.Split('+'))
			{
				hotKey.Add(ParseKey(part.Trim()));
			}
			return hotKey;
		}

		private static CasingKey ParseKey(string name)
		{
			// A single letter is a character key: its case is what gets typed.
			var letter = name.Length == 1 && char.IsLetter(name[0]) ? ConvertTo(name) : null;
			if(letter != null)
			{
				return letter;
			}
			// Names only: Enum.TryParse would also take numbers such as "5".
			if(name.Length > 0 && char.IsLetter(name[0]) && Enum.TryParse(name, true, out Key key))
			{
				return new CasingKey(key, CharacterCasing.Normal);
			}
			throw new ArgumentException(name + " unknown");
		}
	}
}
