using JSON.GTA.BLL;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 类描述:上传图片的状态
    /// </summary>
    public enum UploadImageStatus
    {
        /// <summary>
        /// 上传图片出现异常
        /// </summary>
        EXCEPTION = 0,

        /// <summary>
        /// 容量已经满了
        /// </summary>
        NOCAPACITY = 1,

        /// <summary>
        /// 重复上传
        /// </summary>
        DUPLICATE = 2,

        /// <summary>
        /// 上传成功
        /// </summary>
        SUCCESS = 3
    }
}
