/*
 * Checks that Factory.EnsureInstance reads the DAL setting, creates each DAL type from the
 * assembly it names, and hands back one shared instance.
 */
using System;
using JSON.GTA.DALFactory;
using Xunit;

namespace Data.Tests
{
    public class FactoryTests
    {
        [Fact]
        public void TheFactoryComposesTheDalNamedByTheDalSetting()
        {
            // The shipped setting names the assembly relative to the program folder.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;

            var factory = Factory.EnsureInstance();

            // Dal keeps the file name exactly as the setting gives it, with no folder. Loading it
            // therefore depends on the current directory set above.
            Assert.Equal("JSON.GTA.DAL.dll", factory.Dal);
            Assert.Equal("JSON.GTA.DAL.User", factory.CreateUserDAL().GetType().FullName);
            Assert.Equal("JSON.GTA.DAL.MarkDAL", factory.CreateMarkDAL().GetType().FullName);
            Assert.Equal("JSON.GTA.DAL.LogisticsDAL", factory.CreateLogisticsDAL().GetType().FullName);
            Assert.Equal("JSON.GTA.DAL.AddresserDAL", factory.CreateAddresserDAL().GetType().FullName);
            Assert.Same(factory, Factory.EnsureInstance());
        }
    }
}
