/*
 * Takes a screenshot of every attached screen and reads all QR codes in them with ZXing, returning
 * their texts as ScannedData of type QrCode. The screenshots are first decoded at native size.
 * Only when no screen yields anything is each screenshot tried again at growing enlargements. All
 * bitmaps are disposed before returning, and codes whose text marks them as pairing codes are
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZXing;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi
{
   internal class QrCodeDecoder
   {
      public ScannedData[] DecodeFromScreens()
      {
         var scanResults = new List<ScannedData>();

         var bitmaps = new List<Bitmap>();
         foreach (var screen in Screen.AllScreens)
         {
            Bitmap fullSizeImage = new Bitmap(screen.Bounds.Width, screen.Bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(fullSizeImage))
            {
               // Screen.Bounds uses virtual desktop coordinates, so each screen's area is copied
               // to the bitmap's own origin 0,0.
               graphics.CopyFromScreen(screen.Bounds.X, screen.Bounds.Y, 0, 0, screen.Bounds.Size, CopyPixelOperation.SourceCopy);
            }

            bitmaps.Add(fullSizeImage);

            scanResults.AddRange(DecodeMultiple(fullSizeImage));
         }

         if (scanResults.Any())
         {
            foreach (var bitmap in bitmaps)
            {
               bitmap.Dispose();
            }
            return scanResults.ToArray();
         }

         foreach (var bitmap in bitmaps)
         {
            scanResults.AddRange(DecodeScaledImage(bitmap));
            bitmap.Dispose();
         }

         return scanResults.ToArray();
      }

      private IEnumerable<ScannedData> DecodeScaledImage(Bitmap bitmap)
      {
         for (int index = 2; index <= 10; index += 2)
         {
            // index values 2, 4, 6, 8 and 10 give scales 1.2, 1.4, 1.6, 1.8 and 2.0; the first
            // scale with any hit ends the search for this bitmap.
            var scale = 1 + (double)index / 10;
            using (var scaled = Resize(bitmap, scale))
            {
               var found = DecodeMultiple(scaled);
               if (found.Any())
               {
                  return found;
               }
            }
         }
         return Array.Empty<ScannedData>();
      }

      private static Bitmap Resize(Bitmap bmp, double scale)
      {
         // Convert.ToInt32 rounds to the nearest integer; for example, a width of 1920 at scale
         // 1.2 becomes 2304.
         var width = System.Convert.ToInt32(bmp.Width * scale);
         var height = System.Convert.ToInt32(bmp.Height * scale);
         var newImage = new Bitmap(width, height);
         using (var graphics = Graphics.FromImage(newImage))
         {
            graphics.DrawImage(bmp, 0, 0, width, height);
         }
         return newImage;
      }

      private ScannedData[] DecodeMultiple(Bitmap img)
      {
         var reader = new BarcodeReader();
         var texts = reader.DecodeMultiple(img);
         // ZXing returns null when nothing is found, which is turned into an empty array here.
         if (texts == null)
         {
            return Array.Empty<ScannedData>();
         }

         var dataList = new List<ScannedData>();
         foreach (var text in texts)
         {
            if (!LooksLikePairingCode(text.Text))
            {
               dataList.Add(new ScannedData(ScannedType.QrCode, text.Text));
            }
         }
         return dataList.ToArray();
      }

      /// <summary>
      /// Both markers must be present; text with only one of them still counts as a normal QR code.
      /// </summary>
      private static bool LooksLikePairingCode(string text)
      {
         return text.Contains("QrZS_") && text.Contains("_wants_to_pair_with_you");
      }
   }
}
