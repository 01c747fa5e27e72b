/*
 * Holds the ETS service plumbing shared by the windows. It provides endpoint addresses with an
 * optional host override from configuration, access to the stored private key and the login
 * prompt, and a WCF client factory for the 4PX OrderOnline service. Submit validates an
 * EtsExpresOrder, maps it and the sender into one createAndPreAlertOrder request, and writes the
 * outcome back into the order. Callers obtain the key through ValidationLogin and GetAccountPw
 * before calling Submit or building print URLs.
 */
using System;
using System.Linq;
using JSON.GTA.Logistics.FourPX.OrderOnlineService;
using System.ServiceModel;

namespace JSON.GTA.Logistics.EtsExpress
{
    public static class Helper
    {
        /// <summary>
        /// These three values are computed once, when the class is first used. A later change to
        /// EtsExpressServiceUri therefore affects only CreateServiceClient, which calls GetUri on
        /// every use.
        /// </summary>
        public static readonly string GetChannelsUrl = GetUri("http://api.ets-express.com/OrderOnline/products.xml");
        public static readonly string MultPrintUrl = GetUri("http://label.ets.ralvivan.cc/orderprint/multiple");
        public static readonly string PeihuoPrintUrl = GetUri("http://label.ets.ralvivan.cc/orderprint/peihuo");

        /// <summary>
        /// ETS 服务的地址：设置了 appSettings EtsExpressServiceUri 时，其 scheme://host:port 换掉 ETS 的(路径不变)
        /// </summary>
        static string GetUri(string uri)
        {
            var server = System.Configuration.ConfigurationManager.AppSettings["EtsExpressServiceUri"];
            // When the setting is present, only its scheme, host and port are kept, and the
            // default path and query are appended. A setting with its own path still yields
            // /OrderOnline/products.xml on the configured host. A setting that is not an absolute
            // URI makes new Uri throw UriFormatException.
            return string.IsNullOrWhiteSpace(server) ? uri : new Uri(server).GetLeftPart(UriPartial.Authority) + new Uri(uri).PathAndQuery;
        }
        /// <summary>
        /// 验证privateKey是否存储
        /// </summary>
        public static bool ValidationLogin()
        {
            var acc = GetAccountPw();
            // Accepts only exactly one stored, non-blank entry. Anything else opens the login
            // dialog and returns whether the user confirmed a key.
            if (acc != null && acc.Length == 1 && !string.IsNullOrWhiteSpace(acc[0]))
                return true;
            return LoginWindow.ShowWindow();
        }
        /// <summary>
        /// 获取账户数据
        /// 0 privateKey
        /// </summary>
        public static string[] GetAccountPw()
        {
            // Returns what LogisticsClientHelper stored for this company. LoginWindow saves a
            // one-element array holding the key.
            return LogisticsClientHelper.Read(LogisticsCompany.EtsLogistics);
        }
        public static OrderOnlineServiceClient CreateServiceClient()
        {
            // Uses a BasicHttpBinding with default settings. The address goes through GetUri, so
            // the configured host override applies here too.
            BasicHttpBinding binding = new BasicHttpBinding();
            EndpointAddress endpointAddress = new EndpointAddress(GetUri("http://api.ets-express.com/OrderOnline/ws/OrderOnlineServiceExt.dll"));

            return new OrderOnlineServiceClient(binding, endpointAddress);
        }
        /// <summary>
        /// 获取错误信息字符串
        /// </summary>
        public static string GetErrorMessage(error[] errors)
        {
            // Each error becomes "cnMessage(cnAction)", repeated lines collapse into one, and the
            // rest are joined with newlines; two identical errors therefore give a single line. A
            // null array yields the generic unknown-error text.
            if (errors != null)
                return string.Join(Environment.NewLine, errors
                    .Select(e => string.Format("{0}({1})", e.cnMessage, e.cnAction))
                    .Distinct());
            return Lang.UnknownExceptionMessage;
        }
    
