// Stand-in for the program's module licence service (WCF INorsalioModule, basicHttpBinding), which
// can't be had here. As a licence server it always refuses: no module is licensed, none can be
// tried, there is no package and no update. It records the modules asked about.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using JSON.GTA.Service.Contract;
using NORSALIO.Service.Contract;

namespace ModuleServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class ModuleServer : INorsalioModule, IDisposable
    {
        private readonly ServiceHost _host;

        public ModuleServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + port + "/Module";
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(typeof(INorsalioModule), new BasicHttpBinding(), Address);
            _host.Open();
        }

        /// <summary>
        /// The endpoint address to give the program's client configuration.
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// The calls received, as "Operation moduleId".
        /// </summary>
        public readonly List<string> Calls = new List<string>();

        private void Record(string operation, Guid moduleId)
        {
            lock (Calls) Calls.Add(operation + " " + moduleId);
        }

        public License Verify(Guid moduleId, bool isCount)
        {
            Record("Verify", moduleId);
            return new License(LicenseType.Unlicensed, 0, moduleId, null);
        }

        public int AddTrialCount(Guid moduleKey)
        {
            Record("AddTrialCount", moduleKey);
            return 0;
        }

        public bool IsNeedUpdateModule(Guid moduleKey, string localMD5)
        {
            Record("IsNeedUpdateModule", moduleKey);
            return false;
        }

        public NorsalioUserModule GetUserModule(Guid moduleId)
        {
            Record("GetUserModule", moduleId);
            return null;
        }

        public NorsalioModule GetModuleInfo(Guid moduleId)
        {
            Record("GetModuleInfo", moduleId);
            return new NorsalioModule();
        }

        public bool CanTry(Guid moduleId)
        {
            Record("CanTry", moduleId);
            return false;
        }

        public bool ApplyForTry(Guid moduleId)
        {
            Record("ApplyForTry", moduleId);
            return false;
        }

        public bool ShouldUpdate(Guid moduleId, string version, string localMD5)
        {
            Record("ShouldUpdate", moduleId);
            return false;
        }

        public string GetPackageUrl(Guid moduleId)
        {
            Record("GetPackageUrl", moduleId);
            return null;
        }

        public void Dispose()
        {
            _host.Close();
        }
    }
}
