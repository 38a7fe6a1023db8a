/*
 * Sends hotkeys and text as simulated key events through one shared WindowsInput InputSimulator. A
 * hotkey is translated key by key into virtual key codes through a lookup table and sent as a
 * single modified keystroke. Text is split into lines and typed character by character, with
 * Return pressed between lines. A character that converts to a mapped key is pressed directly,
 * with Shift held for upper casing. Any other character is handed to FrameworkSendKeys, so both
 * simulators can send input within one line.
 */
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Input;
using WindowsInput.Native;

namespace RenraNex.QrZahlteilScanner.WinUi.InputSim
{
    class InputSimulatorLib : IInputSimulator
    {
        /// <summary>
        /// Static, so every instance and call of this class drives the same simulator.
        /// </summary>
        private static readonly WindowsInput.InputSimulator InputSim = new WindowsInput.InputSimulator();

        /// <summary>
        /// All keys are translated before any input is sent, so an unmapped key throws
        /// SendTextException and nothing is typed. Every code is passed as a modifier with no
        /// ordinary keys, so the library presses them down in array order and releases them in
        /// reverse. For example, LCONTROL then VK_C gives Ctrl down, C down, C up, Ctrl up.
        /// </summary>
        public void Text(HotKey hotkey)
        {
            var keys = new List<VirtualKeyCode>();
            foreach (var key in hotkey.Keys)
            {
                VirtualKeyCode? virtualKeyCode;
                if (!TryGetVirtualKeyCode(key, out virtualKeyCode))
                    throw new SendTextException(string.Format(Res.UnknownVirtualKey, key));
                keys.Add(virtualKeyCode.Value);
            }
            InputSim.Keyboard.ModifiedKeyStroke(keys.ToArray(), new VirtualKeyCode[0]);
        }

