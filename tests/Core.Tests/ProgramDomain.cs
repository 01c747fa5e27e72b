using System;
using System.IO;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Runs a test's code in an application domain started from this test assembly, so that
    /// Assembly.GetEntryAssembly() (the program folder of AppUtility and the image cache) is the
    /// test output folder, as it is the program's folder when the program runs.
    /// </summary>
    public static class ProgramDomain
    {
        public static void Main(string[] args)
        {
        }

        public static void Run(CrossAppDomainDelegate action)
        {
            string assembly = typeof(ProgramDomain).Assembly.Location;
            AppDomain domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly) });
            try
            {
                domain.ExecuteAssembly(assembly);
                domain.SetData("action", action);
                domain.DoCallBack(() =>
                {
                    try
                    {
                        ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("action"))();
                    }
                    catch (Exception exception)
                    {
                        // assertion failures don't cross domains: their text does
                        throw new Exception(exception.ToString());
                    }
                });
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
