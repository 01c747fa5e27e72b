/*
 * Two thin clients over ApiClientBase, for the OrderFilter and CombinationFilter services. Each
 * method posts its parameters under their C# names and returns the reply's Data converted to the
 * declared type. For example, Delete(5) sends {"id":5} to api/OrderFilter/Delete.
 */
using System.Collections.Generic;
using JSON.GTA.API.Contract.Entity.Filter;

namespace JSON.GTA.API.Contract.Client
{
    /// <summary>
    /// 会员保存的订单筛选条件与规则
    /// </summary>
    public class OrderFilterClient : ApiClientBase
    {
        public OrderFilterClient(MemberInfo member)
            : base("OrderFilter", member)
        { }

        public List<OrderFilterInfo> GetList(FilterType filterType)
        {
            return Invoke<List<OrderFilterInfo>>("GetList", new { filterType });
        }

        public OrderFilterInfo GetById(int id)
        {
            return Invoke<OrderFilterInfo>("GetById", new { id });
        }

        /// <summary>
        /// 保存新的条件，返回其 Id（失败时不大于 0）
        /// </summary>
        public int Save(OrderFilterInfo filter)
        {
            // A reply without Data gives 0 here, which falls in the failure range.
            return Invoke<int>("Save", new { filter });
        }

        public bool Update(OrderFilterInfo filter)
        {
            // A bool result reads as false when Data is missing, so false covers both a refusal
            // and an empty reply.
            return Invoke<bool>("Update", new { filter });
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }

        public bool SetEnable(int id, bool isEnable)
        {
            return Invoke<bool>("SetEnable", new { id, isEnable });
        }

        public bool SetOftened(int id, bool isOftened)
        {
            return Invoke<bool>("SetOftened", new { id, isOftened });
        }

        /// <summary>
        /// 为所选的（至多 100 条）订单规则生成分享码，其他会员可凭它导入
        /// </summary>
        public string CreateSharePassword(int[] ids)
        {
            // ids is sent as a JSON array, e.g. {"ids":[1,2]}, and a null array is sent as null.
            return Invoke<string>("CreateSharePassword", new { ids });
        }

        /// <summary>
        /// 凭分享码导入别人分享的订单规则
        /// </summary>
        public bool ImportBySharePassword(string code)
        {
            return Invoke<bool>("ImportBySharePassword", new { code });
        }
    }

    /// <summary>
    /// 由多个订单筛选条件组成的组合条件
    /// </summary>
    public class CombinationFilterClient : ApiClientBase
    {
        /// <summary>
        /// Offers the same operations as OrderFilterClient under another service name. The
        /// differences are that Save returns bool rather than an Id, and there is no GetById or
        /// share-code support.
        /// </summary>
        public CombinationFilterClient(MemberInfo member)
            : base("CombinationFilter", member)
        { }

        public List<CombinationFilterInfo> GetList()
        {
            // Takes no arguments, so the body is {}.
            return Invoke<List<CombinationFilterInfo>>("GetList");
        }

        public bool Save(CombinationFilterInfo filter)
        {
            return Invoke<bool>("Save", new { filter });
        }

        public bool Update(CombinationFilterInfo filter)
        {
            return Invoke<bool>("Update", new { filter });
        }

        public bool Delete(int id)
        {
            return Invoke<bool>("Delete", new { id });
        }

        public bool SetEnable(int id, bool isEnable)
        {
            return Invoke<bool>("SetEnable", new { id, isEnable });
        }

        public bool SetOftened(int id, bool isOftened)
        {
            return Invoke<bool>("SetOftened", new { id, isOftened });
        }
    }
}
