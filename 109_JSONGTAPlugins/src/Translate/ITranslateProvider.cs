using System.ComponentModel.Composition;

namespace JSON.GTA.Plugins.Translate
{
    /// <summary>
    /// 翻译插件；插件目录（Plugins\Translate）里实现它的类由 TranslateHelper 通过 MEF 装配
    /// </summary>
    [InheritedExport]
    public interface ITranslateProvider
    {
        /// <summary>
        /// 名称，与设置 USETranslateProvider 比较
        /// </summary>
        string Title { get; }

        /// <summary>
        /// 不可用的插件装配后即被移除
        /// </summary>
        bool Enable { get; }

        string DefaultFromLanguage { get; }

        string DefaultToLanguage { get; }

        string Translate(string fromLanguage, string toLanguage, string text, ContentType contentType);

        /// <summary>
        /// 不经插件验证的翻译（TranslateHtmlHelper 逐段调用）
        /// </summary>
        string TranslateNoVerify(string fromLanguage, string toLanguage, string text, ContentType contentType);
    }

    /// <summary>
    /// 待翻译内容的类型：PureText 直接送翻译服务，其余按 HTML 只翻译其中的文本
    /// </summary>
    public enum ContentType
    {
        Text,
        Html,
        PureText,
    }

    /// <summary>
    /// 翻译插件支持的语言
    /// </summary>
    public class LanguageInfo
    {
        public LanguageInfo(string name, string code)
        {
            Name = name;
            Code = code;
        }

        public string Name { get; private set; }

        public string Code { get; private set; }

        /// <summary>
        /// 默认的源语言
        /// </summary>
        public bool FromDefault { get; set; }

        /// <summary>
        /// 默认的目标语言
        /// </summary>
        public bool ToDefault { get; set; }
    }
}
