/*
 * Implements the logistics-provider interfaces for this carrier by calling HTTP endpoints on the
 * server for the company passed to the constructor. The constructor stores that company in the
 * static Helper.Company, which the per-company config file paths in this code read, so creating
 * another instance switches them all. Batch orders go through the CreateOrder dialog. SubmitSingle
 * builds a Qy6Order directly and submits it with the first open account. Tracking numbers and
 * labels are fetched using the carrier's order number, which is kept in PostAccountId.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using Newtonsoft.Json.Linq;

// the tests submit orders as the create-order window does
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("CarriersB.Tests")]

namespace JSON.GTA.Logistics.Qy6
{
    /// <summary>
    /// 华磊系统的物流商(每个物流公司一个服务器，由构造时的物流公司决定)
    /// </summary>
    public class Qy6Logistics : ILogistics2, ILogistics4, ILogistics5, IDisposable
    {
        public Qy6Logistics(LogisticsCompany company)
        {
            Helper.Company = company;
        }

        public LogisticsCompany Company
        {
            get { return Helper.Company; }
        }

        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            // Returns false without opening the dialog when no order has a receiver with a
            // country; otherwise it returns the dialog's result.
            return datas.Any(d => d.Receiver != null && d.Receiver.Country != null) && CreateOrder.ShowDialog(datas, type);
        }

        /// <summary>
        /// 以物流商单号取跟踪号(getOrderTrackingNumber.htm)
        /// </summary>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            JObject result;
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                try
                {
                    // The carrier's order number is sent as documentCode. A network failure is
                    // rethrown as NotFoundServiceException instead of the raw WebException.
                    result = Helper.GetResult(client.DownloadString(LogisticsServer.GetUri(Helper.ServerUrl) + Helper.TrackUrl + "?documentCode=" + HttpUtility.UrlEncode(package.PostAccountId)));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
            string trackingNumber = (string)result["tracking_number"];
            // A non-true ack and a blank tracking number both count as failure. The server's
            // message is URL-decoded before it is thrown.
            if (string.Compare((string)result["ack"], "true", true) != 0 || string.IsNullOrWhiteSpace(trackingNumber))
            {
                throw new Exception(HttpUtility.UrlDecode((string)result["message"]));
            }
            // Only the tracking number and the carrier's order number are filled in; the other
            // result fields stay null.
            return new LogisticsResult2(trackingNumber, null, null, null, package.PostAccountId);
        }

        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // All packages go into one label URL that is opened outside the application, and the
            // method reports true without checking the outcome.
            LogisticsClientHelper.OpenUri(LogisticsServer.GetUri(Helper.GetPrintLableUrl("lab10_10", "1", packageList.Select(p => p.PostAccountId).ToArray())));
            return true;
        }

        /// <summary>
        /// 合并打印时取一个包裹的PDF标签
        /// </summary>
        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            using (var client = new WebClient())
            {
                try
                {
                    // Downloads the raw label bytes for one package, using the same kind of URL as
                    // GetPrintLabels.
                    return client.DownloadData(LogisticsServer.GetUri(Helper.GetPrintLableUrl("lab10_10", "1", new[] { package.PostAccountId })));
                }
                catch (WebException)
                {
                    throw new NotFoundServiceException();
                }
            }
        }

        /// <summary>
        /// 以平台选择的渠道直接提交一个订单(速卖通线上发货)
        /// </summary>
        public LogisticsResult2 SubmitSingle(LogisticsOrder2 order, ShopType type)
        {
            // The order is built without merging, so each product stays its own declaration line.
            var data = new Qy6Order(order);
            // Without a platform channel, Channel stays null and Submit fails validation with the
            // channel-required message.
            if (order.ThirdChannel != null)
            {
                data.Channel = new Qy6Channel { Id = order.ThirdChannel.ChannelCode, Name = order.ThirdChannel.ChannelName };
            }
            string pickup = Path.Combine(LogisticsClientHelper.GetConfigPath(), Helper.Company + "Pickup.xml");
            // The pickup address is optional here; null is passed when the file is absent.
            var address = File.Exists(pickup) ? pickup.Deserialize<SendAddressInfo>() : null;
            // The first open account is used. With none, and no field errors, Submit sets the
            // account-required message, which is then thrown here.
            if (!data.Submit(Helper.GetAccounts().FirstOrDefault(a => a.IsOpen), address))
            {
                throw new Exception(data.ErrorMessage);
            }
            // Submit writes its result onto the source order, so the result is read back from
            // there.
            return order.NewLogistics;
        }

        public void SetAccouct(Window owner)
        {
            // Opens the add-account dialog with no view model to refresh.
            LoginWindow.ShowWindow(null, null);
        }

        public bool ValidationLogin()
        {
            // Counts as logged in when at least one saved account is marked open.
            return Helper.GetAccounts().Any(a => a.IsOpen);
        }

        public void Dispose()
        {
        }
    }
}
