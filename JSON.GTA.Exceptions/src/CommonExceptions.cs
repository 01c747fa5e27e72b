/*
 * Declares the business exceptions most callers throw. Most derive from NORSALIOException and fix
 * a user-facing message in a parameterless constructor, so throwing one needs no text.
 * PauseTaskException derives directly from BaseException, so a handler that catches
 * NORSALIOException does not catch it. The ones that take arguments pass the caller's text on,
 * keep an extra value in a property with a private setter, or fold an inner exception's message
 * into their own text.
 */
using System;

namespace JSON.GTA.Exceptions
{
    /// <summary>
    /// 插件已过期（未购买或试用结束）
    /// </summary>
    [Serializable]
    public class PluginExpiredException : NORSALIOException
    {
        public PluginExpiredException()
            : base("插件已过期，请购买后使用")
        { }
    }

    /// <summary>
    /// 找不到或加载不了某平台的实现
    /// </summary>
    [Serializable]
    public class NotSuportThePlatformException : NORSALIOException
    {
        /// <summary>
        /// The assembly name appears only in the message; only the platform is kept, in Platform.
        /// </summary>
        public NotSuportThePlatformException(string platform, string assembly)
            : base(string.Format("不支持平台 {0}（{1}）", platform, assembly))
        {
            Platform = platform;
        }

        public string Platform { get; private set; }
    }

    /// <summary>
    /// 未签署运费先付协议
    /// </summary>
    [Serializable]
    public class NotSignedShippingFeeAgreementException : NORSALIOException
    {
        public NotSignedShippingFeeAgreementException()
            : base("未签署运费先付协议")
        { }
    }

    /// <summary>
    /// 未签署菜鸟发货协议
    /// </summary>
    [Serializable]
    public class NotSignedRookieDeliveryAgreementException : NORSALIOException
    {
        public NotSignedRookieDeliveryAgreementException()
            : base("未签署菜鸟发货协议")
        { }
    }

    /// <summary>
    /// 要更新的数据不存在
    /// </summary>
    [Serializable]
    public class NotFoundUpdatedDataException : NORSALIOException
    {
        public NotFoundUpdatedDataException()
            : base("没有找到要更新的数据")
        { }
    }

    /// <summary>
    /// 网店地址无效
    /// </summary>
    [Serializable]
    public class InvalidSiteException : NORSALIOException
    {
        public InvalidSiteException()
            : base("无效的网店地址")
        { }
    }

    /// <summary>
    /// 基础数据初始化失败
    /// </summary>
    [Serializable]
    public class InitializingFailedException : NORSALIOException
    {
        public InitializingFailedException()
            : base("初始化失败")
        { }
    }

    /// <summary>
    /// 请求被劫持（返回的不是服务的内容），可重试
    /// </summary>
    [Serializable]
    public class HijackedException : NORSALIOException
    {
        public HijackedException()
            : base("网络请求被劫持")
        { }
    }

    /// <summary>
    /// 可绑定的网店数量已满
    /// </summary>
    [Serializable]
    public class ExceedMaxShopCountException : NORSALIOException
    {
        public ExceedMaxShopCountException()
            : base("可绑定网店账号的数量不够")
        { }
    }

    /// <summary>
    /// 打印模板错误
    /// </summary>
    [Serializable]
    public class ErrorReportTemplateException : NORSALIOException
    {
        public ErrorReportTemplateException()
            : base("打印模板错误")
        { }
    }

    /// <summary>
    /// 下载文件失败
    /// </summary>
    [Serializable]
    public class DownloadFileException : NORSALIOException
    {
        /// <summary>
        /// Takes its whole message from the caller and keeps the cause as the inner exception; it
        /// adds no state.
        /// </summary>
        public DownloadFileException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }

    /// <summary>
    /// 数据重复（违反唯一约束）
    /// </summary>
    [Serializable]
    public class UniqueException : NORSALIOException
    {
        public UniqueException()
            : base("已存在相同的数据")
        { }
    }

    /// <summary>
    /// 任务被暂停（GTATask.CheckIsPause 抛出）
    /// </summary>
    [Serializable]
    public class PauseTaskException : BaseException
    {
        public PauseTaskException()
            : base("任务已暂停")
        { }
    }

    /// <summary>
    /// 产品已保存，但图片保存失败；SaveProduct 为已保存的产品
    /// </summary>
    [Serializable]
    public class SaveProductImagesErrorException : NORSALIOException
    {
        /// <summary>
        /// A null inner exception leaves the text after the colon empty; otherwise the inner
        /// message follows it. The saved product is stored as object, so a handler must cast it
        /// back to use it.
        /// </summary>
        public SaveProductImagesErrorException(object saveProduct, Exception innerException)
            : base("产品图片保存失败：" + (innerException == null ? string.Empty : innerException.Message), innerException)
        {
            SaveProduct = saveProduct;
        }

        public object SaveProduct { get; private set; }
    }

    /// <summary>
    /// 图片上传失败；position 说明是哪张图片
    /// </summary>
    [Serializable]
    public class UploadImageException : NORSALIOException
    {
        /// <summary>
        /// The message is position followed by the failure text, and a null inner exception puts
        /// imageUri where the reason would be. For example, position "Main image" with uri "a.jpg"
        /// and no inner exception gives "Main image上传失败：a.jpg". The uri is kept in ImageUri in both
        /// cases.
        /// </summary>
        public UploadImageException(string imageUri, string position, Exception innerException)
            : base(string.Format("{0}上传失败：{1}", position, innerException == null ? imageUri : innerException.Message), innerException)
        {
            ImageUri = imageUri;
        }

        public string ImageUri { get; private set; }
    }
}

namespace JSON.GTA
{
    /// <summary>
    /// 名称已存在（保存同名的模板等）
    /// </summary>
    [System.Serializable]
    public class NameAlreadyExistsException : JSON.GTA.Exceptions.NORSALIOException
    {
        /// <summary>
        /// Sits in the JSON.GTA namespace rather than JSON.GTA.Exceptions, so code that catches it
        /// by name needs that namespace. Its message comes entirely from the caller.
        /// </summary>
        public NameAlreadyExistsException(string message)
            : base(message)
        { }
    }
}
