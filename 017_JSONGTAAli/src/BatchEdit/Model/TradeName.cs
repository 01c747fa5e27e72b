/*
 * Batch-edit model for the trade name, which is stored in two languages on ProductRefrence.
 * CnAndEnTypes acts as a rotating queue: its first entry picks which field GetValue reads and
 * SetValue writes. Each SetValue moves that entry to the end, so consecutive get/set pairs
 * alternate between the two fields. SetValue returns true only when the value actually changed.
 */
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class TradeName : SimpleModelBase<string>
    {
        public override string Category { get; set; } = "其他";
        private IProcessor[] processors;
        public override string Title
        {
            get { return lang.TradeName; }
        }
        public string CnAndEnType { get; set; }
        public List<string> CnAndEnTypes { get; set; }
        public override bool IsCnAndEn { get { return true; } }
        public TradeName()
        {
            // Starts empty, so the list must be filled before the first GetValue or SetValue,
            // since First() throws on an empty list.
            CnAndEnTypes = new List<string>();
        }
        protected override IProcessor[] GenProcessors()
        {
            if (null == processors)
            {
                processors = new IProcessor[]
                {
                    new FrontAddTextProcessor(false),
                    new FrontRemoveTextProcessor(false),
                    new BehindAddTextProcessor(false),
                    new BehindRemoveTextProcessor(false),
                    new FindAndReplaceTextProcessor(false),
                    new ReplaceAllTextProcessor(false)
                };
            }
            return processors;
        }

        protected override string GetValue(AliProduct product)
        {
            if (CnAndEnTypes.First() == "CN")
            {
                return product.ProductRefrence.TradeNameCN;
            }
            return product.ProductRefrence.TradeName;
        }

        protected override bool SetValue(ref AliProduct product, string value)
        {
            if (CnAndEnTypes.First() == "CN")
            {
                // Rotating before the write is harmless because the branch is already chosen; e.g.
                // ["CN","EN"] writes TradeNameCN and leaves ["EN","CN"], so the next GetValue
                // reads TradeName.
                FlipArray();
                var result= product.ProductRefrence.TradeNameCN == value;
                product.ProductRefrence.TradeNameCN = value;
                return !result;
            }
            FlipArray();
            bool valueResult = product.ProductRefrence.TradeName == value;
            product.ProductRefrence.TradeName = value;
            return !valueResult;
        }

        /// <summary>
        /// Moves the first entry to the end; with a single entry the list is unchanged.
        /// </summary>
        public void FlipArray()
        {
            var temp = CnAndEnTypes.First();
            CnAndEnTypes.RemoveAt(0);
            CnAndEnTypes.Add(temp);
        }
    }

    
}
