using System;
using System.IO;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Wish.Tests
{
    /// <summary>
    /// Runs test code as the program runs: in an application domain whose entry assembly is this
    /// test assembly (AppUtility.ExecPath is the test output folder), with the given values in the
    /// domain's data (Arg(name)).
    /// </summary>
    public static class ProgramHost
    {
        public static void Main(string[] args)
        {
        }

        public static void Run(CrossAppDomainDelegate action, params string[] nameValues)
        {
            var assembly = typeof(ProgramHost).Assembly.Location;
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = assembly + ".config" });
            try
            {
                domain.ExecuteAssembly(assembly);
                for (int i = 0; i + 1 < nameValues.Length; i += 2)
                    domain.SetData(nameValues[i], nameValues[i + 1]);
                domain.SetData("action", action);
                domain.DoCallBack(RunAction);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public static string Arg(string name)
        {
            return (string)AppDomain.CurrentDomain.GetData(name);
        }

        /// <summary>
        /// Assertion failures are not serializable: they come back as their text.
        /// </summary>
        static void RunAction()
        {
            try
            {
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("action"))();
            }
            catch (Exception exception)
            {
                throw new Exception(exception.ToString());
            }
        }
    }
}
