/*
 * Declares the orderPlugin object whose Verify is called by OrderPlugin.IsLicense. Its Plugin
 * attribute ties it to the ExtentId identifier.
 */
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.IUserInterface;
using JSON.GTA.Logistics;
using JSON.GTA.Security;
using JSON.GTA.Tasks;
using JSON.Libraries.ExcelTemplate;
using JSON.Trackers;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Windows;
using JSON.GTA.Utilities;
using HtmlAgilityPack;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JSON.GTA.Plugins.Verification;

namespace JSON.GTA.Renterix.BLL
{
    [Plugin(ExtentId)]
    class orderPlugin:ContextBoundObject
    {
        /// <summary>
        /// Declared const because the Plugin attribute argument must be a compile-time constant.
        /// </summary>
        public const string ExtentId = "704b6b63-5272-4b89-bab2-c9c5b4ed3e98";

        /// <summary>
        /// The body is empty, so any failure of a call comes from what the attributes and the
        /// ContextBoundObject base add around it.
        /// </summary>
        [PluginVerifyAttribute(CheckPluginPermission = true)]
        public void Verify()
        {

        }
    }
}
