/*
 * Inherits WebCOrderLogisticsBLL unchanged except that ServerUrl returns a fixed root address
 * ending in a slash for the inherited client.
 */
using Newtonsoft.Json;
using JSON.GTA.API.Contract;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Logistics
{
    /// <summary>
    ///  语音呗 渠道适配
    /// </summary>
    public class YwbbLogisticsBLL : WebCOrderLogisticsBLL
    {
        public override string ServerUrl
        {
            get { return "http://700mx.valtenex.cn/"; }
        }
    }
}
