/*
 * Applies every KuaixitongLogisticsBLL operation unchanged and overrides only ServiceUri. Unlike
 * the HuaLei-based subclasses, this address has no port and no trailing slash.
 */
using System.IO.Compression;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;

namespace JSON.GTA.Logistics
{
    public class BdtLogisticsBLL : KuaixitongLogisticsBLL
    {
        public override string ServiceUri
        {
            get
            {
                return  "http://post.8dt.com";
            }
        }

    }
}
