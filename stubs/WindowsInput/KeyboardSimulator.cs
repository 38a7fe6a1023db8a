// Stand-in for the InputSimulator package (Windows-only, not served), written for this project.
using System;
using System.Collections.Generic;
using System.Linq;
using WindowsInput.Native;

namespace WindowsInput
{
    /// <summary>
    /// Writes one line per key event to standard error, e.g. "key press VK_A" or
    /// "key down SHIFT", so a run shows what the receiving program would have been typed.
    /// </summary>
    internal class KeyboardSimulator : IKeyboardSimulator
    {
        public IKeyboardSimulator KeyPress(VirtualKeyCode keyCode)
        {
            return Report("press", keyCode);
        }

        public IKeyboardSimulator KeyDown(VirtualKeyCode keyCode)
        {
            return Report("down", keyCode);
        }

        public IKeyboardSimulator KeyUp(VirtualKeyCode keyCode)
        {
            return Report("up", keyCode);
        }

        public IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, IEnumerable<VirtualKeyCode> keyCodes)
        {
            var modifiers = modifierKeyCodes?.ToArray() ?? new VirtualKeyCode[0];
            foreach (var modifier in modifiers)
                KeyDown(modifier);
            foreach (var key in keyCodes ?? new VirtualKeyCode[0])
                KeyPress(key);
            foreach (var modifier in modifiers.Reverse())
                KeyUp(modifier);
            return this;
        }

        private IKeyboardSimulator Report(string keyEvent, VirtualKeyCode keyCode)
        {
            Console.Error.WriteLine("key " + keyEvent + " " + keyCode);
            return this;
        }
    }
}
