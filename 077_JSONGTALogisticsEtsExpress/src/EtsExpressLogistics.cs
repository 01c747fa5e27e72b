/*
 * Plugs ETS Express into the ILogistics2 contract. Order creation opens the CreateOrder dialog
 * only when the selection contains a Russian receiver, tracking queries are not supported, and
 * label printing opens the PrintLabels window with one code per package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Logistics.EtsExpress
{
    class EtsExpressLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.EtsLogistics; }
        }

        #region ILogistics Members

        /// <summary>
        /// As soon as one receiver has country code "RU", the whole selection goes to the dialog,
        /// non-Russian orders included. The comparison is case-sensitive, and orders without a
        /// receiver or country do not count.
        /// </summary>
        public bool CreateOrders(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, API.Contract.ShopType type)
        {
            var russiaOrders = datas.Where(d => d.Receiver != null && d.Receiver.Country != null && string.Compare(d.Receiver.Country.Code, "RU") == 0).ToArray();
            if (russiaOrders.Length > 0)
                return CreateOrder.ShowDialog(datas, type);
            else
            {
                ControlLibrary.MessageBoxHelper.ShowMessage("选中的数据不包含俄罗斯，该物流公司仅支持俄罗斯的订单");
                return false;
            }
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, API.Contract.ShopType type)
        {
            // Callers must not rely on tracking queries for this company, since every call throws.
            throw new NotSupportedException();
        }
        #endregion
        /// <summary>
        /// Each package uses its PostAccountId when that is non-blank, else its PackageCode. The
        /// return value is the window's dialog result, which PrintLabels sets to true after opening
        /// the label address.
        /// </summary>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            List<string> codes = new List<string>();
            foreach (var p in packageList)
            {
                if (!string.IsNullOrWhiteSpace(p.PostAccountId))
                {
                    codes.Add(p.PostAccountId);
                }
                else
                {
                    codes.Add(p.PackageCode);
                }
            }
            return new PrintLabels(codes.ToArray(), this.Company).ShowDialog().Value;
        }

        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
