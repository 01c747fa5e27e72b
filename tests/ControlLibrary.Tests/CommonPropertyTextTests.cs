/*
 * Checks CommonPropertyText, which turns the text of a custom SKU property into values and back,
 * and Check, which validates a property's name and values. Check returns a message for the first
 * rule broken and null when the input is accepted.
 */
using System.Linq;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using Xunit;

namespace ControlLibrary.Tests
{
    /// <summary>
    /// The values of a custom SKU property as 自定义规格 (CommonPropertyManage) edits them.
    /// </summary>
    public class CommonPropertyTextTests
    {
        [Fact]
        public void EachLineIsAValueWithAnOptionalChineseName()
        {
            // Blank lines are dropped and each part is trimmed; "  red  " repeats "Red" apart from
            // case and is left out.
            var values = CommonPropertyText.Parse("Red|红色\r\nBlue\n\n  red  \nGreen | 绿色 ");

            Assert.Equal(new[] { "Red", "Blue", "Green" }, values.Select(v => v.PropertyValue).ToArray());
            // A line without "|" gets an empty Chinese name, not null.
            Assert.Equal(new[] { "红色", "", "绿色" }, values.Select(v => v.PropertyCnValue).ToArray());
            // Format joins lines with Environment.NewLine, and the Replace makes the comparison
            // independent of it.
            Assert.Equal("Red|红色\r\nBlue\r\nGreen|绿色", CommonPropertyText.Format(values).Replace(System.Environment.NewLine, "\r\n"));
        }

        [Fact]
        public void APropertyNeedsAFreeNameAndAValue()
        {
            var color = new CommonSkuProperty { PropertyId = 1, PropertyName = "Color" };
            var existing = new[] { color };
            var one = CommonPropertyText.Parse("S");

            Assert.Equal("请输入规格名称", CommonPropertyText.Check(" ", one, existing, null));
            // A text made only of blank lines parses to no values.
            Assert.Equal("请至少输入一个规格值", CommonPropertyText.Check("Size", CommonPropertyText.Parse(" \n "), existing, null));
            // Names are compared ignoring case, so "color" clashes with "Color".
            Assert.Equal("规格名称已存在", CommonPropertyText.Check("color", one, existing, null));
            // The last argument is the property being edited, and it may keep its own name.
            Assert.Null(CommonPropertyText.Check("Color", one, existing, color));
            Assert.Null(CommonPropertyText.Check("Size", one, existing, null));
        }
    }
}
