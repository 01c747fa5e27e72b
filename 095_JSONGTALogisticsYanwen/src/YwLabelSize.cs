/*
 * Holds the fixed, read-only list of label sizes, each with a display name and a value. The static
 * constructor builds LabelSizes once, and callers cannot add to it or replace it.
 */
using System.Collections.ObjectModel;

namespace JSON.GTA.Logistics.Yanwen
{
    /// <summary>
    /// 燕文标签类型
    /// </summary>
    class YwLabelSize
    {
        public YwLabelSize(string nameAndVlaue)
            : this(nameAndVlaue, nameAndVlaue)
        {
        }
        private YwLabelSize(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// 值
        /// </summary>
        public string Value { get; private set; }

        public static ReadOnlyCollection<YwLabelSize> LabelSizes { get; private set; }

        static YwLabelSize()
        {
            // The first three sizes use one string for both name and value. The last one shows
            // "10x10" but carries "A10x10", so it needs the private two-argument constructor.
            LabelSizes = new ReadOnlyCollection<YwLabelSize>(new[]{
                new YwLabelSize("A4"),
                new YwLabelSize("A5"),
                new YwLabelSize("A6"),
                new YwLabelSize("10x10","A10x10")        
            });
        }
    }
}
