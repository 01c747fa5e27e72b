/*
 * Finds a package by id across all invoices in a shop's order store, and rewrites its shipping
 * fields through the same store.
 */
using System.Linq;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.DHGate.DAL
{
    /// <summary>
    /// 按快件编码（包裹ID）查找、修改店铺订单库中的包裹（扫描发货用）
    /// </summary>
    public static class SelectParcelDAL
    {
        public static DHPackage SelectPackage(long packageId, OnlineShop shop)
        {
            // The OnlineShop is cast to ONLINE_SHOP to pick the store. Every invoice's packages
            // are scanned, and the first package with the id is returned, or null when none
            // matches.
            return DALFactory.CreateOrderDAL((ONLINE_SHOP)shop).GetInvoices()
                .SelectMany(i => i.ContainPackages).FirstOrDefault(p => p.PackageId == packageId);
        }

        public static bool SelectPackageCode(long packageId, OnlineShop shop)
        {
            return SelectPackage(packageId, shop) != null;
        }

        public static bool UpdateDHPackage(OnlineShop shop, long packageId, string shippingType, string trackingNumber, string shippingRemark,
            double? grossWeight, string postAccountId, string postAccountName, string postAccountAddress, string returnPostOffice)
        {
            DHPackage package = SelectPackage(packageId, shop);
            // An unknown id returns false without touching the store.
            if (package == null)
                return false;
            // Values the caller does not supply are taken from the found package so they are kept
            // as they are: the owning invoice, the logistics company and the local remark.
            DALFactory.CreateOrderDAL((ONLINE_SHOP)shop).UpdatePackageBasicInfo(package.OwnerInvoice.SeqId, packageId, trackingNumber, shippingType,
                package.LogisticsCompany, shippingRemark, grossWeight, package.LocalRemark, postAccountId, postAccountName, postAccountAddress, returnPostOffice);
            return true;
        }
    }
}
