/*
 * Exposes a process-wide licence check. A static constructor creates the single OrderPlugin, which
 * wraps one orderPlugin, and IsLicense calls its Verify and turns the outcome into a boolean. A
 * normal return reads as true, and an expired plugin or a remoting failure reads as false. Any
 * other exception reaches the caller.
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
    /// <summary>
    /// 提供插件检测控制类
    /// </summary>
    public class OrderPlugin
    {
        /// <summary>
        /// Created once in the private constructor and reused for every IsLicense read.
        /// </summary>
        private orderPlugin plugin;
        static OrderPlugin()
        {
            // The static constructor runs once before Instance is first read, so callers never see
            // it null.
            Instance = new OrderPlugin();

        }

        /// <summary>
        /// Gets the single, global instance of the <see cref="OrderPlugin"/> class.
        /// </summary>
        /// <value>A singleton <see cref="OrderPlugin"/> instance.</value>
        public static OrderPlugin Instance
        {
            get;
            // Private setter: only the static constructor assigns the instance.
            private set;
        }

        /// <summary>
        /// 判断许可插件是否合法
        /// </summary>
        public bool IsLicense
        {
            // Not cached: each read calls Verify again, so two reads can give different results.
            get
            {
                try
                {
                    plugin.Verify();
                    return true;
                }
                catch (PluginExpiredException)
                {
                    return false;
                }
                catch (System.Runtime.Remoting.RemotingException)
                {
                    // A remoting failure counts as unlicensed instead of surfacing as an error.
                    return false;
                }
                catch (System.Exception)
                {
                    // Rethrows with the original stack trace, so only the two exception types
                    // above map to false.
                    throw;
                }
            }
        }

        /// <summary>
        /// Private, so Instance is the only way to obtain an OrderPlugin.
        /// </summary>
        private OrderPlugin()
        {
            plugin = new orderPlugin();
        }
    }
}
