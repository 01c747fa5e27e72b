using System.Configuration;
using System.ServiceModel;
using JSON.GTA.Logistics.GardeVia.LabelService;
using JSON.GTA.Logistics.GardeVia.Service;

namespace JSON.GTA.Logistics.GardeVia
{
    /// <summary>
    /// GardeVia's account (user name and password, Logistics/Config/GARDEVIA.config) and its two
    /// SOAP services: the WCF order service and the ASMX label service.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// The services' base address: appSettings GardeViaServiceUri, else the carrier's own host.
        /// </summary>
        public static readonly string ServiceUri = ConfigurationManager.AppSettings["GardeViaServiceUri"] ?? "http://wcf.gardevia.com/";

        public static OrderServiceClient Create()
        {
            return new OrderServiceClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(ServiceUri + "OrderService.svc"));
        }

        public static LabelInterfaceSoapClient CreateLabelClient()
        {
            return new LabelInterfaceSoapClient(new BasicHttpBinding { MaxReceivedMessageSize = int.MaxValue }, new EndpointAddress(ServiceUri + "LabelInterface.asmx"));
        }

        public static string[] GetCusPas()
        {
            return LogisticsClientHelper.Read(LogisticsCompany.GARDEVIA);
        }

        /// <summary>
        /// True when a user name and password are saved, else asks for them.
        /// </summary>
        public static bool ValidationLogin()
        {
            var account = GetCusPas();
            if (account != null && account.Length == 2 && !string.IsNullOrWhiteSpace(account[0]) && !string.IsNullOrWhiteSpace(account[1]))
            {
                return true;
            }
            return LoginWindow.ShowWindow();
        }
    }
}
