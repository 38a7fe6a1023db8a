/*
 * Enumerations naming the choices of graphics format, language, output size and separator line
 * style for generating a Swiss QR bill.
 */
namespace Codecrete.SwissQRBill.Generator
{
    public enum GraphicsFormat {

        SVG,
        PDF,
    }
    public enum Language {

        DE,
        FR,
        IT,
        EN,
    }
    public enum OutputSize {

        QrBillOnly,
        A4PortraitSheet,
        QrCodeOnly,
    }
    public enum SeparatorType {

        None,
        SolidLine,
        SolidLineWithScissors,
    }
}
