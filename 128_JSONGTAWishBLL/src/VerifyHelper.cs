/*
 * Reports whether the plugin licence check passes by calling an empty, attribute-marked method on
 * a context-bound object and treating specific exceptions as failure. One shared instance is built
 * in the static constructor and reuses that object for every check.
 */
using System;
using System.Runtime.Remoting;
using JSON.GTA.Exceptions;
using JSON.GTA.Plugins.Verification;

namespace JSON.GTA.Wish.BLL
{
    public class VerifyHelper
    {
        public static VerifyHelper Instance { get; private set; }

        private readonly VerifyObject plugin;

        /// <summary>
        /// Returns true when Verify completes; an expired plugin or a remoting failure gives false,
        /// and any other exception propagates to the caller.
        /// </summary>
        public bool IsLicense
        {
            get
            {
                try
                {
                    this.plugin.Verify();

                    return true;
                }
                catch (PluginExpiredException)
                {
                    return false;
                }
                catch (RemotingException)
                {
                    return false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private VerifyHelper()
        {
            this.plugin = new VerifyObject();
        }

        static VerifyHelper()
        {
            Instance = new VerifyHelper();
        }
    }

    [PluginAttribute(VerifyObject.ExtentId)]
    class VerifyObject : ContextBoundObject
    {
        public const string ExtentId = "0e3917e9-90b0-4e00-8dcc-eb335f6a1650";

        /// <summary>
        /// The body is empty, so a failed check can only surface as an exception raised around the
        /// call.
        /// </summary>
        [PluginVerifyAttribute(CheckPluginPermission = true)]
        public void Verify()
        {
        }
    }
}
