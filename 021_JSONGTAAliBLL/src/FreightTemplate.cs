/*
 * Caches a shop's freight templates locally and asks the online API for shipping costs. Get and
 * GetOnline follow a local-first pattern: an empty cache is filled synchronously. A non-empty
 * cache is returned at once, with a background refresh queued when this shop's FreightTemplateSync
 * log says NeedSync. GetOnline wipes every stored template, re-adds the fetched ones and stamps
 * the sync time with EveryShop scope. Both OnlineCalculateFreight overloads forward to the API,
 * and ValidateFreight is a separate guard that neither of them calls.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Collections.Generic;
namespace JSON.GTA.Ali.BLL
{
    public class FreightTemplate
    {
        private IFreightTemplateAPI freightTemplateAPI;
        private IFreightTemplateDAL freightTemplateDAL;
        public ONLINE_SHOP CurrentShop
        {
            get;
            set;
        }
        public FreightTemplate(ONLINE_SHOP shop)
        {
            CurrentShop = shop;
            freightTemplateAPI = global::JSON.GTA.Ali.AliFactory.APIFactory.CreateFreightTemplateAPI(shop);
            freightTemplateDAL = DALFactory.DALFactory.CreateFreightTemplateDAL(shop);
        }
        public IList<AliFreightTemplate> GetOnline()
        {
            var templates = freightTemplateAPI.Get(true);
            // A failed wipe returns the fetched templates without storing them or touching the
            // sync log. A null fetch still leaves the store empty and the time stamped.
            if (!freightTemplateDAL.DelAllFreightTemplates())
                return templates;
            if (templates != null)
            {
                foreach (var template in templates)
                    EnsureFreightTemplateLatest(template);
            }
            var syncLog = SyncLog.GetInstance(CurrentShop);
            syncLog.SetLastAsyncTime(SyncLogType.FreightTemplateSync, DateTime.Now, SynlogScope.EveryShop, null, true);
            return templates;
        }
        private bool EnsureFreightTemplateLatest(AliFreightTemplate template)
        {
            if (template == null)
                return false;
            // The template is inserted when absent and updated otherwise; GetOnline discards the
            // returned flag.
            if (!freightTemplateDAL.Exist(template))
                return freightTemplateDAL.AddFreightTemplate(template);
            else
                return freightTemplateDAL.UpdateFreightTemplate(template);
        }
        /// <summary>
        /// 在线计算运费.
        /// </summary>
        /// <param name="templateID"></param>
        /// <param name="length"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="weight"></param>
        /// <param name="count"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        public IList<AliFreightInfo> OnlineCalculateFreight(long templateID, int length, int width, int height, double weight, uint count, string country, bool isCustomPackWeight, int? packBaseUnit, int? packAddUnit, double? packAddWeight)
        {
            var freightInfos = freightTemplateAPI.CalculateFreight(templateID, length, width, height, weight, count, country, isCustomPackWeight, packBaseUnit, packAddUnit, packAddWeight);
            return freightInfos;
        }
        /// <summary>
        /// 计算运费
        /// </summary>
        /// <param name="product"></param>
        /// <param name="country"></param>
        /// <returns></returns>
        public IList<AliFreightInfo> OnlineCalculateFreight(AliProduct product, string country)
        {
            // Maps the product's package fields onto the API parameters. IsPackSell becomes
            // isCustomPackWeight, and BaseUnit, AddUnit and AddWeight pass through as the nullable
            // per-pack values.
            return OnlineCalculateFreight(product.FreightTemplateId, product.PackageLength, product.PackageWidth, product.PackageHeight, product.GrossWeight, product.LotNum, country, product.IsPackSell, product.BaseUnit, product.AddUnit, product.AddWeight);
        }
        public void ValidateFreight(AliProduct product)
        {
            // Any zero among the template id, the three package dimensions, gross weight or lot
            // size throws. BaseUnit, AddUnit and AddWeight are checked only when IsPackSell is
            // true, so a non-pack product with BaseUnit 0 passes.
            if (product.FreightTemplateId == 0 || product.PackageLength == 0 || product.PackageWidth == 0 || product.PackageHeight == 0 ||
                product.GrossWeight == 0 || product.LotNum == 0 || (product.IsPackSell ? product.BaseUnit == 0 : false) || (product.IsPackSell ? product.AddUnit == 0 : false) || (product.IsPackSell ? product.AddWeight == 0 : false))
                throw new Exception(RSBll.CalFreightValidation);
        }
        /// <summary>
        /// 获取运费模板,如果为获取到则执行获取线上的操作、
        /// 如果获取到，则根据情况启动后台线程去更新。
        /// </summary>
        /// <returns></returns>
        public IList<AliFreightTemplate> Get(out GTATask task)
        {
            IList<AliFreightTemplate> freightTemplates = freightTemplateDAL.GetAll(false);
            var syncLog = SyncLog.GetInstance(CurrentShop);
            bool needSync = false;
            needSync = syncLog.IsAsyncData(SyncLogType.FreightTemplateSync, SynlogScope.EveryShop) == SynclogState.NeedSync;
            if (freightTemplates == null || freightTemplates.Count <= 0)
            {
                // The caller already waited for the synchronous refresh, so no background task is
                // handed back.
                task = null;
                freightTemplates = GetOnline();
            }
            else
            {
                if (needSync)
                {
                    // The shop's string form goes into the task name because templates are kept
                    // and logged per shop.
                    var taskName = string.Format(RSBll.SyncFreightTemplate, CurrentShop.ToString());
                    task = new GTATask(taskName, (Func<IList<AliFreightTemplate>>)GetOnline, false, false);
                    TaskEngine.AddTask(task);
                }
                else
                    task = null;
            }
            return freightTemplates;
        }
    }
}
