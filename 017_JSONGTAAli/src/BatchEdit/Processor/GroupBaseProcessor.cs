/*
 * Shared base for batch steps that rewrite a product's set of group ids, taking a sequence of
 * group ids as the argument. The constructor binds the step to one shop and fetches that shop's
 * group data, which GetDisplayArgumnet uses to show the chosen ids as group names joined by the
 * ideographic comma.
 */
using System;
using System.Collections.Generic;
using System.Text;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Entity;
using JSON.GTA.ComponentModel;
using JSON.GTA.Ali.Converter;
using JSON.GTA.Ali.API;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    abstract class GroupBaseProcessor : ProcessorBase<SortReadOnlyCollection<Int64>, IEnumerable<Int64>>
    {
        private readonly ProductGroupBLL _groupBLL;
        private readonly bool _isVerify;

        public GroupBaseProcessor(OnlineShop currentShop,bool isVerify)
        {
            this.CurrentShop = currentShop;
            this._groupBLL = JSON.GTA.Ali.BLL.ProductGroupBLL.EnsureInstance(currentShop);
            this._isVerify = isVerify;
        }

        public abstract override string Title { get; }

        protected abstract override SortReadOnlyCollection<Int64> Process(SortReadOnlyCollection<Int64> value, IEnumerable<Int64> argument);

        public OnlineShop CurrentShop { get; private set; }
        public override string DataTemplateKey
        {
            get
            {
                return "GroupProcessor";
            }
        }


        public override string GetDisplayArgumnet()
        {
            return JSON.GTA.Ali.Converter.ProductGroupConverter.Convert(this.Argument, this._groupBLL.Datas, "、");
        }

        protected override string VerifyArgument(IEnumerable<long> argument)
        {
            // No check is made, so any argument, null included, passes.
            return string.Empty;
        }

        protected override IEnumerable<long> GetArgumentDefault()
        {
            // A new step starts with no groups chosen.
            return null;
        }
    }
}
