/*
 * Base for single-value numeric models: it keeps a decimal count from its constructor and builds
 * the six number processors with it. The static CreateNumberProecssors is also called directly by
 * the price, shipping cost, MSRP and inventory models, which work on variant arrays instead.
 */
using JSON.GTA.Plugins.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model {
	/// <summary>
	/// 数值修改模型的基类
	/// </summary>
	internal abstract class NumberModelBase : SimpleModelBase<double> {
		public override abstract string Title { get; }
        protected abstract override double GetValue(JSON.GTA.Wish.Entity.WishProduct product);
        protected abstract override void SetValue(ref JSON.GTA.Wish.Entity.WishProduct product, double value);
        /// <summary>
        /// 保留小数点位数(用于处理器)
        /// </summary>
        public int Decimals {
            get;
            private set;
        }
		/// <summary>
		/// 创建子类时,记得给他传参数
		/// </summary>
		/// <param name="decimals">小数点位数</param>
		public NumberModelBase(int decimals = 0) {
		  	Decimals = decimals;
		}
        
		protected override IProcessor[] GenProcessors() {
            // The constructor sets Decimals before Processors is first read, so this lazy call
            // gets the subclass's value; the default is 0.
            return CreateNumberProecssors(Decimals);
        }

        /// <summary>
        /// NumberKeepDigitProcessor is the only one of the six built without the decimals argument.
        /// </summary>
        internal static IProcessor[] CreateNumberProecssors(int decimals) {
            return new IProcessor[]{
                new AddNumberProcessor(decimals),
                new SubtractNumberProcessor(decimals),
                new MultiplyNumberProcessor(decimals),
                new DivideNumberProcessor(decimals),
                new ReplaceNumberProcessor(decimals),
                new NumberKeepDigitProcessor()
            };
        }
    }
}
