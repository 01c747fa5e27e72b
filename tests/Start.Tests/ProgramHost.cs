using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Start.Tests
{
    /// <summary>
    /// Runs test code as the program runs: in an application domain whose entry assembly is this
    /// test assembly, so AppUtility.ExecPath is the test output folder (the program folder), the
    /// folder DatabaseInfo roots the stores at.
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

        /// <summary>
        /// Assertion failures are not serializable: they come back as their text.
        /// </summary>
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
    }
}
