using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BLL
{
    /// <summary>
    /// 操作记录处理程序类
    /// </summary>
    public class OperatingRecordBLL
    {
        /// <summary>
        /// 声明Dal层接口
        /// </summary>
        private IMSOrderDAL mSOrderDAL;

        /// <summary>
        /// 单例对象
        /// </summary>
        private static readonly OperatingRecordBLL _current = new OperatingRecordBLL();
        /// <summary>
        /// 单例对象功能
        /// </summary>
        private OperatingRecordBLL()
        {
            this.mSOrderDAL = MSOrderDAL.Current;
        }

        /// <summary>
        /// 单例对象属性
        /// </summary>
        public static OperatingRecordBLL Current
        {
            get { return _current; }
        }

        /// <summary>
        /// 插入更新数据库表[AliOperatingRecord]智能记录。
        /// </summary>
        /// <param name="shop">当前授权店铺。</param>
        /// <param name="operatingRecordClass">当前操作记录智能对象。</param>
        /// <returns>
        /// 记录返回true，没有记录返回false。
        /// </returns>
        public bool SaveAliOperatingRecord(OnlineShop shop, params OperatingRecordClass[] operatingRecordClass)
        {
            return this.mSOrderDAL.SaveAliOperatingRecord(shop, operatingRecordClass);
        }

        /// <summary>
        /// 查询智能标注记录
        /// </summary>
        /// <returns>返回当前查询到的记录</returns>
        /// <param name="shop">当前授权店铺。</param>
        /// <param name="orderId">订单Id</param>
        public List<OperatingRecordClass> SelectAliOperatingRecord(OnlineShop shop, long orderId)
        {
            return this.mSOrderDAL.SelectAliOperatingRecord(shop, orderId);
        }
    }
}
