/*
 * Turns hex color text into a System.Drawing Color, with opaque black for bad input.
 */
using System.Drawing;
using System;
using System.Globalization;

namespace JSON.GTA.Utilities
{
    public class ColorUtility
    {
        /// <summary>
        /// 16进制颜色转换
        /// </summary>
        /// <param name="strHxColor">16进制颜色</param>
        /// <returns>Color</returns>
        public static Color ToColor(string strHxColor)
        {
            try
            {
                // A null text throws here and is caught, which also gives black.
                if (strHxColor.Length == 0)
                {
                    return Color.FromArgb(0, 0, 0);
                }

                // Reads alpha, red, green and blue from hex pairs after the first character:
                // "#FF102030" gives 255, 16, 32, 48, while "#102030" is too short, throws, and
                // gives black.
                return Color.FromArgb(Int32.Parse(strHxColor.Substring(1, 2), NumberStyles.AllowHexSpecifier),
                                 Int32.Parse(strHxColor.Substring(3, 2), NumberStyles.AllowHexSpecifier),
                                 Int32.Parse(strHxColor.Substring(5, 2), NumberStyles.AllowHexSpecifier),
                                 Int32.Parse(strHxColor.Substring(7, 2), NumberStyles.AllowHexSpecifier));
            }
            catch
            {
                return Color.FromArgb(0, 0, 0);
            }
        }
    }
}
