/*
 * Holds the sender address for ETS orders and validates it through IDataErrorInfo. The indexer
 * returns an error text for an empty or whitespace-only name, address, city or post code, and null
 * for any other property. Error joins those four checks into one newline-separated text, with each
 * line prefixed by the property name. It returns an empty string when all four pass.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace JSON.GTA.Logistics.EtsExpress
{
    /// <summary>
    /// 发件人(店铺的默认发件地址)，发件人、地址、城市和邮编必填
    /// </summary>
    public class SendAddressInfo : IDataErrorInfo
    {
        public string ShipperCompanyName { get; set; }

        public string ShipperName { get; set; }

        public string ShipperAddress { get; set; }

        public string ShipperCity { get; set; }

        public string ShipperStateOrProvince { get; set; }

        public string ShipperPostCode { get; set; }

        public string ShipperTelephone { get; set; }

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "ShipperName":
                        return string.IsNullOrWhiteSpace(ShipperName) ? Properties.Resources.NotNull : null;
                    case "ShipperAddress":
                        return string.IsNullOrWhiteSpace(ShipperAddress) ? Properties.Resources.NotNull : null;
                    case "ShipperCity":
                        return string.IsNullOrWhiteSpace(ShipperCity) ? Properties.Resources.NotNull : null;
                    case "ShipperPostCode":
                        return string.IsNullOrWhiteSpace(ShipperPostCode) ? Properties.Resources.SendPostCodeNotNull : null;
                }
                return null;
            }
        }

        public string Error
        {
            get
            {
                // The indexer is called twice per property, and properties whose check yields null
                // or empty are left out.
                return string.Join(Environment.NewLine, new[] { "ShipperName", "ShipperAddress", "ShipperCity", "ShipperPostCode" }
                    .Select(n => string.IsNullOrEmpty(this[n]) ? null : n + ": " + this[n]).Where(e => e != null));
            }
        }
    }
}
