/*
 * Encodes a string as a 200 by 200 QR code bitmap using UTF-8, no ECI header and the highest error
 * correction level H, reusing one preconfigured BarcodeWriter for every Create call.
 */
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

namespace RenraNex.QrZahlteilScanner.WinUi
{
   internal class QrCodeGenerator : QrZahlteilService.IQrCodeGenerator
   {
      private readonly BarcodeWriter _gen = new BarcodeWriter();

      public QrCodeGenerator()
      {
         _gen.Format = BarcodeFormat.QR_CODE;
         _gen.Options = new QrCodeEncodingOptions
         {
            DisableECI = true,
            CharacterSet = "UTF-8",
            Width = 200,
            Height = 200,
            ErrorCorrection = ErrorCorrectionLevel.H
         };
      }

      public Bitmap Create(string content)
      {
         return _gen.Write(content);
      }
   }
}
