using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BLL
{
/// <summary>
/// Thin pass-through to the courier handover API and the receipt-record data layer.
/// </summary>
public class ReceiptRecordBLL
{
  private IReceiptRecordDAL _dal;
  private ICaiNiaoHandoverOrderApi _caiNiao;

  private static ReceiptRecordBLL _receiptRecordBLL;

  private ReceiptRecordBLL()
  {
    _dal = new ReceiptRecordDAL();
    // The courier API is bound to the shop current when the singleton is first created; later
    // calls keep that binding even when the current shop changes, though several methods take an
    // explicit shop.
    _caiNiao = CaiNiaoHandoverOrderApi.EnsureInstance(AppContext.CurrentShop);
  }

  public static ReceiptRecordBLL CreateInstance()
  {
    // Lazy singleton with no lock, so concurrent first calls may each build an instance.
    return _receiptRecordBLL ?? (_receiptRecordBLL = new ReceiptRecordBLL());
  }
  /// <summary>
  /// 交接单创建并接单
  /// </summary>
  /// <param name="aliReceiptRecord"></param>
  /// <returns></returns>
  public CaiNiaoHandoverData CaiNiaoHandoverCommit(AliReceiptRecord aliReceiptRecord)
  {
    return _caiNiao.CaiNiaoHandoverCommit(aliReceiptRecord);
  }
  /// <summary>
  /// 交接单商品批次添加
  /// </summary>
  /// <returns></returns>
  public bool CainiaoHandoverContentSubbagAdd(string handoverContentCode,int Quantity, OnlineShop CurrentShop, string topUserKey)
  {
    return _caiNiao.CainiaoHandoverContentSubbagAdd(handoverContentCode, Quantity, CurrentShop, topUserKey);
  }
  /// <summary>
  /// 快递单与物流服务解析查询
  /// </summary>
  /// <returns></returns>
  public string[] CaiNiaoParcelQuery(string LpCode, OnlineShop shop)
  {
    return _caiNiao.CaiNiaoParcelQuery(LpCode, shop);

  }
  /// <summary>
  /// 揽件交接单取消
  /// </summary>
  /// <returns></returns>
  public bool CaiNiaoHandoverCancel(long handoverOrderId, OnlineShop shop)
  {
    return _caiNiao.CaiNiaoHandoverCancel(handoverOrderId, shop);
  }

  public CaiNiaoHandoverContent CaiNiaoHandoverContentQuery(string LpCode, OnlineShop shop)
  {
    return _caiNiao.CaiNiaoHandoverContentQuery(LpCode, shop);
  }
  /// <summary>
  /// 交接单打印
  /// </summary>
  /// <param name="handoverContentId"></param>
  /// <returns></returns>
  public byte[] CainiaoHandoverPdfGet(long handoverContentId, OnlineShop shop)
  {
    return _caiNiao.CainiaoHandoverPdfGet(handoverContentId, shop);

  }

  public bool SaveReceiptRecord(AliReceiptRecord aliReceiptRecord)
  {
    return _dal.SaveReceiptRecord(aliReceiptRecord);
  }

  public ListResult<AliReceiptRecord> GetAliReceiptRecords(int pageIndex,int pageSize,JSON.GTA.Ali.Entity.SubmitRecord.ReceiptFilter receiptFilter)
  {
    return _dal.GetAliReceiptRecords(pageIndex, pageSize, receiptFilter);
  }

  public bool UpdateReceiptRecord(AliReceiptRecord aliReceiptRecord)
  {
    return _dal.UpdateReceiptRecord(aliReceiptRecord);
  }

  public bool GetPackageRecord(string LPLNumber)
  {
    return _dal.GetPackageRecord(LPLNumber);
  }
  public bool CheckIsSubmitted(string lplNumber)
  {
    return _dal.CheckIsSubmitted(lplNumber);
  }
}
}
