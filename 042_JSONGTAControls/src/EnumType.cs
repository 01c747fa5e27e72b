/*
 * Enumerations for image formats, with zero as the unrecognized default, and for integer versus
 * double numbers.
 */
namespace JSON.GTA.Controls
{
    /// <summary>
    /// 图片格式枚举
    /// </summary>
    public enum ImageFormat
    {

        Unkown = 0,
        BMP = 1,
        JPG = 2,
        PNG = 3,
        TIF = 4,
        GIF = 5,
        WEBP = 6

    }
    public enum NumberType
    {
        Int,
        Double
    }
}
