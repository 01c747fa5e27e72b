/*
 * Pairs values with their position in the template source, and implicit conversions let generated
 * code pass plain tuples wherever these types are expected.
 */
namespace JSON.Libraries.ExcelTemplate.Engine.Infrastructure
{
    using System;

    /// <summary>
    /// 带位置的值：Razor 生成的代码以 Tuple.Create(值, 位置) 传入
    /// </summary>
    public class PositionTagged<T>
    {
        public PositionTagged(T value, int position)
        {
            Value = value;
            Position = position;
        }

        public T Value { get; private set; }

        public int Position { get; private set; }

        /// <summary>
        /// For Tuple.Create(value, position), Item1 becomes Value and Item2 becomes Position.
        /// </summary>
        public static implicit operator PositionTagged<T>(Tuple<T, int> value)
        {
            return new PositionTagged<T>(value.Item1, value.Item2);
        }
    }

    /// <summary>
    /// 属性值的一部分：前缀、值，以及值是否为文字
    /// </summary>
    public class AttributeValue
    {
        public AttributeValue(PositionTagged<string> prefix, PositionTagged<object> value, bool literal)
        {
            Prefix = prefix;
            Value = value;
            Literal = literal;
        }

        public PositionTagged<string> Prefix { get; private set; }

        public PositionTagged<object> Value { get; private set; }

        public bool Literal { get; private set; }

        public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<object, int>, bool> value)
        {
            // Item1 converts to PositionTagged<string> through the operator above, while Item2 is
            // wrapped by hand as PositionTagged<object>.
            return new AttributeValue(value.Item1, new PositionTagged<object>(value.Item2.Item1, value.Item2.Item2), value.Item3);
        }

        /// <summary>
        /// Tuple&lt;string,int&gt; does not convert to Tuple&lt;object,int&gt; because tuples are
        /// not covariant, so a string value needs this separate overload, which stores the string
        /// as an object.
        /// </summary>
        public static implicit operator AttributeValue(Tuple<Tuple<string, int>, Tuple<string, int>, bool> value)
        {
            return new AttributeValue(value.Item1, new PositionTagged<object>(value.Item2.Item1, value.Item2.Item2), value.Item3);
        }
    }
}
