/*
 * Turns hotkeys and plain text into key strings in the Windows Forms SendKeys format and sends
 * them to the active window with SendKeys.SendWait, which blocks until the keys are processed. The
 * hotkey path maps each key to a code through a lookup table, falling back to the key's own text,
 * and puts clause markers around the key that follows a run of modifiers. The text path normalizes
 * line breaks, then replaces, character by character, those with a special meaning in the format.
 * No state is kept between calls.
 */
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi.InputSim
{
    class FrameworkSendKeys : IInputSimulator
    {
        /// <summary>
        /// Builds the whole hotkey into one string and sends it in a single call. A null hotkey
        /// throws ArgumentNullException, and an empty Keys array sends an empty string.
        /// </summary>
        public void Text(HotKey hotkey)
        {
            if (hotkey == null)
                throw new ArgumentNullException("hotkey");

            // Set while a start clause is open; the end clause after the next non-modifier key
            // closes it.
            bool specialKeysCombined = false;
            var sendKeysText = new StringBuilder();
            for (int i = 0; i < hotkey.Keys.Length; i++)
            {
                var currentKey = hotkey.Keys[i];
                // Every key adds its code here before any marker, so a start clause always comes
                // after the modifier codes it groups.
                sendKeysText.Append(EncodeSpecialChars(currentKey));

                bool hasNext = (i + 1 < hotkey.Keys.Length);
                // A start clause opens only at the last modifier of a run. A modifier at the end
                // of the array opens none, and a key with no modifier before it gets no markers.
                // Example: Alt, Tab, Ctrl gives the Alt code, start clause, Tab text, end clause,
                // then the bare Ctrl code.
                if (IsModifierKey(currentKey) && hasNext)
                {
                    if (!IsModifierKey(hotkey.Keys[i + 1]))
                    {
                        specialKeysCombined = true;
                        sendKeysText.Append(ReceivingConst.SEND_KEYS_START_CLAUSE);
                    }
                }
                // Appends the end clause right after the first non-modifier key of a clause; for
                // Ctrl, Shift, F the result is the two modifier codes, the start clause, F's text,
                // then the end clause.
                if (specialKeysCombined && !IsModifierKey(currentKey))
                {
                    sendKeysText.Append(ReceivingConst.SEND_KEYS_END_CLAUSE);
                    specialKeysCombined = false;
                }
            }
            SendInternal(sendKeysText.ToString());
        }

        /// <summary>
        /// Only left and right Shift, Ctrl and Alt count, so no other key can open a clause.
        /// </summary>
        private bool IsModifierKey(CasingKey key)
        {
            return new HashSet<Key>()
                {
                    Key.LeftShift,
                    Key.RightShift,
                    Key.LeftCtrl,
                    Key.RightCtrl,
                    Key.LeftAlt,
                    Key.RightAlt
                }.Contains(key.Key);
        }

        /// <summary>
        /// Unlike the hotkey path, this text is escaped, so its characters are typed literally
        /// rather than read as format commands.
        /// </summary>
        public void Text(string text)
        {
            SendInternal(EncodeSpecialChars(LinebreakNormalizer.Normalize(text)));
        }

        private static void SendInternal(string text)
        {
            SendKeys.SendWait(text);
        }

        /// <summary>
        /// Keys outside the table, such as letters, fall back to CasingKey.ToText. Their text is
        /// appended without escaping.
        /// </summary>
        private static string EncodeSpecialChars(CasingKey key)
        {
            var dictionary = new Dictionary<Key, string>()
                {
                    {Key.LeftShift, ReceivingConst.SEND_KEYS_SHIFT},
                    {Key.RightShift, ReceivingConst.SEND_KEYS_SHIFT},
                    {Key.LeftCtrl, ReceivingConst.SEND_KEYS_CONTROL},
                    {Key.RightCtrl, ReceivingConst.SEND_KEYS_CONTROL},
                    {Key.LeftAlt, ReceivingConst.SEND_KEYS_ALT},
                    {Key.RightAlt, ReceivingConst.SEND_KEYS_ALT},

                    {Key.Return, ReceivingConst.SEND_KEYS_RETURN},
                    {Key.Tab, ReceivingConst.SEND_KEYS_TAB},
                    {Key.Escape, ReceivingConst.SEND_KEYS_ESCAPE},
                    {Key.Insert, ReceivingConst.SEND_KEYS_INSERT},
                    {Key.Home, ReceivingConst.SEND_KEYS_HOME},
                    {Key.Add, ReceivingConst.SEND_KEYS_ADD},
                    {Key.Subtract, ReceivingConst.SEND_KEYS_SUBTRACT},
                    {Key.Multiply, ReceivingConst.SEND_KEYS_MULTIPLY},
                    {Key.Divide, ReceivingConst.SEND_KEYS_DIVIDE},
                    {Key.F1, ReceivingConst.SEND_KEYS_F1},
                    {Key.F2, ReceivingConst.SEND_KEYS_F2},
                    {Key.F3, ReceivingConst.SEND_KEYS_F3},
                    {Key.F4, ReceivingConst.SEND_KEYS_F4},
                    {Key.F5, ReceivingConst.SEND_KEYS_F5},
                    {Key.F6, ReceivingConst.SEND_KEYS_F6},
                    {Key.F7, ReceivingConst.SEND_KEYS_F7},
                    {Key.F8, ReceivingConst.SEND_KEYS_F8},
                    {Key.F9, ReceivingConst.SEND_KEYS_F9},
                    {Key.F10, ReceivingConst.SEND_KEYS_F10},
                    {Key.F11, ReceivingConst.SEND_KEYS_F11},
                    {Key.F12, ReceivingConst.SEND_KEYS_F12},
                    {Key.D0, ReceivingConst.SEND_KEYS_0},
                    {Key.D1, ReceivingConst.SEND_KEYS_1},
                    {Key.D2, ReceivingConst.SEND_KEYS_2},
                    {Key.D3, ReceivingConst.SEND_KEYS_3},
                    {Key.D4, ReceivingConst.SEND_KEYS_4},
                    {Key.D5, ReceivingConst.SEND_KEYS_5},
                    {Key.D6, ReceivingConst.SEND_KEYS_6},
                    {Key.D7, ReceivingConst.SEND_KEYS_7},
                    {Key.D8, ReceivingConst.SEND_KEYS_8},
                    {Key.D9, ReceivingConst.SEND_KEYS_9},
                };

            if (!dictionary.ContainsKey(key.Key))
                return key.ToText();
            return dictionary[key.Key];
        }

        /// <summary>
        /// Each char becomes a one-character string for the lookup, so only table keys exactly one
        /// character long can match. Matched chars become their replacement and all others are
        /// copied unchanged. Example: "a~b" yields "a", the tilde's replacement, then "b".
        /// </summary>
        private static string EncodeSpecialChars(string text)
        {
            var dictionary = new Dictionary<string, string>()
                {
                    {ReceivingConst.SEND_KEYS_SHIFT, ReceivingConst.WIN_KEYBOARD_SHIFT},
                    {ReceivingConst.SEND_KEYS_CONTROL, ReceivingConst.WIN_KEYBOARD_CONTROL},
                    {ReceivingConst.SEND_KEYS_ALT, ReceivingConst.WIN_KEYBOARD_ALT},
                    {ReceivingConst.SEND_KEYS_OPEN_BRACE, ReceivingConst.WIN_KEYBOARD_OPEN_BRACE},
                    {ReceivingConst.SEND_KEYS_START_CLAUSE, ReceivingConst.WIN_KEYBOARD_START_CLAUSE},
                    {ReceivingConst.SEND_KEYS_END_CLAUSE, ReceivingConst.WIN_KEYBOARD_END_CLAUSE},
                    {ReceivingConst.SEND_KEYS_CLOSE_BRACE, ReceivingConst.WIN_KEYBOARD_CLOSE_BRACE},
                    {ReceivingConst.SEND_KEYS_TILDE, ReceivingConst.WIN_KEYBOARD_TILDE},
                };

            var sb = new StringBuilder();
            foreach (char c in text)
            {
                string currentText = c.ToString();
                if (dictionary.ContainsKey(currentText))
                {
                    currentText = dictionary[currentText];
                }
                sb.Append(currentText);
            }
            return sb.ToString();
        }
    }
}
