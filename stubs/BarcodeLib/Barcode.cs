// Stand-in for BarcodeLib (not served here): ZXing.Net (served) encodes the bars, drawn here as a
// picture of Width x Height, with the text below when IncludeLabel is set.
using System;
using System.Drawing;
using ZXing;
using ZXing.OneD;

namespace BarcodeLib
{
    public enum TYPE
    {
        CODE128,
    }

    public enum AlignmentPositions
    {
        CENTER,
        LEFT,
        RIGHT,
    }

    public class Barcode : IDisposable
    {
        public Barcode()
        {
            Width = 300;
            Height = 150;
            BackColor = Color.White;
            ForeColor = Color.Black;
            Alignment = AlignmentPositions.CENTER;
        }

        public int Width { get; set; }
        public int Height { get; set; }
        public bool IncludeLabel { get; set; }
        public bool StandardizeLabel { get; set; }
        public AlignmentPositions Alignment { get; set; }
        public RotateFlipType RotateFlipType { get; set; }
        public Color BackColor { get; set; }
        public Color ForeColor { get; set; }

        /// <summary>
        /// Each module is drawn at least one pixel wide, so a Width narrower than the code's
        /// modules throws.
        /// </summary>
        public Image Encode(TYPE type, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                throw new ArgumentException("Nothing to encode.", "data");
            }
            // The type argument is ignored and Code 128 is always drawn, whereas the real
            // BarcodeLib encodes whichever symbology the TYPE value names.
            var modules = new Code128Writer().encode(data);
            int moduleWidth = Width / modules.Length;
            if (moduleWidth < 1)
            {
                throw new InvalidOperationException("The barcode does not fit in the width of " + Width + " pixels.");
            }
            int barsWidth = moduleWidth * modules.Length;
            int left = Alignment == AlignmentPositions.LEFT ? 0 : Alignment == AlignmentPositions.RIGHT ? Width - barsWidth : (Width - barsWidth) / 2;
            var bitmap = new Bitmap(Width, Height);
            using (var g = Graphics.FromImage(bitmap))
            using (var fore = new SolidBrush(ForeColor))
            {
                g.Clear(BackColor);
                int barsHeight = Height;
                if (IncludeLabel)
                {
                    using (var font = new Font(FontFamily.GenericMonospace, 10))
                    {
                        var size = g.MeasureString(data, font);
                        barsHeight = Math.Max(1, Height - (int)Math.Ceiling(size.Height));
                        g.DrawString(data, font, fore, (Width - size.Width) / 2, barsHeight);
                    }
                }
                for (int i = 0; i < modules.Length; i++)
                {
                    if (modules[i])
                    {
                        g.FillRectangle(fore, left + i * moduleWidth, 0, moduleWidth, barsHeight);
                    }
                }
            }
            bitmap.RotateFlip(RotateFlipType);
            return bitmap;
        }

        public void Dispose()
        {
        }
    }
}
