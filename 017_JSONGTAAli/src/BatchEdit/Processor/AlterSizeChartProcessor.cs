/*
 * Batch-edit processor for size-chart info. Process ignores the item's current value and returns
 * the argument, so every processed item receives the argument the user set up. The default
 * argument is a new, empty Info.
 */
using System;
using static JSON.GTA.Ali.BatchEdit.Model.SizeChart;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    class AlterSizeChartProcessor : ProcessorBase<Info, Info>
    {
        public AlterSizeChartProcessor(OnlineShop currentShop)
        {
            // A null shop is rejected here, so CurrentShop is never null after construction.
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }
            this.CurrentShop = currentShop;
        }

        public OnlineShop CurrentShop { get; private set; }

        public override string Title
        {
            get { return "修改尺码表"; }
        }
        public override string DataTemplateKey
        {
            get { return "AlterSizeChartProcessor"; }
        }

        protected override Info GetArgumentDefault()
        {
            return new Info();
        }

        protected override Info Process(Info value, Info argument)
        {
            return argument;
        }
    }
}
