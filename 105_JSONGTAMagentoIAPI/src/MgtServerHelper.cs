using System;
using System.ServiceModel;
using JSON.GTA.Magento.IAPI.MagentoService;

namespace JSON.GTA.Magento.IAPI
{
    /// <summary>
    /// 按店铺地址（登录时填写的 ShopIdentity）建立 SOAP v2 客户端
    /// </summary>
    public static class MgtServerHelper
    {
        public const string ServicePath = "/index.php/api/v2_soap/index/";

        public static MagentoServiceClient GetClient(string shopAddress)
        {
            // the shop is kept as host[:port] (MagentoShopContrller.Add); http:// as Add assumes it
            if (!shopAddress.StartsWith("http"))
                shopAddress = "http://" + shopAddress;
            var uri = new Uri(shopAddress.TrimEnd('/') + ServicePath);
            var binding = new BasicHttpBinding(uri.Scheme == Uri.UriSchemeHttps ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            return new MagentoServiceClient(binding, new EndpointAddress(uri));
        }
    }
}