        /// <summary>
        /// Left and right modifiers keep their side here. Digits, letters, F1 to F12, Space,
        /// Separator, Decimal and a few editing and numpad keys are covered. Any other key returns
        /// false with a null value, which both callers check before using it.
        /// </summary>
        private static bool TryGetVirtualKeyCode(CasingKey key, out VirtualKeyCode? value)
        {
            var dictionary = new Dictionary<Key, VirtualKeyCode>()
            {
                {Key.LeftShift, VirtualKeyCode.LSHIFT},
                {Key.RightShift, VirtualKeyCode.RSHIFT},
                {Key.LeftCtrl, VirtualKeyCode.LCONTROL},
                {Key.RightCtrl, VirtualKeyCode.RCONTROL},
                {Key.LeftAlt, VirtualKeyCode.LMENU},
                {Key.RightAlt, VirtualKeyCode.RMENU},

                {Key.Return, VirtualKeyCode.RETURN},
                {Key.Tab, VirtualKeyCode.TAB},
                {Key.Insert, VirtualKeyCode.INSERT},
                {Key.Home, VirtualKeyCode.HOME},
                {Key.Escape, VirtualKeyCode.ESCAPE},
                {Key.Subtract, VirtualKeyCode.SUBTRACT},
                {Key.Multiply, VirtualKeyCode.MULTIPLY},
                {Key.Divide, VirtualKeyCode.DIVIDE},
                {Key.F1, VirtualKeyCode.F1},
                {Key.F2, VirtualKeyCode.F2},
                {Key.F3, VirtualKeyCode.F3},
                {Key.F4, VirtualKeyCode.F4},
                {Key.F5, VirtualKeyCode.F5},
                {Key.F6, VirtualKeyCode.F6},
                {Key.F7, VirtualKeyCode.F7},
                {Key.F8, VirtualKeyCode.F8},
                {Key.F9, VirtualKeyCode.F9},
                {Key.F10, VirtualKeyCode.F10},
                {Key.F11, VirtualKeyCode.F11},
                {Key.F12, VirtualKeyCode.F12},
                {Key.D0, VirtualKeyCode.VK_0},
                {Key.D1, VirtualKeyCode.VK_1},
                {Key.D2, VirtualKeyCode.VK_2},
                {Key.D3, VirtualKeyCode.VK_3},
                {Key.D4, VirtualKeyCode.VK_4},
                {Key.D5, VirtualKeyCode.VK_5},
                {Key.D6, VirtualKeyCode.VK_6},
                {Key.D7, VirtualKeyCode.VK_7},
                {Key.D8, VirtualKeyCode.VK_8},
                {Key.D9, VirtualKeyCode.VK_9},
                {Key.A, VirtualKeyCode.VK_A},
                {Key.B, VirtualKeyCode.VK_B},
                {Key.C, VirtualKeyCode.VK_C},
                {Key.D, VirtualKeyCode.VK_D},
                {Key.E, VirtualKeyCode.VK_E},
                {Key.F, VirtualKeyCode.VK_F},
                {Key.G, VirtualKeyCode.VK_G},
                {Key.H, VirtualKeyCode.VK_H},
                {Key.I, VirtualKeyCode.VK_I},
                {Key.J, VirtualKeyCode.VK_J},
                {Key.K, VirtualKeyCode.VK_K},
                {Key.L, VirtualKeyCode.VK_L},
                {Key.M, VirtualKeyCode.VK_M},
                {Key.N, VirtualKeyCode.VK_N},
                {Key.O, VirtualKeyCode.VK_O},
                {Key.P, VirtualKeyCode.VK_P},
                {Key.Q, VirtualKeyCode.VK_Q},
                {Key.R, VirtualKeyCode.VK_R},
                {Key.S, VirtualKeyCode.VK_S},
                {Key.T, VirtualKeyCode.VK_T},
                {Key.U, VirtualKeyCode.VK_U},
                {Key.V, VirtualKeyCode.VK_V},
                {Key.W, VirtualKeyCode.VK_W},
                {Key.X, VirtualKeyCode.VK_X},
                {Key.Y, VirtualKeyCode.VK_Y},
                {Key.Z, VirtualKeyCode.VK_Z},
                {Key.Space, VirtualKeyCode.SPACE},
                {Key.Separator, VirtualKeyCode.SEPARATOR},
                {Key.Decimal, VirtualKeyCode.DECIMAL}
            };

            if (dictionary.ContainsKey(key.Key))
            {
                value = dictionary[key.Key];
                return true;
            }
            value = null;
            return false;
        }


        /// <summary>
        /// Empty lines are skipped but still separated, and no Return follows the last line.
        /// Example: parts "ab", "", "cd" type a, b, Return, Return, c, d.
        /// </summary>
        public void Text(string text)
        {
            var lines = LinebreakNormalizer.Split(text);
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                if (line.Length > 0)
                    TextLine(line);
                if (i + 1 < lines.Length)
                    InputSim.Keyboard.KeyPress(VirtualKeyCode.RETURN);
            }
        }

        private void TextLine(string line)
        {
            foreach (char c in line)
            {
                // ConvertTo can return null. That case, and keys missing from the table, fall back
                // to a new FrameworkSendKeys per character, whose text path escapes the character
                // before sending.
                var casingKey = KeyAction.ConvertTo(c.ToString());
                VirtualKeyCode? virtualKeyCode;
                if (casingKey == null || !TryGetVirtualKeyCode(casingKey, out virtualKeyCode))
                {
                    var sendKeys = new FrameworkSendKeys();
                    sendKeys.Text(c.ToString());
                    continue;
                }
                // Shift is held only around this one press, so casing is set per character with
                // the generic SHIFT code. Example: a character converted to Key.A with upper
                // casing gives Shift down, A press, Shift up.
                if (casingKey.Casing == CharacterCasing.Upper)
                {
                    InputSim.Keyboard.KeyDown(VirtualKeyCode.SHIFT);
                }
                InputSim.Keyboard.KeyPress(virtualKeyCode.Value);
                if (casingKey.Casing == CharacterCasing.Upper)
                {
                    InputSim.Keyboard.KeyUp(VirtualKeyCode.SHIFT);
                }
            }
        }
    }
}
