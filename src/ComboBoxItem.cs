namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// A combo box entry: the shown text and the value it stands for.
    /// </summary>
    internal class ComboBoxItem
    {
        public string Text { get; }

        public object Value { get; }

        public ComboBoxItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public override string ToString() => Text;
    }
}
