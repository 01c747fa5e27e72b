using System.Collections.Generic;
using GTA.Collect.Model.CollectBox;
using JSON.GTA.Entity;

namespace JSON.GTA.CaptureData.CaptureDelegate
{
    /// <summary>
    /// 把采集到的商品导入店铺（由打开采集窗口的平台给出）；isDirectly 为不经确认直接导入
    /// </summary>
    public delegate bool? ImportProduct(CaptureProduct[] products, bool isDirectly, OnlineShop currentShop, CallBackDetailTemplates detailTemplates);

    /// <summary>
    /// 打开详情模板的新增或修改窗口
    /// </summary>
    public delegate void CallBackDetailTemplates(bool isAdd, List<DetailTemplateEntity> listExistTemplates = null, DetailTemplateEntity template = null);
}
