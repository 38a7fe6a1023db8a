/*
 * Base for structured views of a scan. Subclasses supply ToShortText, from which file names are
 * built, and may override the QR bill and debtor lookups, which return empty results here. SaveAll
 * writes each picture as a numbered JPEG into a folder, plus the PDF when there is one. The
 * default extension and the dialog filter depend on whether the scan has a PDF.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    /// <summary>
    /// Structured view/transformation of the raw QR code
    /// </summary>
    public abstract class StructuredData
    {
        public static readonly string PictureFileExtension    = ".jpg";
        /// <summary>
        /// Taken from the extension of the default file name resource.
        /// </summary>
        public static readonly string PdfFileExtension = Path.GetExtension(MainRes.DefaultFileName);

        public string DefaultFileExtension => Data.HasPdf ? PdfFileExtension : PictureFileExtension;

        public ScannedData Data { get; }

        protected StructuredData(ScannedData qrData)
        {
            if (qrData == null)
                throw new ArgumentNullException("qrData");

            this.Data = qrData;
        }

        public void SaveAll(DirectoryInfo dir)
        {
            for (int i = 0; i < Data.Pictures.Length; i++)
            {
                // CreateFileName appends the PDF extension when a PDF exists, so it is replaced
                // with .jpg here. Pictures are numbered from 1.
                string fileName = Path.ChangeExtension(CreateFileName(i + 1), PictureFileExtension);
                Save(Data.Pictures[i], Path.Combine(dir.FullName, fileName));
            }

            if (Data.HasPdf)
            {
                // The PDF gets an unnumbered name with the default extension, which is the PDF one
                // here.
                SavePdf(Path.Combine(dir.FullName, CreateFileName()));
            }
        }

        public void Save(Image picture, string fileName)
        {
            picture.Save(fileName, ImageFormat.Jpeg);
        }

        public void SavePdf(string fileName)
        {
            using (FileStream fs = File.Create(fileName))
            {
                fs.Write(Data.Pdf, 0, Data.Pdf.Length);
            }
        }

        /// <summary>
        /// Creates a file name of the wanted data
        /// </summary>
        public string CreateFileName(int? counter = null)
        {
            string counterPostfix = counter == null ? String.Empty : string.Format("-{0}", counter);
            var builder = new StringBuilder();
            // The name is today's date in the current culture's default format, including the
            // midnight time, then an optional -n counter, an underscore and the short text.
            builder.Append(string.Format("{0}{1}_{2}", DateTime.Today, counterPostfix, ToShortText()));
            builder.Append(DefaultFileExtension);

            string fileName = builder.ToString();
            // Characters not allowed in file names become underscores, including any slashes or
            // colons the date format brings in.
            foreach (var c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, '_');

            return fileName;
        }

        /// <summary>
        /// Gets the file filter for the dialog to safe the data.  
        /// </summary>
        public string GetFileTypeFilter()
        {
            if (!Data.HasPdf)
                return MainRes.FileTypePictureFilter;

            return MainRes.FileTypePdfFilter;
        }

        public virtual QrBillCc[] GetQrBillCc()
        {
            return Array.Empty<QrBillCc>();
        }

        public virtual SwissQrBillAddress GetDebtorAddressOrNull()
        {
            return null;
        }

        /// <summary>
        /// Like a Wordpress slug; a short and shortened semantic description of the scan
        /// </summary>
        public abstract string ToShortText();
    }
}
