/*
 * Exception with a fixed message reporting that downloading an image failed.
 */
using System;

namespace JSON.GTA.Controls.Utilities
{
    public class InvalidImageUriException : Exception
    {
        public InvalidImageUriException()
            : base("下载图片时出错，请检查图片链接是否能正常访问")
        {

        }
    }
}
