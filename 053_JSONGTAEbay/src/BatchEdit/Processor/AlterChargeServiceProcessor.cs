/*
 * Replaces an item's gallery type, listing enhancements and photo display with values from a
 * ChargeServiceArgument. It does so only for items on the site that the argument selects. The
 * argument is built from the current shop whenever a default is requested. Process changes and
 * returns the same ChargeServiceInfo instance it receives.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ebay.Plugins.BatchEdit.Model;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.BLL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Reflection;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Processor
{
    /// <summary>
    /// 更改运费服务选项处理器。
    /// </summary>
    class AlterChargeServiceProcessor : ProcessorBase<ChargeServiceInfo, ChargeServiceArgument>
    {

        /// <summary>
        /// 实例化<see cref="AlterChargeServiceProcessor"/>类。
        /// </summary>
        /// <param name="currentShop"></param>
        public AlterChargeServiceProcessor(ONLINE_SHOP currentShop)
        {
            this.CurrentShop = currentShop;
        }

        /// <summary>
        /// 获取当前平台。
        /// </summary>
        public ONLINE_SHOP CurrentShop { get; private set; }

        /// <summary>
        /// Title属性。
        /// </summary>
        public override string Title
        {
            get { return lang.AlterChargeService; }
        }

        /// <summary>
        /// 当在派生类中重写时，获取模版的键值。
        /// </summary>
        public override string DataTemplateKey
        {
            get { return "AlterChargeServiceProcessor"; }
        }
        /// <summary>
        /// 获取更改运费服务选项处理器参数。
        /// </summary>
        /// <returns>更改运费服务选项处理器参数。</returns>
        protected override ChargeServiceArgument GetArgumentDefault()
        {
            return new ChargeServiceArgument(this.CurrentShop);
        }

        /// <summary>
        /// 处理值。
        /// </summary>
        /// <param name="value">值。</param>
        /// <param name="argument">处理参数。</param>
        /// <returns>返回处理后的值。</returns>
        protected override ChargeServiceInfo Process(ChargeServiceInfo value, ChargeServiceArgument argument)
        {
            // Items from other sites pass through unchanged; both branches return the incoming
            // object.
            if (value.SiteID == argument.SelectedSiteId)
            {
                value.GalleryType = argument.GalleryType.Value;
                // Only features whose IsSelected flag is set are kept, and they replace the
                // previous list entirely; with none selected, the item ends up with an empty
                // array.
                value.ListingEnhancement = argument.FeatureDetails.Where(f => f.IsSelected).Select(f => f.FeatureDetail).ToArray();
                value.PhotoDisplay = argument.PhotoDisplay;
                return value;
            }
            return value;
        }   
    }

    // ChargeServiceArgument: one copy, in 059 (Processor/ChargeServiceArgument.cs).
}
