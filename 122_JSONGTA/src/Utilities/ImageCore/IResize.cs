using System.Drawing;

namespace JSON.GTA.Utilities.ImageCore
{
    /// <summary>
    /// 调整大小方法
    /// </summary>
    public interface IResize
    {
        /// <summary>
        /// 调整大小
        /// </summary>
        /// <returns>调整后图像</returns>
        Bitmap Resize(Image image);
        /// <summary>
        /// 调整大小时插入值的处理方式
        /// </summary>
        ResampleOption ResampleMode
        {
            // Read by Resize, so set it before calling Resize; its numeric values match
            // InterpolationMode members with the same numbers.
            get;
            set;
        }
    }
}
