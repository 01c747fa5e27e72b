using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Magento.Tests
{
    /// <summary>
    /// Runs test code as the program runs: in a fresh application domain whose base folder is the
    /// test output folder (the program folder); argument is handed to the code there.
    /// </summary>
    public static class ProgramHost
    {
        public static void Main(string[] args)
        {
        }

        public static void Run(Action<string> action, string argument)
        {
            var assembly = typeof(ProgramHost).Assembly.Location;
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            try
            {
                domain.ExecuteAssembly(assembly);
                domain.SetData("action", action);
                domain.SetData("argument", argument);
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
                ((Action<string>)AppDomain.CurrentDomain.GetData("action"))((string)AppDomain.CurrentDomain.GetData("argument"));
            }
            catch (Exception exception)
            {
                throw new Exception(exception.ToString());
            }
        }
    }
}
