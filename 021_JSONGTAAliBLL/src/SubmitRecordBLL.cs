/*
 * Provides one eagerly created, shared SubmitRecordBLL that forwards submit-record queries, saves
 * and package-id updates for a shop straight to MSOrderDAL.Current, adding no logic of its own.
 */
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BLL
{
    public class SubmitRecordBLL
    {
        private readonly IMSOrderDAL _orderDAL;
        /// <summary>
        /// Built by the static initializer, so the DAL reference is taken from MSOrderDAL.Current
        /// once, before first use, and kept for the instance's lifetime.
        /// </summary>
        private static readonly SubmitRecordBLL _current = new SubmitRecordBLL();
        public static SubmitRecordBLL Current
        {
            get { return _current; }
        }
        private SubmitRecordBLL()
        {
            _orderDAL = MSOrderDAL.Current;
        }

        /// <summary>
        /// 根据商家编码获取记录
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="PackageID"></param>
        /// <returns></returns>
        public List<AliSubmitRecord> SelectSubmitRecordPackageID(OnlineShop shop, string PackageID)
        {
            return _orderDAL.SelectSubmitRecordPackageID(shop, PackageID);
        }

        /// <summary>
        /// 根据订单编号获取记录
        /// </summary>
        /// <param name="currentShop"></param>
        /// <param name="OrderID"></param>
        /// <returns></returns>
        public List<AliSubmitRecord> SelectSubmitRecordOrderID(OnlineShop currentShop, long OrderID)
        {
            return _orderDAL.SelectSubmitRecordOrderID(currentShop, OrderID);
        }

        /// <summary>
        /// params lets callers pass any number of records, including none; the array goes to the
        /// DAL unchanged.
        /// </summary>
        public bool SaveAliSubmitRecord(OnlineShop shop, params AliSubmitRecord[] aliSubmitRecord)
        {
            return _orderDAL.SaveAliSubmitRecord(shop, aliSubmitRecord);
        }
        /// <summary>
        /// 更新PackageID
        /// </summary>
        /// <param name="shop"></param>
        /// <param name="PackageID"></param>
        /// <param name="TrackingNumber"></param>
        /// <returns></returns>
        public bool UpdateSubmitRecordPackageID(OnlineShop shop, string PackageID, string TrackingNumber)
        {
            return _orderDAL.UpdateSubmitRecordPackageID(shop, PackageID, TrackingNumber);
        }

    }
}
