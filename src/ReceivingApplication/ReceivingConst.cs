namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	/// <summary>
	/// The SendKeys syntax that FrameworkSendKeys writes: the SEND_KEYS_* codes of keys and
	/// modifiers, and the WIN_KEYBOARD_* escapes that make SendKeys type a syntax character as
	/// itself.
	/// </summary>
	internal static class ReceivingConst
	{
		/// <summary>
		/// The modifier code SendKeys reads as Shift, and as a character in text the plus sign.
		/// </summary>
		public const string SEND_KEYS_SHIFT			= "+";
		/// <summary>
		/// The modifier code SendKeys reads as Ctrl, and as a character in text the caret.
		/// </summary>
		public const string SEND_KEYS_CONTROL		= "^";
		/// <summary>
		/// The modifier code SendKeys reads as Alt, and as a character in text the percent sign.
		/// </summary>
		public const string SEND_KEYS_ALT			= "%";
		/// <summary>
		/// The opening brace, which starts a braced key code such as {ENTER} in SendKeys.
		/// </summary>
		public const string SEND_KEYS_OPEN_BRACE			= "{";
		/// <summary>
		/// Groups the keys that the preceding modifiers hold, e.g. ^(v).
		/// </summary>
		public const string SEND_KEYS_START_CLAUSE	= "(";
		public const string SEND_KEYS_END_CLAUSE		= ")";
		/// <summary>
		/// The closing brace, which ends a braced key code.
		/// </summary>
		public const string SEND_KEYS_CLOSE_BRACE		= "}";
		/// <summary>
		/// The tilde, which SendKeys reads as Enter.
		/// </summary>
		public const string SEND_KEYS_TILDE			= "~";

		public const string SEND_KEYS_RETURN		= "{ENTER}";
		public const string SEND_KEYS_TAB			= "{TAB}";
		public const string SEND_KEYS_ESCAPE		= "{ESC}";
		public const string SEND_KEYS_INSERT		= "{INSERT}";
		public const string SEND_KEYS_HOME			= "{HOME}";
		public const string SEND_KEYS_ADD			= "{ADD}";
		public const string SEND_KEYS_SUBTRACT		= "{SUBTRACT}";
		public const string SEND_KEYS_MULTIPLY		= "{MULTIPLY}";
		public const string SEND_KEYS_DIVIDE		= "{DIVIDE}";
		public const string SEND_KEYS_F1			= "{F1}";
		public const string SEND_KEYS_F2			= "{F2}";
		public const string SEND_KEYS_F3			= "{F3}";
		public const string SEND_KEYS_F4			= "{F4}";
		public const string SEND_KEYS_F5			= "{F5}";
		public const string SEND_KEYS_F6			= "{F6}";
		public const string SEND_KEYS_F7			= "{F7}";
		public const string SEND_KEYS_F8			= "{F8}";
		public const string SEND_KEYS_F9			= "{F9}";
		public const string SEND_KEYS_F10			= "{F10}";
		public const string SEND_KEYS_F11			= "{F11}";
		public const string SEND_KEYS_F12			= "{F12}";
		public const string SEND_KEYS_0				= "0";
		public const string SEND_KEYS_1				= "1";
		public const string SEND_KEYS_2				= "2";
		public const string SEND_KEYS_3				= "3";
		public const string SEND_KEYS_4				= "4";
		public const string SEND_KEYS_5				= "5";
		public const string SEND_KEYS_6				= "6";
		public const string SEND_KEYS_7				= "7";
		public const string SEND_KEYS_8				= "8";
		public const string SEND_KEYS_9				= "9";

		// The escapes: a syntax character in braces is typed as itself.
		public const string WIN_KEYBOARD_SHIFT			= "{+}";
		public const string WIN_KEYBOARD_CONTROL		= "{^}";
		public const string WIN_KEYBOARD_ALT			= "{%}";
		public const string WIN_KEYBOARD_OPEN_BRACE			= "{{}";
		public const string WIN_KEYBOARD_START_CLAUSE	= "{(}";
		public const string WIN_KEYBOARD_END_CLAUSE		= "{)}";
		public const string WIN_KEYBOARD_CLOSE_BRACE		= "{}}";
		public const string WIN_KEYBOARD_TILDE			= "{~}";
	}
}
