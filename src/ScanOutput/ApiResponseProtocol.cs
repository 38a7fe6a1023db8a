namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    /// <summary>
    /// Event names of the API mode's output, written as numbers.
    /// </summary>
    internal enum ApiResponseProtocol
    {
        Reference = 1,
    }
}
