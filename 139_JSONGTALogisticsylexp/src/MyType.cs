/*
 * Pairs a code in Name with display text in Value. ToString returns the display text for lists,
 * while Helper.Submit parses Name as the integer sent to the carrier.
 */
namespace JSON.GTA.Logistics.ylexp
{
    /// <summary>
    /// 代码与显示名(物品类别、语言、付款方式、IOSS类型)
    /// </summary>
    public class MyType
    {
        public MyType(string name, string value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>代码</summary>
        public string Name { get; private set; }

        /// <summary>显示名</summary>
        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
