/*
 * Encodes a string as a QR code and returns it as PNG bytes, using medium error correction, a
 * two-module quiet zone and 12 pixels per module. When encoding fails nothing is written to the
 * stream, so the result is an empty array.
 */
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System.IO;
using System.Linq;


namespace JSON.GTA.BLL
{
    /// <summary>
    /// 二维码操作类
    /// </summary>
    public class QRCodeBLL
    {
        public QRCodeBLL()
        {
        }

        /// <summary>
        /// 生成二维码
        /// </summary>
        /// <param name="strContent">生成的链接或文字</param>
        /// <returns></returns>
        public static byte[] GetQRCode(string strContent)
        {
            using (MemoryStream MyStream = new MemoryStream())
            {

                ErrorCorrectionLevel Ecl = ErrorCorrectionLevel.M;//误差校正水平
                string Content = strContent;//待存储字符串
                QuietZoneModules quietZoneModules = QuietZoneModules.Two;//空白区域大小

                // Pixels per module; a larger value gives a larger, higher-resolution image.
                int ModuleSize = 12;//大小(值越大生成的二维码图片像素越高)
                QrEncoder QrEncoder = new QrEncoder(Ecl);
                QrCode QrCode;
                if (QrEncoder.TryEncode(Content, out QrCode))
                {

                    new GraphicsRenderer(new FixedModuleSize(ModuleSize, quietZoneModules)).
                        WriteToStream(QrCode.Matrix, System.Drawing.Imaging.ImageFormat.Png,
                            MyStream);
                }

                return MyStream.ToArray();
            }
        }
    }
}
