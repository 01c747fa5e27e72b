/*
 * Connects one carrier's web services to the application's logistics interfaces.
 * QueryLogisticsInfo reads a package's status from a REST endpoint through WebClient. submit sends
 * an order through the SOAP client and then reads back its track code. GetPdfLabel posts a label
 * request through Helper and decodes the PDF. QueryLogisticsInfo and submit each call GetAccount
 * first, and the chosen Account supplies the bearer token or SOAP Token (AccountId) and the
 * UserKey (AccountPassword). SubmitSingle wraps the order in ChuKou1Order, which GetExpressOrder
 * maps to the request shape, while order creation, label printing and login are handed to dialog
 * windows.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Entity;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Logistics.ChuKou1.Service;
using JSON.GTA.Logistics.ChuKou1.Views;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using JSON.GTA.Entity;
using LogisticsAccount = JSON.GTA.API.Contract.Entity.LogisticsAccount;
using Newtonsoft.Json.Linq;
using System.Net;

namespace JSON.GTA.Logistics.ChuKou1
{
    /// <summary>
    /// 出口易服务提供程序
    /// </summary>
    public class ChuKou1Logistics : ILogistics2, IDisposable, ILogistics4, ILogistics5
    {
        /// <summary>
        /// 获取物流公司（枚举）
        /// </summary>
        /// <returns>枚举物流公司</returns>
        public LogisticsCompany Company
        {
            get
            {
                return LogisticsCompany.出口易专线;
            }
        }

        /// <summary>
        /// Passed to LoginWindow.ShowWindow and Helper.ValidationLogin; the shown code never
        /// assigns it.
        /// </summary>
        private ViewModels ViewModel;


        /// <summary>
        /// 账户信息
        /// </summary>
        private ObservableCollection<LogisticsAccount> Accounts;

        /// <summary>
        /// Chosen by GetAccount; when Helper returns no accounts it keeps whatever value it held
        /// before, which is null on a fresh instance.
        /// </summary>
        private LogisticsAccount Account;


        /// <summary>
        /// 创建物流订单
        /// </summary>
        /// <param name="datas">物流订单集合</param>
        /// <param name="type">订单平台</param>
        /// <returns>如果创建成功则返回true, 否则返回false.</returns>
        public bool CreateOrders(ReadOnlyCollection<LogisticsOrder2> datas, ShopType type)
        {
            return CreateOrder.ShowDialog(datas, type);
        }
        /// <summary>
        /// Takes the first account flagged IsDefault, else the first in the list. For example, [A,
        /// B(default)] gives B, and [A, B] with no default gives A. A null or empty list leaves
        /// Account untouched.
        /// </summary>
        public void GetAccount()
        {
            Accounts = Helper.GetAccounts();
            if (Accounts != null && Accounts.Count != 0)
            {
                Account = Accounts.FirstOrDefault(t => t.IsDefault);
                if (Account == null)
                {
                    Account = Accounts[0];
                }
            }
        }
        /// <summary>
        /// 根据包裹号获取物流的信息
        /// </summary>
        /// <param name="package">包裹实体</param>
        /// <param name="type">订单平台类型</param>
        /// <returns>返回包裹的物流跟踪号以及物流路线轨迹的信息</returns>
        public LogisticsResult2 QueryLogisticsInfo(LogisticsPackage package, ShopType type)
        {
            // Reloaded on every query, so a change of default account applies without recreating
            // the provider.
            GetAccount();
            using (WebClient client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/json; charset=utf-8");
                client.Headers.Add("Authorization", "Bearer " + this.Account.AccountId);
                // GETs {GetURL}v1/directExpressOrders/{PackageCode}/status and parses the UTF-8
                // body as JSON; HTTP failures surface as exceptions from DownloadData.
                JObject obj = JObject.Parse(Encoding.UTF8.GetString(client.DownloadData(Helper.GetURL + "v1/directExpressOrders/" + package.PackageCode + "/status")));
                // The Status field decides the outcome: "Creating" and "CreateFailed" throw with a
                // message for the user, "Created" yields a result, and any other status returns
                // null.
                if (obj["Status"].Value<string>() == "Creating")
                {
                    throw new Exception("订单创建中：请稍后获取单号");
                }
                else if (obj["Status"].Value<string>() == "Created")
                {
                    string TrackingNumber = string.Empty;
                    // PostAccountId selects the field used as tracking number, matching the
                    // "0"/"1"/"2" values in ChuKou1Order.MyTypes. "0" uses TrackingNumber, falling
                    // back to Ck1PackageId when that key is missing or null. "1" uses
                    // Ck1PackageId, and anything else uses ExtraTrackNumber.
                    if (package.PostAccountId == "0")
                    {
                        TrackingNumber = obj["TrackingNumber"]?.Value<string>() ?? obj["Ck1PackageId"].Value<string>();
                    }
                    else if (package.PostAccountId == "1")
                    {
                        TrackingNumber = obj["Ck1PackageId"]?.Value<string>();
                    }
                    else
                    {
                        TrackingNumber = obj["ExtraTrackNumber"]?.Value<string>();
                    }
                    MessageBoxHelper.ShowMessage("获取成功");
                    // PostAccountId is passed back as the last argument so the caller knows which
                    // field the number came from.
                    return new LogisticsResult2(TrackingNumber, null, 0, null, package.PostAccountId);
                }
                else if (obj["Status"].Value<string>() == "CreateFailed")
                {
                    throw new Exception("订单创建失败:" + obj["CreateFailedReason"]["ExtendMessage"].Value<string>());
                }
                return null;
            }
        }

        /// <summary>
        /// 获取打印面单
        /// </summary>
        /// <param name="packageList">包裹集合</param>
        /// <param name="type">订单平台类型</param>
        /// <returns>如果成功则返回true, 否则返回false.</returns>
        public bool GetPrintLabels(LogisticsPackage[] packageList, ShopType type)
        {
            // Labels are requested by PackageCode only; a dialog result of false or null both give
            // false.
            List<string> packageCodeList = new List<string>();
            foreach (var item in packageList)
            {
                packageCodeList.Add(item.PackageCode);
            }
            return new PrintLabels(packageCodeList.ToArray()).ShowDialog() == true;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// 提交单个订单
        /// </summary>
        /// <param name="order">发货订单</param>
        /// <param name="shopType">订单平台</param>
        /// <returns>返回运输路线</returns>
        public LogisticsResult2 SubmitSingle(LogisticsOrder2 order, ShopType shopType)
        {
            // shopType is not used; opinion keeps its default of false, so the product lines are
            // copied without merging.
            return submit(new ChuKou1Order(order));
        }

        /// <summary>
        /// 产生出口易运单
        /// </summary>
        /// <param name="order">出口易订单</param>
        /// <returns>返回运输路线</returns>
        internal LogisticsResult2 submit(ChuKou1Order order)
        {
            // Errors do not propagate from here: a failed Ack or any exception, including one from
            // GetExpressOrder, is written to order.Source.Message and null is returned. On success
            // the result is stored in order.Source.NewLogistics and IsSubmitted is set.
            try
            {
                GetAccount();
                CK1SoapClient client = Helper.Create();
                ExpressAddOrderNewRequest request = new ExpressAddOrderNewRequest();
                request.Token = this.Account.AccountId;
                request.UserKey = this.Account.AccountPassword;
                // The transport channel travels as ExpressTypeNew on the request; the ExpressOrder
                // built below carries ExpressType.UNKNOWN.
                request.ExpressTypeNew = order.Source.ThirdChannel.ChannelCode;
                request.Submit = order.Submit;
                request.OrderDetail = GetExpressOrder(order);
                var response = client.ExpressAddOrderNew(request);
                if (response.Ack == EnumAck.Success)
                {
                    //发货单号
                    var orderCode = response.Packages[0].ItemSign;
                    //获取运输路线按单号
                    ExpressGetPackageRequest request1 = new ExpressGetPackageRequest();
                    request1.Token = this.Account.AccountId;
                    request1.UserKey = this.Account.AccountPassword;
                    request1.ItemSign = orderCode;
                    var response1 = client.ExpressGetPackage(request1);
                    // Declared value and weight are summed as value or weight times quantity. For
                    // example, lines (value 5, weight 0.2, qty 2) and (value 3, weight 0.5, qty 1)
                    // give 13 and 0.9.
                    double wx = 0;
                    double wc = 0;
                    foreach (OrderProduct item in order.ContainProduct)
                    {
                        wx += item.DeclareValue * item.Quantity;
                        wc += item.Weight * item.Quantity;
                    }
                    // A failed follow-up lookup still counts as submitted: the result carries a
                    // null track code but keeps orderCode, so QueryLogisticsInfo can fetch the
                    // number later.
                    if (response1.Ack == EnumAck.Success)
                    {
                        var TrackCode = response1.PackageDetail.TrackCode;//线下包裹跟踪号
                        order.Source.NewLogistics = new LogisticsResult2(TrackCode, order.Source.ThirdChannel.ChannelName, wx, wc, orderCode);
                    }
                    else
                    {
                        order.Source.NewLogistics = new LogisticsResult2(null, order.Source.ThirdChannel.ChannelName, wx, wc, orderCode);
                    }
                    order.IsSubmitted = true;
                    return order.Source.NewLogistics;
                }
                else
                {
                    order.Source.Message = response.Message;
                }
            }
            catch (Exception ex)
            {
                order.Source.Message = ex.Message;
            }

            return null;
        }

        /// <summary>
        /// Maps ChuKou1Order to one ExpressOrder holding one package. Any exception is rethrown as
        /// a plain Exception whose message has the method name appended, so the original exception
        /// type is lost.
        /// </summary>
        private ExpressOrder GetExpressOrder(ChuKou1Order order)
        {
            try
            {
                string custom = null;
                List<ExpressProduct> productList = new List<ExpressProduct>();
                if (order.ContainProduct != null)
                {
                    foreach (OrderProduct item in order.ContainProduct)
                    {
                        if (item != null)
                        {
                            // Builds "Sku | CustomsTitleCn * Quantity/" for each non-null line;
                            // the trailing slash is cut below. For example, (A, X, 2) and (B, Y,
                            // 1) give "A | X * 2/B | Y * 1".
                            custom += item.Sku + " | " + item.CustomsTitleCn + " * " + item.Quantity.ToString() + "/";
                            productList.Add(new ExpressProduct()
                            {
                                SKU = item.Sku,
                                StorageNo = "",
                                DeclareValue = (decimal)item.DeclareValue,
                                Weight = (decimal)item.Weight,
                                Quantity = item.Quantity,
                                CustomsTitleEN = item.CustomsTitleEn,
                                CustomsTitleCN = item.CustomsTitleCn
                            });
                        }
                    }
                }

                // A Remark of 250 or more characters is cut to its first 249. Custom becomes ""
                // when there were no product lines.
                ExpressPackage package = new ExpressPackage
                {
                    ShipToAddress = new ShipToAddress
                    {
                        Contact = order.Contact,
                        Street1 = order.Street1,
                        Street2 = order.Street2,
                        City = order.City,
                        Province = order.Province,
                        Country = order.Country,
                        PostCode = order.PostCode,
                        Phone = order.Phone,
                        Email = order.Email
                    },
                    Packing = new Packing
                    {
                        Length = order.Length,
                        Width = order.Width,
                        Height = order.Height
                    },
                    Weight = (decimal)order.Weight,
                    Status = OrderExpressState.Initial,
                    TrackCode = order.TrackCode,
                    Remark = order.Remark != null && order.Remark.Length >= 250 ? order.Remark.Substring(0, 249) : order.Remark,
                    RefNo = order.RefNo,
                    Custom = custom != null && custom.Length > 1 ? custom.Substring(0, custom.Length - 1) : "",
                    ProductList = productList.ToArray(),
                    SendedStatus = OrderExpressState.Initial,
                    ClientPackageId = order.RefNo,
                    CheckRepeatRefNo = order.CheckRepeatRefNo
                };
                package.CheckRepeatRefNo = "true";

                // The pickup location is fixed to "SZ"; the order's Location property is not read
                // here.
                return new ExpressOrder
                {
                    ExpressType = ExpressType.UNKNOWN,
                    PickupType = order.PickupType,
                    Location = "SZ",
                    IsTracking = order.IsTracking,

                    PackageList = new[] { package }
                };
            }
            catch (Exception e)
            {
                throw new System.Exception(string.Join(Environment.NewLine, e.Message,"GetExpressOrder()"));
            }
        }

        /// <summary>
        /// owner is ignored, and the login window receives the shared ViewModel.
        /// </summary>
        public void SetAccouct(System.Windows.Window owner)
        {
            LoginWindow.ShowWindow(ViewModel);
        }

        public bool ValidationLogin()
        {
            return Helper.ValidationLogin(ViewModel);
        }

        public byte[] GetPdfLabel(LogisticsPacket package, ShopType type)
        {
            // The anonymous object's property names become the JSON keys of the label request,
            // with PackageIds holding this single package.
            var data= new {
                Printers= new ArrayList(),
                DefaultLabelClassName= "ClassicLabel",
                LabelStyle= "AddressCostomsSplit",
                LabelSludge= "PackageId",
                PackageIds = new ArrayList()
            };
            data.PackageIds.Add(package.PackageId);
            var bytes = Helper.OnBuildLabel(JsonConvert.SerializeObject(data));

            var value = JObject.Parse(Encoding.UTF8.GetString(bytes));
            // The response's "Label" field holds the PDF as Base64; a missing field or invalid
            // Base64 throws.
            return Convert.FromBase64String(value.Value<string>("Label"));
        }
    }
}
