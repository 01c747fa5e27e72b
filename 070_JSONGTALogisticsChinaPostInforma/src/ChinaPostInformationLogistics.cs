/*
 * Implements the China Post logistics provider: order creation is handed to the CreateOrder
 * dialog, and label printing to a PrintLabels dialog that receives this instance. GetLabels
 * fetches label data with the default account from Helper.GetCusPas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using System.Windows;

using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using System.Web;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.Logistics.ChinaPostInformation
{
    public class ChinaPostInformationLogistics : ILogistics2, IDisposable
    {
        public LogisticsCompany Company
        {
            get { return LogisticsCompany.ChinaPost; }
        }

        public bool CreateOrders(System.Collections.ObjectModel.ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }

        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            throw new NotImplementedException();
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Only packages with a non-blank tracking number go to the print dialog, so packages
            // not yet shipped are silently left out rather than rejected.
            List<string> trs = new List<string>();
            foreach (var pakage in packageList)
            {
                if (!string.IsNullOrWhiteSpace(pakage.TrackingNumber))
                {
                    trs.Add(pakage.TrackingNumber);
                }
            }
            // Passes this instance so the dialog can call GetLabels; a cancelled or closed dialog
            // (false or null) reports false.
            return new PrintLabels(trs.ToArray(), this).ShowDialog() == true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 以默认账号取得邮件号的标签(PDF)
        /// </summary>
        public byte[] GetLabels(string[] mailNos, string labelType)
        {
            return Helper.GetLabels(Helper.GetCusPas(), mailNos, labelType);
        }
    }
}
