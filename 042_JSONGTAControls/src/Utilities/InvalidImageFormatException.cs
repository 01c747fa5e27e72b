/*
 * Exception with a fixed message reporting that the image format is unsupported.
 */
using System;

namespace JSON.GTA.Controls.Utilities
{
    public class InvalidImageFormatException : Exception
    {
        public InvalidImageFormatException()
            : base("不支持当前图片格式，请联系客服。")
        {
        }
    }
}
