/*
 * Clears video data for two models through one processor typed on object. With isPosterUrl set, it
 * replaces the value, a cover URL, with null. Otherwise it blanks the video URL, video infos and
 * media ID on an AliProduct and returns that same instance.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 清空视频（Media 模型，值为商品）或视频封面图地址（MediaImageUrl 模型，值为地址）：两个模型的值类型不同，
    /// 故按 object 处理。参数只是显示的说明文字。
    /// </summary>
    class ClearMediaProcessor : ProcessorBase<object, string>
    {
        private readonly bool _isPosterUrl;

        public ClearMediaProcessor(bool isPosterUrl)
        {
            _isPosterUrl = isPosterUrl;
        }

        public override string DataTemplateKey
        {
            get { return "ClearMediaProcessor"; }
        }

        public override string Title
        {
            get { return _isPosterUrl ? "清空视频封面图" : "清空视频"; }
        }

        protected override string GetArgumentDefault()
        {
            return Title;
        }

        protected override object Process(object value, string argument)
        {
            if (_isPosterUrl)
            {
                return null;
            }
            // A value that is not an AliProduct passes through unchanged.
            var product = value as AliProduct;
            if (product != null)
            {
                product.VideoUrl = null;
                product.VideoInfos = null;
                product.MediaId = null;
            }
            return value;
        }
    }
}
