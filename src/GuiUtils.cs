using System;
using System.Diagnostics;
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
        /// Opens an address in the browser. Mono does not hand an address to the desktop's opener
        /// itself, so there it goes to xdg-open.
        /// </summary>
        public static void OpenUrl(string url)
        {
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                Process.Start("xdg-open", "\"" + url + "\"");
                return;
            }

            Process.Start(url);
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
