using System;
using System.Collections.Generic;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 定时上下架列表中的一个产品
    /// </summary>
    public class ProductInfoUOD
    {
        public int Index { get; set; }

        public long ProductId { get; set; }

        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public bool IsTaobao { get; set; }

        public ProductOnlineState OnlineState { get; set; }
    }

    /// <summary>
    /// 上下架计划中一个产品的执行记录，带产品的标题、图片和在线状态
    /// </summary>
    public class SmtProductOnlineOrOfflineDetailEx : SmtProductOnlineOrOfflineDetail
    {
        public string Title { get; set; }

        public string ImageUrl { get; set; }

        public ProductOnlineState OnlineState { get; set; }
    }

    /// <summary>
    /// 产品的定时上下架计划（上架时间与下架时间只填其一）
    /// </summary>
    public class ProductUpOrDown
    {
        public int SeqId { get; set; }

        public int ShopId { get; set; }

        public List<string> ProductIds { get; set; }

        public DateTime? UpTime { get; set; }

        public DateTime? DownTime { get; set; }

        public DateTime UpdateTime { get; set; }
    }
}
