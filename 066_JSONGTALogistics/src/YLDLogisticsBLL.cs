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
    /// YLD
    /// </summary>
    public class YLDLogisticsBLL : NiumenLogisticsBLL
    {
        public override string ServiceUri
        {
            get { return "http://183.57.44.132:8080/"; }
        }
    }
}
