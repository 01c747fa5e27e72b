using System.Collections.Generic;
using System.ComponentModel.Composition;
using GTA.Collect.Model;
using GTA.Collect.Model.CollectBox;


namespace JSON.GTA.CaptureData
{
    /// <summary>
    /// A plugin's answer for an address; NotSupport means the host should not use this plugin for
    /// it.
    /// </summary>
    public enum CaptureCountType
    {
        /// <summary>
        /// 不支持采集
        /// </summary>
        NotSupport,
        /// <summary>
        /// 支持的是单个产品采集
        /// </summary>
        PerProduct,
        /// <summary>
        /// 支持的是产品列表的采集
        /// </summary>
        ProductList,
    }

    /// <summary>
    /// InheritedExport makes every implementing class a MEF export without its own attribute.
    /// </summary>
    [InheritedExport]
    public interface ICaptureData
    {
        /// <summary>
        /// 检查当前的插件是否支持对该网址的采集
        /// </summary>
        /// <param name="url">网址信息</param>
        CaptureCountType CanCaputre(string url, out PlatFormType captureType);
        /// <summary>
        /// 执行具体的采集工作
        /// </summary>
        CaptureProduct Capture(string url, CaptureProduct captureProduct);

        /// <summary>
        /// 商品列表的采集
        /// </summary>
        IEnumerable<string> CaptureList(string url);


    }
}
