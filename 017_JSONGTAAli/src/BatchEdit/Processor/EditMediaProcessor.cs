/*
 * Points each product's video at the uploaded or online video named by the argument, and drops the
 * old video infos and media ID. A blank argument leaves the product unchanged, and VerifyArgument
 * reports it as an error message; an empty string from VerifyArgument means the argument is valid.
 */
using System;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 修改产品视频（Media 模型的第一项）：参数是批量修改窗口上传本地视频后的存放名（账号/guid.扩展名），
    /// 或网络视频的地址；商品的视频换成它，原视频的 ID 与封面不再沿用（保存时按 VideoUrl 上传）。
    /// </summary>
    class EditMediaProcessor : ProcessorBase<AliProduct, string>
    {
        public EditMediaProcessor(OnlineShop currentShop)
        {
            CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public override string DataTemplateKey
        {
            get { return "EditMediaProcessor"; }
        }

        public override string Title
        {
            get { return "修改视频"; }
        }

        protected override string GetArgumentDefault()
        {
            return null;
        }

        protected override AliProduct Process(AliProduct value, string argument)
        {
            // Whitespace-only counts as blank here, just as in VerifyArgument, so a product is not
            // given an empty video URL.
            if (!string.IsNullOrWhiteSpace(argument))
            {
                value.VideoUrl = argument;
                value.VideoInfos = null;
                value.MediaId = null;
            }
            return value;
        }

        protected override string VerifyArgument(string argument)
        {
            return string.IsNullOrWhiteSpace(argument) ? "请上传本地视频或网络视频" : string.Empty;
        }
    }
}
