/*
 * Lets a batch edit pick one of the shop's freight templates and write its ID and name onto each
 * product. The template list comes from a FreightTemplateBLL instance obtained once per shop in
 * the constructor. The read method returns its cached Datas, while the refresh method first calls
 * LoadDatas(true) and then returns Datas. Templates count as equal when their IDs match; names are
 * not compared.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 运费模板：从店铺的运费模板中选一个（ActionItem 还原时参数按 AliFreightTemplate 的 JSON 读回）
    /// </summary>
    class FreightTemplate : ComboModelBase<AliFreightTemplate>
    {
        private readonly FreightTemplateBLL _freightBLL;

        public FreightTemplate(JSON.GTA.Entity.OnlineShop currentShop)
        {
            this._freightBLL = FreightTemplateBLL.EnsureInstance(currentShop);
        }

        public override string Category { get; set; } = "基本信息";

        public override string Title
        {
            get { return lang.FreightTemplate; }
        }

        protected override AliFreightTemplate GetValue(AliProduct product)
        {
            return null;
        }

        protected override bool SetValue(ref AliProduct product, AliFreightTemplate value)
        {
            // A null choice, or a product already on that template, returns false so the product
            // counts as unchanged. ID and name are always written together.
            if (value == null || product.FreightTemplateId == value.ID)
                return false;
            product.FreightTemplateId = value.ID;
            product.FreightTemplateName = value.Name;
            return true;
        }

        protected override Func<AliFreightTemplate, AliFreightTemplate, bool> CreateCompareMethod()
        {
            return (x, y) => x.ID == y.ID;
        }

        protected override Func<IEnumerable<AliFreightTemplate>> CreateReadItemsMethod()
        {
            return () => _freightBLL.Datas;
        }

        protected override Func<IEnumerable<AliFreightTemplate>> CreateRefreshItemsMethod()
        {
            return () =>
            {
                _freightBLL.LoadDatas(true);
                return _freightBLL.Datas;
            };
        }
    }
}
