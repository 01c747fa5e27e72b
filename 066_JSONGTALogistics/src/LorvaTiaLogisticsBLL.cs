/*
 * Inherits NiumenLogisticsBLL unchanged except for ServiceUri, which returns a fixed service root
 * ending in a slash.
 */
using Newtonsoft.Json;
using JSON.GTA.API.Contract;
using System.Windows.Forms;
using Microsoft.Win32;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 正东-铨悦达通用对接客户端
    /// </summary>
    public class LorvaTiaLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://115.29.249.73:80/"; }
        }
    }
}
