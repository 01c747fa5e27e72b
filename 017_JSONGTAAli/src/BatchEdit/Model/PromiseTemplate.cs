/*
 * Offers a drop-down of service templates for batch assignment. The items come from a
 * PromiseTemplateBLL obtained for the given shop, and a refresh forces that BLL to reload before
 * the list is read again. SetValue writes the chosen template's OnineID onto the product and
 * reports whether the id moved.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class PromiseTemplate : ComboModelBase<AliPromiseTemplate>
    {
        private PromiseTemplateBLL _promiseBLL;
        public override string Category { get; set; } = "基本信息";

        /// <summary>
        /// Obtains the shop's PromiseTemplateBLL once and keeps it for both the read and refresh
        /// methods.
        /// </summary>
        public PromiseTemplate(JSON.GTA.Entity.OnlineShop currentShop)
        {
            this._promiseBLL = PromiseTemplateBLL.EnsureInstance(currentShop);
        }

        public override string Title
        {
            get { return "服务模块"; }
        }

        #region Get/Set Value

        protected override AliPromiseTemplate GetValue(AliProduct product)
        {
            return null;
        }

        /// <summary>
        /// isChanged here is true when the ids already match or when value is null, so its negation
        /// is the result. It returns true only for a non-null template whose OnineID differed. For
        /// example, 7 to 9 returns true, 7 to 7 returns false, and a null value returns false with
        /// the product left unchanged.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, AliPromiseTemplate value)
        {
            bool isChanged = value != null && product.PromiseTemplateID == value.OnineID;
            if (value != null)
            {
                product.PromiseTemplateID = value.OnineID;
            }
            else
            {
                isChanged = true;
            }
            return !isChanged;
        }
        #endregion

        /// <summary>
        /// Templates are treated as equal when their OnineID values match.
        /// </summary>
        protected override Func<AliPromiseTemplate, AliPromiseTemplate, bool> CreateCompareMethod()
        {
            return (val1, val2) => val1.OnineID == val2.OnineID;
        }

        protected override Func<IEnumerable<AliPromiseTemplate>> CreateReadItemsMethod()
        {
            return () => this._promiseBLL.Datas;
        }

        /// <summary>
        /// Calls LoadDatas(true) before reading Datas, so the refreshed list reflects a fresh load
        /// rather than the cached one.
        /// </summary>
        protected override Func<IEnumerable<AliPromiseTemplate>> CreateRefreshItemsMethod()
        {
            return () =>
            {
                _promiseBLL.LoadDatas(true);
                return _promiseBLL.Datas;
            };
        }

    }
}
