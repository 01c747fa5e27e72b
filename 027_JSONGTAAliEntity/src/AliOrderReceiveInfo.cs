/*
 * Carries the recipient details of one order, keyed by OrderId: name, phone and mobile numbers,
 * address fields, contact person and Oaid.
 */
namespace JSON.GTA.Ali.Entity
{
    public class AliOrderReceiveInfo
	{
		public long OrderId { get;  set; }

		public string Oaid { get;  set; }


		public string BuyerSignerFullname { get;  set; }

		public string PhoneNumber { get;  set; }

		public string Address2 { get;  set; }


		public string ContactPerson { get;  set; }

		public string DetailAddress { get;  set; }

		public string MobileNo { get;  set; }
	}
}
