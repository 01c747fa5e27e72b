// Stand-in for QrCode.Net (Gma.QrCodeNet, not served here): QRCoder (served) encodes the text;
// the matrix it gives is drawn here with the quiet zone asked for.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using QRCoder;

namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H,
    }

    /// <summary>The dark (true) and light modules of a code, without quiet zone.</summary>
    public class BitMatrix
    {
        private readonly bool[,] _modules;

        internal BitMatrix(bool[,] modules)
        {
            _modules = modules;
        }

        public int Width
        {
            get { return _modules.GetLength(0); }
        }

        public bool this[int x, int y]
        {
            get { return _modules[x, y]; }
        }
    }

    public class QrCode
    {
        internal QrCode(BitMatrix matrix)
        {
            Matrix = matrix;
        }

        public BitMatrix Matrix { get; private set; }
    }

    public class QrEncoder
    {
        private readonly ErrorCorrectionLevel _level;

        public QrEncoder(ErrorCorrectionLevel level)
        {
            _level = level;
        }

        /// <summary>False, with no code, when the text is empty or too long for a QR code.</summary>
        public bool TryEncode(string content, out QrCode qrCode)
        {
            qrCode = null;
            if (string.IsNullOrEmpty(content))
            {
                return false;
            }
            try
            {
                using (var generator = new QRCodeGenerator())
                using (var data = generator.CreateQrCode(content, (QRCodeGenerator.ECCLevel)(int)_level))
                {
                    // QRCoder's matrix carries a quiet zone of four modules on every side.
                    const int quiet = 4;
                    var size = data.ModuleMatrix.Count - 2 * quiet;
                    var modules = new bool[size, size];
                    for (int y = 0; y < size; y++)
                    {
                        for (int x = 0; x < size; x++)
                        {
                            modules[x, y] = data.ModuleMatrix[y + quiet][x + quiet];
                        }
                    }
                    qrCode = new QrCode(new BitMatrix(modules));
                    return true;
                }
            }
            catch (QRCoder.Exceptions.DataTooLongException)
            {
                return false;
            }
        }
    }
}

namespace Gma.QrCodeNet.Encoding.Windows.Render
{
    public enum QuietZoneModules
    {
        Zero = 0,
        Two = 2,
        Four = 4,
    }

    public class FixedModuleSize
    {
        public FixedModuleSize(int moduleSize, QuietZoneModules quietZoneModules)
        {
            ModuleSize = moduleSize;
            QuietZoneModules = quietZoneModules;
        }

        public int ModuleSize { get; private set; }

        public QuietZoneModules QuietZoneModules { get; private set; }
    }

    public class GraphicsRenderer
    {
        private readonly FixedModuleSize _size;

        public GraphicsRenderer(FixedModuleSize size)
        {
            _size = size;
        }

        /// <summary>Draws each module as a square of ModuleSize pixels inside the quiet zone.</summary>
        public void WriteToStream(BitMatrix matrix, ImageFormat format, Stream stream)
        {
            var quiet = (int)_size.QuietZoneModules;
            var pixels = (matrix.Width + 2 * quiet) * _size.ModuleSize;
            using (var bitmap = new Bitmap(pixels, pixels))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    for (int y = 0; y < matrix.Width; y++)
                    {
                        for (int x = 0; x < matrix.Width; x++)
                        {
                            if (matrix[x, y])
                            {
                                g.FillRectangle(Brushes.Black, (x + quiet) * _size.ModuleSize, (y + quiet) * _size.ModuleSize, _size.ModuleSize, _size.ModuleSize);
                            }
                        }
                    }
                }
                bitmap.Save(stream, format);
            }
        }
    }
}
