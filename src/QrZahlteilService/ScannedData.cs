/*
 * Holds one scan result: its type, raw text, any number of pictures and an optional PDF. Pictures
 * can only be added, and Pictures returns a copy of the list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class ScannedData
    {
        public ScannedType Type { get; }

        public string Raw { get; private set; }

        public Image[] Pictures => _pictures.ToArray();

        /// <summary>
        /// Both the default empty array and null count as no PDF.
        /// </summary>
        public bool HasPdf => Pdf != null && Pdf.Length > 0;

        private readonly List<Image> _pictures = new List<Image>();

        public byte[] Pdf { get; set; } = new byte[0];

        private ScannedData(ScannedType type)
        {
            Type = type;
        }

        public ScannedData(ScannedType type, string raw) : this(type)
        {
            Raw = raw ?? throw new ArgumentNullException(nameof(raw));
        }

        /// <summary>
        /// Unlike the public constructor, this accepts a null raw value.
        /// </summary>
        public static ScannedData Create(ScannedType type, string rawDecoded)
        {
            return new ScannedData(type) { Raw = rawDecoded };
        }

        public void Add(Image picture)
        {
            if (picture == null)
            {
                throw new ArgumentNullException(nameof(picture));
            }
            _pictures.Add(picture);
        }

        /// <summary>
        /// Produces a scan with new raw text. The picture list is new but holds the same Image
        /// objects, and Pdf refers to the same array.
        /// </summary>
        public ScannedData Copy(string raw)
        {
            var copy = new ScannedData(Type, raw);
            foreach (var picture in Pictures)
            {
                copy.Add(picture);
            }
            copy.Pdf = Pdf;
            return copy;
        }
    }
}
