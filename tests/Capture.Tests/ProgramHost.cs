using System;
using System.IO;
using System.Xml.Linq;

// Mono's AppDomain.CreateDomain races when tests create program domains side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Capture.Tests
{
    /// <summary>
    /// The tests that run as the program share its configuration file, so they run one after another.
    /// </summary>
    [Xunit.CollectionDefinition("program", DisableParallelization = true)]
    public class ProgramCollection { }

    /// <summary>
    /// Runs test code as the program runs: in an application domain whose entry assembly is this
    /// test assembly (so AppUtility.ExecPath, where Data/, the capture box and Logistics/ are, is the test output
    /// folder), with the program's appSettings given as key/value pairs (e.g. the stand-in's address), written
    /// into the program's own configuration file meanwhile (under Mono, System.Web's configuration
    /// reads that file again once HttpUtility is used).
    /// </summary>
    public static class ProgramHost
    {
        public static void Main(string[] args)
        {
        }

        public static void Run(CrossAppDomainDelegate action, params string[] settings)
        {
            Run(action, null, settings);
        }

        /// <summary>
        /// section: a configuration section (e.g. system.serviceModel with a client endpoint) put into the program's file too.
        /// </summary>
        public static void Run(CrossAppDomainDelegate action, XElement section, params string[] settings)
        {
            var assembly = typeof(ProgramHost).Assembly.Location;
            var file = assembly + ".config";
            var original = File.ReadAllText(file);
            var config = XDocument.Load(file);
            var appSettings = config.Root.Element("appSettings");
            if (appSettings == null)
            {
                config.Root.AddFirst(appSettings = new XElement("appSettings"));
            }
            for (int i = 0; i + 1 < settings.Length; i += 2)
            {
                appSettings.Add(new XElement("add", new XAttribute("key", settings[i]), new XAttribute("value", settings[i + 1])));
            }
            if (section != null)
            {
                config.Root.Add(section);
            }
            config.Save(file);
            var domain = AppDomain.CreateDomain("program", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(assembly), ConfigurationFile = file });
            try
            {
                domain.ExecuteAssembly(assembly);
                domain.SetData("action", action);
                domain.DoCallBack(RunAction);
            }
            finally
            {
                AppDomain.Unload(domain);
                File.WriteAllText(file, original);
            }
        }

        /// <summary>
        /// Assertion failures are not serializable: they come back as their text.
        /// </summary>
        private static void RunAction()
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
