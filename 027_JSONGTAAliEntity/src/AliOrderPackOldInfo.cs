/*
 * Holds one package's id, code, tracking number, logistics service and send type. The constructor
 * fills all five, and each stays settable afterwards.
 */
namespace JSON.GTA.Ali.Entity
{
	public class AliOrderPackOldInfo
	{
		public AliOrderPackOldInfo(long packageId, string packageCode, string trackingNumber, string logisticsService, string sendType)
		{
			// The packageId argument is stored in the property spelled PakcageId, and code that
			// reads it must use that spelling.
			PakcageId = packageId;
			PackageCode = packageCode;
			TrackingNumber = trackingNumber;
			LogisticsService = logisticsService;
		    SendType = sendType;
		}
		/// <summary>
		/// 包裹id
		/// </summary>
		public long PakcageId { get; set; }

		public string PackageCode { get; set; }
		/// <summary>
		/// 快递单号
		/// </summary>
		public string TrackingNumber { get; set; }
		/// <summary>
		/// 物流渠道
		/// </summary>
		public string LogisticsService { get; set; }
		/// <summary>
		/// 发货类型
		/// </summary>
		public string SendType { get; set; }
	}
}
