/*
 * Checks how DeclareSetterInfo rewrites the declaration lines of a package from its settings and
 * what it leaves unchanged. It also checks how the limit strings are validated through the indexer
 * and Error.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;
using Xunit;
using Declare = JSON.GTA.Entity.DeclareSetterInfo.CalculationDeclare<string>;

namespace Basic.Tests
{
    public class DeclareSetterTests
    {
        /// <summary>
        /// Shared settings: name templates with bracketed placeholders, multipliers of 0.5 for
        /// value and 2 for weight, and limits of 15, 0.3 and 2 kept as strings.
        /// </summary>
        private static DeclareSetterInfo Setter()
        {
            return new DeclareSetterInfo
            {
                TradeName = "[英文品名] x[数量]",
                TradeNameCN = "[中文品名]-[商家编码]",
                DeclareValuePer = 0.5,
                DeclareWeightPer = 2,
                MaxDeclareValue = "15",
                MaxDeclareWeight = "0.3",
                MaxProductNumber = "2",
            };
        }

        [Fact]
        public void PackageDeclarationFollowsTheSettings()
        {
            var items = new List<Declare> { new Declare { ENDeclareName = "Shirt", CHDeclareName = "衬衫", Sku = "A1", Number = 3, DeclaredValue = 20, DeclaredWeight = 0.2 } };

            Setter().GetDeclareValue(items, true);

            // From a count of 3, a value of 20 and a weight of 0.2, the line ends with the count
            // cut to the limit of 2, a value of 7.5 and a weight of 0.4. The weight is compared to
            // six decimals because it is a double.
            Assert.Equal(2, items[0].Number);
            Assert.Equal(7.5, items[0].DeclaredValue);
            Assert.Equal(0.4, items[0].DeclaredWeight, 6);
            // Placeholders take the line's English name and cut count, or its Chinese name and
            // SKU, giving "Shirt x2" and "衬衫-A1".
            Assert.Equal("Shirt x2", items[0].ENDeclareName);
            Assert.Equal("衬衫-A1", items[0].CHDeclareName);
        }

        [Fact]
        public void PaidAmountsAreKeptAndBlankSettingsChangeNothing()
        {
            var items = new List<Declare> { new Declare { ENDeclareName = "Shirt", Number = 3, DeclaredValue = 20, DeclaredWeight = 0.2 } };
            // With false as the second argument, the declared value of 20 stays as it was.
            Setter().GetDeclareValue(items, false);
            Assert.Equal(20, items[0].DeclaredValue);

            var blank = new DeclareSetterInfo();
            // With nothing set, the value comes back unchanged, and the trade name joins the
            // distinct non-empty names with commas in first-seen order.
            Assert.Equal(99, blank.GetDeclareValue(99));
            Assert.Equal("Shirt,Hat", blank.GetTradeName(new[] { "Shirt", "Hat", "Shirt", "" }));
        }

        [Fact]
        public void LimitsMustBePositiveNumbers()
        {
            var setter = new DeclareSetterInfo { MaxProductNumber = "1.5", MaxDeclareValue = "abc", MaxDeclareWeight = "" };
            // A fractional count and a non-numeric value each give a message, while an empty
            // weight is accepted. Error joins the two messages, so it holds a line break.
            Assert.NotEmpty(setter["MaxProductNumber"]);
            Assert.NotEmpty(setter["MaxDeclareValue"]);
            Assert.Empty(setter["MaxDeclareWeight"]);
            Assert.Contains("\n", setter.Error);
        }
    }
}
