namespace RenraNex.QrZahlteilScanner.WinUi
{
    internal static class ShopPages
    {
        /// <summary>
        /// Placeholder address; the query is appended to it.
        /// </summary>
        public static readonly string CheckoutUrl = "https://shop.paymentslip.example/checkout";
    }
}
