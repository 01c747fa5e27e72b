/*
 * Serves handover-order work through one shared instance: Cainiao handover calls go to a Cainiao
 * API client, receipt and package records go to a receipt DAL, and 4PX big-bag handovers go to
 * FourPXBig storage. Every method delegates to one of these three except CheckFourPXPackage, which
 * only validates a scanned record. CreateInstance builds the instance on its first call, and the
 * Cainiao client is bound to the shop current at that moment.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.DAL.IDAL;
using JSON.GTA.Entity.FourPXBig;

namespace JSON.GTA.Ali.BLL
{
public class ReceiptRecordBLL
{
  private IReceiptRecordDAL _dal;
  private ICaiNiaoHandoverOrderApi _caiNiao;
  private IFourPXBig _fourPXBig;

  private static ReceiptRecordBLL _receiptRecordBLL;

  private ReceiptRecordBLL()
  {
    _dal = new ReceiptRecordDAL();
    _fourPXBig = new JSON.GTA.DAL.FourPXBig();
    // The client comes from the shop current when the instance is first built, and later shop
    // changes do not rebuild it. All Cainiao methods here except CaiNiaoHandoverCommit also take a
    // shop argument.
    _caiNiao = CaiNiaoHandoverOrderApi.EnsureInstance(AppContext.CurrentShop);
  }

  public static ReceiptRecordBLL CreateInstance()
  {
    // Created lazily with ??, so the first caller decides which shop the Cainiao client uses.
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
  /// <summary>
  /// 4PX 大包交接：扫描或所选的小包（页面按运单号 scanType 0 或包裹号 1 找到的记录）不能加入大包的原因：
  /// 找不到、记录自身的原因（如 LP 单号为空）、已在大包中；可以加入时为 null。
  /// </summary>
  public string CheckFourPXPackage(FourPXPackageRecord record, int scanType, string scanInput, System.Func<string, bool> isAdded)
  {
    // Checks run in order: missing record, the record's own Reason, then the isAdded callback on
    // PackagerID. The first match returns its message, and null means the package can join the
    // bag. scanType 0 names the input as a waybill number, and any other value names it as a
    // package.
    string name = scanType == 0 ? "运单号" : "包裹";
    if (record == null)
      return $"{name}“{scanInput}”不存在。";
    if (!string.IsNullOrWhiteSpace(record.Reason))
      return $"{name}“{scanInput}”不能组包：{record.Reason}";
    if (isAdded(record.PackagerID))
      return $"{name}“{scanInput}”已添加，请勿重复添加。";
    return null;
  }

  /// <summary>
  /// 保存一个 4PX 大包交接（FourPXBig 库）：大包号与其中的小包。
  /// </summary>
  public FourPXReceiptRecord SaveFourPXReceipt(string bagCollectNo, FourPXPackageRecord[] packages)
  {
    // An empty array is rejected with ArgumentNullException just like null; the saved receipt
    // object is returned to the caller.
    if (packages == null || packages.Length == 0) throw new System.ArgumentNullException("packages");
    var receipt = new FourPXReceiptRecord { BagCollectNo = bagCollectNo, PackageRecords = packages };
    _fourPXBig.Save(receipt);
    return receipt;
  }

  /// <summary>
  /// 已保存的 4PX 大包交接（交接单管理的 4PX 列表）
  /// </summary>
  public FourPXReceiptRecord[] GetFourPXReceipts()
  {
    return _fourPXBig.GetList();
  }
}
}
