// Stand-in for the InputSimulator package (Windows-only, not served), written for this project.
using System.Collections.Generic;
using WindowsInput.Native;

namespace WindowsInput
{
    /// <summary>
    /// Key events of a keyboard; each method returns the keyboard, so calls can be chained.
    /// </summary>
    public interface IKeyboardSimulator
    {
        /// <summary>
        /// Presses and releases the key.
        /// </summary>
        IKeyboardSimulator KeyPress(VirtualKeyCode keyCode);

        /// <summary>
        /// Holds the key down.
        /// </summary>
        IKeyboardSimulator KeyDown(VirtualKeyCode keyCode);

        /// <summary>
        /// Releases the key.
        /// </summary>
        IKeyboardSimulator KeyUp(VirtualKeyCode keyCode);

        /// <summary>
        /// Holds the modifiers down in order, presses the keys, then releases the modifiers in
        /// reverse order.
        /// </summary>
        IKeyboardSimulator ModifiedKeyStroke(IEnumerable<VirtualKeyCode> modifierKeyCodes, IEnumerable<VirtualKeyCode> keyCodes);
    }
}
