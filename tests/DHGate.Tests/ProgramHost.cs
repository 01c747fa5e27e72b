using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using JSON.GTA.API.Contract;
using JSON.GTA.DAL.DB;
using JSON.GTA.Entity;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DHGate.Tests
{
    /// <summary>
    /// Runs test code as the program runs: in a fresh application domain whose base folder is the
    /// test output folder (the program folder).
    /// </summary>
    public static class ProgramHost
    {
        public static void Main(string[] args)
        {
        }

        public static void Run(CrossAppDomainDelegate action)
        {
            var assembly = typeof(ProgramHost).Assembly.Location;
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            try
            {
                domain.ExecuteAssembly(assembly);
                domain.SetData("action", action);
                domain.DoCallBack(RunAction);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void RunAction()
        {
            try
            {
                SynchronizationContext.SetSynchronizationContext(null);
                RuntimeHelpers.RunClassConstructor(typeof(JSON.GTA.AppContext).TypeHandle);
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("action"))();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.ToString());
            }
        }

        /// <summary>
        /// A signed-in DHGate shop with its order database created, as the program opens it.
        /// </summary>
        public static OnlineShop CreateShop()
        {
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
            if (Directory.Exists(data))
                Directory.Delete(data, true);
            Maintainer.UserDBCreateOrUpgrade();
            var shop = new OnlineShop(9, ShopType.DhGate, "dhseller") { Nickname = "dhseller", AccessToken = "token-1" };
            new Maintainer().CreateOrUpgrade(shop);
            JSON.GTA.AppContext.SetAccount(new MemberInfo(1, "seller", "password", new System.Collections.Generic.List<ShopInfo>()) { Marks = new System.Collections.ObjectModel.ReadOnlyCollection<MemberMark>(new MemberMark[0]) }, null, new[] { shop });
            return shop;
        }
    }
}
