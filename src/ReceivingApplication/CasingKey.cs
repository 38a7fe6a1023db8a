/*
 * Pairs a keyboard key with a character casing and renders the key's enum name in that casing. For
 * example, Key.A with Lower gives "a".
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Input = System.Windows.Input;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	class CasingKey
	{
		public Input.Key	Key		{get;}
		public CharacterCasing	Casing	{get;}


		public CasingKey(Input.Key key, CharacterCasing casing)
		{
			Key		= key;
			Casing	= casing;
		}

		public string ToText()
		{
			var keyText = Key.ToString();

			switch(Casing)
			{
				case CharacterCasing.Normal: return keyText;
				case CharacterCasing.Upper	: return keyText.ToUpperInvariant();
				case CharacterCasing.Lower	: return keyText.ToLowerInvariant();
				default:
					// Reached only for a casing value outside the three named members, such as an
					// integer cast to the enum.
					throw new InvalidEnumArgumentException();
			}

		}

		public override string ToString()
		{
			return $@"{Key} as {Casing}";
		}
	}
}
