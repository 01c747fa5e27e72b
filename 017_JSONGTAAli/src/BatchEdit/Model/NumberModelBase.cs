/*
 * Shares one set of arithmetic processors among numeric product fields, each set built with a
 * count of decimals. The package height, length and width models read their integer field as a
 * double and write back the value cast to int. Package type works through the boolean combo base
 * instead. In all four models, the setter returns true only when the stored value actually
 * changed.
 */
using JSON.GTA.Ali.Entity;
using System.ComponentModel;
using System.Data.Common;
using System.Xml.Serialization;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    abstract class NumberModelBase : SimpleModelBase<double>
    {
        public abstract override string Title { get; }

        /// <summary>
        /// The decimals count is fixed for the model's lifetime and passed to every processor
        /// except the keep-digit one.
        /// </summary>
        public NumberModelBase(int decimals = 0)
        {
            Decimals = decimals;
        }

        public int Decimals { get; private set; }

        protected override BatchEditBase.IProcessor[] GenProcessors()
        {
            return CreateNumberProecssors(Decimals);
        }

        /// <summary>
        /// Static, so the same processor set can be built without a model instance. Positions in
        /// the returned array are the processor indices a model selects by.
        /// </summary>
        internal static BatchEditBase.IProcessor[] CreateNumberProecssors(int decimals)
        {
            return new BatchEditBase.IProcessor[]
                       {
                           new BatchEditBase.AddNumberProcessor(decimals),
                           new BatchEditBase.AddPercentageProcessor(decimals),
                           new BatchEditBase.SubtractNumberProcessor(decimals),
                           new BatchEditBase.SubtractPercentageProcessor(decimals),
                           new BatchEditBase.MultiplyNumberProcessor(decimals),
                           new BatchEditBase.DivideNumberProcessor(decimals),
                           new BatchEditBase.ReplaceNumberProcessor(decimals),
                           new BatchEditBase.NumberKeepDigitProcessor(),
                       };
        }

        protected abstract override double GetValue(AliProduct product);
        protected abstract override bool SetValue(ref AliProduct product, double value);
    }

    /// <summary>
    /// 包裹高度
    /// </summary>

    class PackageHeight : NumberModelBase
    {
        public override string Category { get; set; } = "基本信息";
        public override string Title
        {
            get { return lang.PackageHeight; }
        }

        protected override double GetValue(AliProduct product)
        {
            return product.PackageHeight;
        }
        protected override bool SetValue(ref AliProduct product, double value)
        {
            // The cast truncates toward zero before comparing. A current height of 12 and a
            // processed value of 12.7 both give 12, so the method returns false.
            bool changed = product.PackageHeight == (int)value;
            product.PackageHeight = (int)value;
            return !changed;
        }
        public PackageHeight() : base(0) { }
    }

    /// <summary>
    ///  包裹长度
    /// </summary>

    class PackageLength : NumberModelBase
    {
        public override string Category { get; set; } = "基本信息";
        public override string Title
        {
            get { return lang.PackageLength; }
        }

        protected override double GetValue(AliProduct product)
        {
            return product.PackageLength;
        }
        protected override bool SetValue(ref AliProduct product, double value)
        {
            // Truncated the same way as height: a processed 30.9 is stored as 30 and compared as
            // 30.
            bool changed = product.PackageLength == (int)value;
            product.PackageLength = (int)value;
            return !changed;
        }

        public PackageLength() : base(0) { }
    }

    /// <summary>
    /// 包裹类型
    /// </summary>
    class PackageType : BooleanComboModelBase
    {
        public override string Category { get; set; } = "基本信息";

        public override string Title
        {
            get { return lang.PackageType; }
        }

        protected override bool getValue(AliProduct product)
        {
            return product.PackageType;
        }

        protected override bool setValue(ref AliProduct product, bool value)
        {
            // The flag holds equality, so the method returns true only when the boolean flips.
            bool changed = product.PackageType == value;
            product.PackageType = value;
            return !changed;
        }
    }

    /// <summary>
    ///  包裹宽度
    /// </summary>
    class PackageWidth : NumberModelBase
    {
        public override string Category { get; set; } = "基本信息";
        public override string Title
        {
            get { return lang.PackageWidth; }
        }

        protected override double GetValue(AliProduct product)
        {
            return product.PackageWidth;

        }
        protected override bool SetValue(ref AliProduct product, double value)
        {
            // Fractions are dropped by the int cast, so a processed value of 16.5 against a stored
            // 16 reports no change.
            bool changed = product.PackageWidth == (int)value;
            product.PackageWidth = (int)value;
            return !changed;
        }

        public PackageWidth() : base(0) { }
    }
}
