/*
 * Holds one shipping product from the spreadsheet: its code, Chinese and English names and a
 * tracking page address. Helper.GetProducts creates these and gives each one the same tracking
 * address.
 */
namespace JSON.GTA.Logistics.FourPX
{
    public class FourPXChannel
    {
        public FourPXChannel(string productCode, string cnName, string enName, string trackingUrl)
        {
            this.ProductCode = productCode;
            this.CnName = cnName;
            this.EnName = enName;
            this.TrackingUrl = trackingUrl;
        }

        public string ProductCode
        {
            get;
            set;
        }

        public string CnName
        {
            get;
            set;
        }

        public string EnName
        {
            get;
            set;
        }

        public string TrackingUrl
        {
            get;
            set;
        }
    }
}
