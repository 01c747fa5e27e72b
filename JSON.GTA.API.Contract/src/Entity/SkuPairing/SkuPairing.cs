/*
 * Holds request and response shapes for pairing product SKUs with overseas-warehouse SKUs.
 * AddNewRequest sends pairs for one warehouse code, and PlusResponse answers with a SaveResult per
 * pair. ListRequest asks for one page, and PageResult returns a SkuPairingPage of SkuPairingModel
 * items. The two wrappers report success differently: PlusResponse<T> uses Success and Message,
 * while ResponseBase<T> uses IsSuccess and ErrorMessage.
 */
using System;
using System.Collections.Generic;

namespace JSON.GTA.API.Contract.Entity.SkuPairing
{
    /// <summary>
    /// 服务的应答（带数据）
    /// </summary>
    public class PlusResponse<T>
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public T Data { get; set; }
    }

    /// <summary>
    /// 保存配对的应答：Data 为各行的保存结果（017 OverseaLocation 的窗口读它）
    /// </summary>
    public class PlusResponse : PlusResponse<List<SaveResult>>
    {
    }

    /// <summary>
    /// 产品 SKU 与海外仓 SKU 的一条配对
    /// </summary>
    public class SkuPairingSave
    {
        public string ProductSku { get; set; }

        public string WareHouseSku { get; set; }
    }

    /// <summary>
    /// Inherits ProductSku and WareHouseSku, so each result repeats the pair it reports on, with
    /// Index, IsSave and Error added.
    /// </summary>
    public class SaveResult : SkuPairingSave
    {
        public int Index { get; set; }

        public bool IsSave { get; set; }

        public string Error { get; set; }
    }

    public class AddNewRequest
    {
        public string OverseasWarehouseCode { get; set; }

        public bool IsCover { get; set; }

        public SkuPairingSave[] Data { get; set; }
    }

    public class SkuPairingModel : SkuPairingSave
    {
        public long Id { get; set; }

        public bool Selected { get; set; }

        public DateTime? UpdateTime { get; set; }
    }

    /// <summary>
    /// 服务的应答（IsSuccess 为 false 时 ErrorMessage 为原因）
    /// </summary>
    public class ResponseBase<T>
    {
        public bool IsSuccess { get; set; }

        public string ErrorMessage { get; set; }

        public T Data { get; set; }
    }

    /// <summary>
    /// 一页配对
    /// </summary>
    public class SkuPairingPage
    {
        public int PageIndex { get; set; }

        /// <summary>
        /// PageCount is a settable stored value here, not derived from other fields the way
        /// ListResult.PageCount is.
        /// </summary>
        public int PageCount { get; set; }

        public SkuPairingModel[] Items { get; set; }
    }

    /// <summary>
    /// 按页查询配对的应答
    /// </summary>
    public class PageResult : ResponseBase<SkuPairingPage>
    {
    }

    /// <summary>
    /// 一个海外仓的配对，按产品或仓库 SKU 查找，分页
    /// </summary>
    public class ListRequest
    {
        public string OverseasWarehouseCode { get; set; }

        public string Search { get; set; }

        public int PageIndex { get; set; }

        public int PageSize { get; set; }
    }

    public class ExportAnyAllRequest
    {
        public string OverseasWarehouseCode { get; set; }
    }
}
