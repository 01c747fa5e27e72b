/*
 * Wraps a caller-supplied failure text. Message returns that text rather than the base exception's
 * message, which is never given it.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 图片上传失败异常
    /// </summary>
    public class ImageUploadFailException : JSON.GTA.Exceptions.NORSALIOException
    {
        private string message;

        /// <summary>
        /// 实例化一个异常类型为图片上传失败的异常
        /// </summary>
        /// <param name="message">失败消息</param>
        public ImageUploadFailException(string message)
        {
            this.message = message;
        }

        /// <summary>
        /// 消息标签
        /// </summary>
        public override string Message
        {
            get
            {
                // This is null if the caller passed null.
                return this.message;
            }
        }
    }
}
