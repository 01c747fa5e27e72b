/*
 * Checks the car cascade entities: a selection change deep in the tree is reported once, by the
 * top node, naming the node that changed. An attribute-pair string is split into attribute and
 * value ids. CarCascadeLevel and CarCascadeTemp.VerifyContent accept or refuse the tables and
 * value lists given here.
 */
using System.Collections.Generic;
using JSON.GTA.Entity;
using Xunit;

namespace Basic.Tests
{
    public class CarCascadeTests
    {
        [Fact]
        public void SelectingANodeIsReportedAtTheTopOfTheTree()
        {
            var top = CarCascadeAttr.CreateTopAttr();
            // The pair "200000631,100023" is split at the comma, giving AttrId 200000631 and
            // AttrValueId 100023 as the asserts below check.
            var country = new CarCascadeAttr(top, 1, 100, 24, "China", "200000631,100023", 1);
            var make = new CarCascadeAttr(country, 2, 0, 0, "BYD", "200000632,7", 2);
            var reported = new List<CarCascadeAttr>();
            top.SelectStatusChanged += (s, e) => reported.Add(e.Origin);

            make.IsSelected = true;
            // Setting the same value a second time raises no further event, so reported ends with
            // one entry: the make node itself, not its parent.
            make.IsSelected = true;

            Assert.Equal(new[] { make }, reported);
            Assert.Equal(200000631, country.AttrId);
            Assert.Equal(100023, country.AttrValueId);
            Assert.True(make.IsLeaf());
            Assert.False(top.IsLeaf());
        }

        [Fact]
        public void LevelTableAndTemplateRules()
        {
            // The table starts at 1000 with bytes 0, 1 and 5. Id 1002 is offset 2 and yields 5,
            // while 1003 falls past the three entries and is refused.
            var level = new CarCascadeLevel(1000, new byte[] { 0, 1, 5 });
            byte found;
            Assert.True(level.TryGetLevel(1002, out found));
            Assert.Equal(5, found);
            Assert.False(level.TryGetLevel(1003, out found));

            var country = new[] { new CarCascadeVal(1, 2) };
            var empty = new CarCascadeVal[0];
            // Trailing empty or null lists after filled ones pass. An empty list between two
            // filled ones fails, and so do six filled levels when the flag is true.
            Assert.True(CarCascadeTemp.VerifyContent(new CarCascadeValCollection(new IList<CarCascadeVal>[] { country, country, empty, null }), false));
            Assert.False(CarCascadeTemp.VerifyContent(new CarCascadeValCollection(new IList<CarCascadeVal>[] { country, empty, country }), false));
            Assert.False(CarCascadeTemp.VerifyContent(new CarCascadeValCollection(new IList<CarCascadeVal>[] { country, country, country, country, country, country }), true));
        }
    }
}
