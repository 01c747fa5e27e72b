/*
 * Checks setting entities. An EmailAccount survives XML serialization, compares by value and
 * copies its fields; new items report what is missing; and each ShopType has a FilterShopEnum flag
 * of the same name.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.GTA.Entity.Filter;
using Xunit;

namespace Basic.Tests
{
    public class SettingEntityTests
    {
        [Fact]
        public void EmailAccountSurvivesItsXmlFileAndComparesByValue()
        {
            var account = new EmailAccount { Host = "smtp.mail.test", Prot = 465, IsSSL = true, Email = "seller@mail.test", Password = "p" };
            var serializer = new XmlSerializer(typeof(EmailAccount));
            var writer = new StringWriter();
            serializer.Serialize(writer, account);

            var read = (EmailAccount)serializer.Deserialize(new StringReader(writer.ToString()));

            // Equality compares field values, so the read copy equals the original until its
            // password changes.
            Assert.Equal(account, read);
            Assert.Equal(account.Guid, read.Guid);
            read.Password = "changed";
            Assert.NotEqual(account, read);
            // Copy writes the caller's values into the argument, so account takes the changed
            // password.
            read.Copy(account);
            Assert.Equal("changed", account.Password);
        }

        [Fact]
        public void NewItemsAreEmptyAndInvalidOnesNameTheirFaults()
        {
            var template = new EmailTemplate();
            Assert.True(template.IsEmpty);
            // Both missing fields are reported, name first, joined by Environment.NewLine.
            Assert.Equal("请输入模板名称" + Environment.NewLine + "请输入邮件主题", template.Error);
            template.Name = "催付";
            Assert.False(template.IsEmpty);

            // A port of 0 gives a message about the port.
            Assert.Contains("端口", new EmailAccount { Host = "h", Email = "a@b", Prot = 0 }.Error);
        }

        [Fact]
        public void EveryPlatformHasItsFilterFlag()
        {
            foreach (ShopType shopType in Enum.GetValues(typeof(ShopType)))
            {
                var flag = (FilterShopEnum)Enum.Parse(typeof(FilterShopEnum), shopType.ToString());
                // Each flag is 1 shifted left by the platform's number, and None is 0; for
                // ShopType 7 the flag is 128.
                Assert.Equal(shopType == ShopType.None ? 0L : 1L << (int)shopType, (long)flag);
            }
        }
    }
}
