using System;
using System.Drawing;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    internal static class GuiUtils
    {
        public static Icon GetProductIcon()
        {
            return MainRes.IcoProduct;
        }

        /// <summary>
        /// Scales a size given for 96 DPI to the screen's DPI.
        /// </summary>
        public static int GetScaled(int value)
        {
            using (var graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return (int) Math.Round(value * graphics.DpiX / 96f);
            }
        }
    }
}
