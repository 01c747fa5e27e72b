/*
 * Checks small entities: the error of a required column mapping, a template's name and time taken
 * from the constructor, the explicit conversion of OnlineShop to ONLINE_SHOP, and the ordering of
 * DateTimeSpan.OrderItems.
 */
using System;
using System.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using Xunit;

namespace Basic.Tests
{
    public class SmallEntityTests
    {
        [Fact]
        public void ARequiredMappingWithoutAColumnIsMarkedUntilOneIsChosen()
        {
            var column = new ExcelMappingColumn { IsRequired = true, IsEnabled = true, AttrValue = new ColumnInfo("请选择", -1) };
            // Column index -1 counts as nothing chosen, so a required, enabled mapping reports it
            // is required.
            Assert.Equal("必填", column.Error);
            column.AttrValue = new ColumnInfo("SKU", 2);
            Assert.Equal(string.Empty, column.Error);
            column.IsEnabled = false;
            column.AttrValue = null;
            // Once disabled, the mapping gives no error even with no value.
            Assert.Equal(string.Empty, column["AttrValue"]);
        }

        [Fact]
        public void ATemplateIsNamedByItsFileAndKeepsItsTime()
        {
            var info = new ExcelTemplateInfo(System.IO.Path.Combine("Templates", "速卖通导出.xlsx"), (int)ShopType.Ali, "2024-01-02 10:00:00");
            // The name is the file name without its folder or extension, and the time string is
            // kept as given.
            Assert.Equal("速卖通导出", info.TemplateName);
            Assert.Equal("2024-01-02 10:00:00", info.UpdateTime);
        }

        [Fact]
        public void AShopConvertsToItsOldForm()
        {
            var shop = new OnlineShop(7001, ShopType.Ali, "seller-1") { AccessToken = "token" };
            shop.Databases[DatabaseType.Order] = new DatabaseInfo(@"C:\data\order.db", "pw");

            // The conversion copies the id, the type as a byte and the token, and keys DBS by the
            // database type's number; a null shop converts to null.
            var old = (ONLINE_SHOP)shop;

            Assert.Equal(7001, old.SHOP_ID);
            Assert.Equal((byte)ShopType.Ali, old.SHOP_TYPE);
            Assert.Equal("token", old.SHOP_AccessToken);
            Assert.True(old.DBS.ContainsKey((long)DatabaseType.Order));
            Assert.Null((ONLINE_SHOP)(OnlineShop)null);
        }

        [Fact]
        public void OnlyLongerLoadRangesAreOfferedAfterTheDefaultOne()
        {
            var month = DateTimeSpan.OrderItems.First(i => i.Value == 1 && i.Unit == DateTimeUnit.Month);
            var all = DateTimeSpan.OrderItems.First(i => i.Unit == DateTimeUnit.All);

            // CompareTo returns 1 for ranges placed after the given one, so the longer ranges are
            // exactly those following one month in the list, and none follow All.
            var longer = DateTimeSpan.OrderItems.Where(i => i.CompareTo(month) == 1).ToArray();

            Assert.DoesNotContain(month, longer);
            Assert.Equal(DateTimeSpan.OrderItems.Skip(DateTimeSpan.OrderItems.IndexOf(month) + 1), longer);
            Assert.Empty(DateTimeSpan.OrderItems.Where(i => i.CompareTo(all) == 1));
            // All starts at DateTime.MinValue. One month goes back a month from the moment it is
            // read, so the check allows a minute before that.
            Assert.Equal(DateTime.MinValue, all.GetDatetime);
            Assert.InRange(month.GetDatetime, DateTime.Now.AddMonths(-1).AddMinutes(-1), DateTime.Now.AddMonths(-1));
            // Any range compares as later than null.
            Assert.Equal(1, month.CompareTo(null));
        }
    }
}
