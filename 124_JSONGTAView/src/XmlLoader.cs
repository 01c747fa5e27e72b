// Stand-in for the advertising service's list (an ad service is not rebuilt): the home page's ad list stays
// empty, so MainPage keeps its placeholders; AdListChanged is raised by nothing.
using System;
using System.Collections.ObjectModel;

namespace JSON.GTA.View
{
    /// <summary>
    /// 首页广告列表（广告服务的替身：列表为空）
    /// </summary>
    public class XmlLoader
    {
        public static readonly XmlLoader Instance = new XmlLoader();

        public ReadOnlyCollection<AdInfo> AdList { get; private set; } = new ReadOnlyCollection<AdInfo>(new AdInfo[0]);

        public event EventHandler AdListChanged;

        public class AdInfo
        {
            /// <summary>首页占位矩形的名称（No_1 ...）</summary>
            public string Key { get; set; }
            public string ImageUri { get; set; }
            public string Uri { get; set; }
            public string Title { get; set; }
        }
    }
}