        /// <summary>
        /// 校验并以 4PX OrderOnline 的 createAndPreAlertOrderService 提交一个订单(发件人为 sender)，成功时把跟踪号写回原订单
        /// </summary>
        public static bool Submit(string privateKey, EtsExpresOrder order, SendAddressInfo sender)
        {
            // An order that was already sent reports success without a new call, so running over a
            // batch again submits only the orders not yet done.
            if (order.IsSubmitted)
                return true;
            // Order-level errors take priority. Product errors are checked only when the order
            // itself is valid, and only the first non-blank product message is kept.
            var error = order.Error;
            if (string.IsNullOrWhiteSpace(error) && order.ContainProduct != null)
                error = order.ContainProduct.Select(p => p.Error).FirstOrDefault(e => !string.IsNullOrWhiteSpace(e));
            if (!string.IsNullOrWhiteSpace(error))
            {
                order.ErrorMessage = error;
                return false;
            }
            // A null product collection becomes empty, so the request carries an empty
            // declareInvoice array and the declared total below is 0.
            var products = order.ContainProduct ?? new System.Collections.ObjectModel.ObservableCollection<OrderProduct>();
            // Numbers go out as ToString text. Insurance type and value are included only when
            // IsInsure is set. On each declare line, name comes from CustomsNo, eName from Name
            // and cName from CnName.
            var request = new createAndPreAlertOrderRequest
            {
                orderNo = order.OrderNo,
                trackingNumber = order.TrackingNumber,
                productCode = order.ProductCode == null ? null : order.ProductCode.Value,
                paymentCode = order.PaymentCode == null ? null : order.PaymentCode.Value,
                initialCountryCode = order.InitialCountryCode,
                destinationCountryCode = order.DestinationCountryCode == null ? null : order.DestinationCountryCode.Value,
                pieces = order.Pieces.ToString(),
                insurType = order.IsInsure && order.InsurType != null ? order.InsurType.Value : null,
                insurValue = order.IsInsure ? order.InsurValue.ToString() : null,
                returnSign = order.ReturnSign ? "Y" : "N",
                customerWeight = order.CustomerWeight.ToString(),
                mctCode = order.MctCode == null ? null : order.MctCode.Value,
                orderNote = order.Note,
                shipperCompanyName = sender.ShipperCompanyName,
                shipperName = sender.ShipperName,
                shipperAddress = sender.ShipperAddress,
                shipperCity = sender.ShipperCity,
                shipperStateOrProvince = sender.ShipperStateOrProvince,
                shipperPostCode = sender.ShipperPostCode,
                shipperTelephone = sender.ShipperTelephone,
                consigneeCompanyName = order.ConsigneeCompanyName,
                consigneeName = order.ConsigneeName,
                street = order.Street,
                city = order.City,
                stateOrProvince = order.StateOrProvince,
                consigneePostCode = order.ConsignPostCode,
                consigneeTelephone = order.ConsingneeTelephone,
                consigneeFax = order.ConsigneeFax,
                consigneeEmail = order.ConsigneeEmail,
                declareInvoice = products.Select(p => new declareInvoice
                {
                    name = p.CustomsNo, eName = p.Name, cName = p.CnName, declarePieces = p.Count.ToString(),
                    declareUnitCode = p.Unit == null ? null : p.Unit.Value, unitPrice = p.Amount.ToString(), declareNote = p.Remark
                }).ToArray()
            };
            try
            {
                createAndPreAlertOrderResponse response;
                using (var client = CreateServiceClient())
                {
                    // The service takes an array of requests, so one request is wrapped and the
                    // first response is read. Disposing the client closes it once the call
                    // returns.
                    response = client.createAndPreAlertOrderService(privateKey, new[] { request })[0];
                }
                // ack is compared with "Failure" ignoring case. Any other ack value is handled as
                // success.
                if (string.Compare(response.ack, "Failure", true) == 0)
                {
                    order.ErrorMessage = GetErrorMessage(response.errors);
                    return false;
                }
                order.Source.NewLogistics = new LogisticsResult2(response.trackingNumber, order.ProductCode == null ? null : order.ProductCode.Name,
                    products.Sum(p => p.Amount * p.Count), order.CustomerWeight, response.referenceNumber);
                order.ErrorMessage = null;
                order.IsSubmitted = true;
                return true;
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are caught here and reported as a missing service.
                // Any other exception propagates to the caller with the order left unsubmitted.
                order.ErrorMessage = new NotFoundServiceException().Message;
                return false;
            }
        }
    }
}
