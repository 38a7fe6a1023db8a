// Stand-in for the InputSimulator package (Windows-only, not served), written for this project.
namespace WindowsInput
{
    /// <summary>
    /// Entry point of the keyboard stand-in: it types nothing, it reports each key event on
    /// standard error.
    /// </summary>
    public class InputSimulator
    {
        public InputSimulator()
        {
            Keyboard = new KeyboardSimulator();
        }

        /// <summary>
        /// The keyboard that reports the key events.
        /// </summary>
        public IKeyboardSimulator Keyboard { get; }
    }
}
