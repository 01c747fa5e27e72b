using System;
using JSON.GTA.Plugins.Translate;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 单条翻译（034 ProductViewModel 的 TranslateInfo；017 CaptureDataViewModels.TranslateSingle 用它）
    /// </summary>
    public partial class ProductViewModel
    {
        public class TranslateInfo
        {
            public TranslateInfo(string text, ContentType type, Action<TranslateInfo> callback)
            {
                this.Text = text;
                this.Type = type;
                this.Callback = callback;
            }

            /// <summary>
            /// 获取或设置要翻译的文本
            /// </summary>
            public string Text { get; set; }

            /// <summary>
            /// 翻译完毕后执行的委托
            /// </summary>
            public Action<TranslateInfo> Callback { get; private set; }

            /// <summary>
            /// 翻译的文本类型
            /// </summary>
            public ContentType Type { get; private set; }

            /// <summary>
            /// 获取或设置是否翻译成功
            /// </summary>
            public bool IsSucceed { get; set; }
        }
    }
}
