/*
 * Reports a full image bank, carrying the bank size and the used size as public fields.
 */
namespace JSON.GTA.Ali.Exceptions
{
    /// <summary>
    /// 图片银行空间已满
    /// </summary>
    public class ImageBankFullException:System.Exception
    {
        /// <summary>
        /// 图片银行的大小
        /// </summary>
        public double BankSize;
        /// <summary>
        /// 已经使用的大小
        /// </summary>
        public double UsedSize;

        /// <summary>
        /// 实例化一个异常类型为图片银行空间已满
        /// </summary>
        public ImageBankFullException(double bankSize,double usedSize)
        {
            BankSize = bankSize;
            UsedSize = usedSize;
        }

        /// <summary>
        /// 消息标签
        /// </summary>
        public override string Message
        {
            get
            {
                // BankSize fills placeholder {0} and UsedSize fills {1} of the ImageBankFull
                // resource text, rebuilt on each read.
                return string.Format(Entity.RSEntity.ImageBankFull, BankSize, UsedSize);
            }
        }
    }
}
