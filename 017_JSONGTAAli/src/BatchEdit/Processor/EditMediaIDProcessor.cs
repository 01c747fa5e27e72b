/*
 * Sets the media id of a product's first video from a text argument, creating a single video entry
 * when the product has none, and clears the product's video URL.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;  //用于批量修改
using JSON.GTA.Entity;
using VideoInfo = JSON.GTA.Ali.Entity.VideoInfo;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 添加视频ID
    /// </summary>
    class EditMediaIDProcessor : ProcessorBase<AliProduct, string>          //使用泛型，继承了模板抽象基类
    {
        public override string DataTemplateKey
        {
            get { return "EditMediaIDProcessor"; }
        }

        public override string Title
        {
            get { return "修改视频ID"; }
        }

        protected override string GetArgumentDefault()
        {
            return null;
        }


        protected override AliProduct Process(AliProduct value, string argument)
        {
            #region   //以下为修改视频的代码
            // A blank argument leaves the product unchanged.
            if (!string.IsNullOrWhiteSpace(argument))
            {
                if (value.VideoInfos.IsEmptyAndGreaterThanZero())
                {
                    // Only the first video's id changes, and any further entries are kept.
                    value.VideoInfos[0].MediaId = argument;
                }
                else
                {
                    VideoInfo[] videoinfos = new VideoInfo[] { new VideoInfo { MediaId = argument} };
                    value.VideoInfos = videoinfos;
                }
                // The URL is cleared whenever a media id is applied.
                value.VideoUrl = null;
            }
            return value;
            #endregion
        }


    protected override string VerifyArgument(string value)
    {
            // Blank input returns the prompt message, and an empty string means the value passed
            // this check.
            if (string.IsNullOrWhiteSpace(value))
            {
                return "请输入内容";
            }
            return "";
                
    }

}
}
