/*
 * Supplies a method-level attribute that names a main check and a set of property or parameter
 * names, with on-by-default flags. It also supplies a class-level remoting context attribute. When
 * a marked class is constructed, the runtime asks IsContextOK whether the caller's context already
 * holds the "AutoLogin" property. If not, GetPropertiesForNewContext adds a fresh
 * AutoLoginProperty to a new context. That property then wraps each object in the context with an
 * AutoLoginSink ahead of the next message sink.
 */
using System;
using System.Web;
using System.Security;
using System.Reflection;
using JSON.GTA.Exceptions.Security;
using JSON.GTA.Exceptions.Configuration;
using System.Runtime.Remoting.Contexts;
using System.Runtime.Remoting.Activation;

namespace JSON.GTA.Security.AutoLogin
{
    /// <summary>
    /// Only one per method, and overrides inherit it from the base method.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class AutoLoginAttribute : Attribute
    {
        /// <summary>
        /// Auth Property or Method Parameter Name 
        /// </summary>
#pragma warning disable 0649
        internal string[] AuthProsOrParas;
#pragma warning restore 0649

        /// <summary>
        /// Main Check Property Name
        /// </summary>
        internal string mainCheck;

        /// <summary>
        /// With no extra names, params yields an empty array rather than null.
        /// </summary>
        public AutoLoginAttribute(string mainCheck, params string[] propertyNameOrParameterNames)
        {
            this.mainCheck = mainCheck;
            AuthProsOrParas = propertyNameOrParameterNames;
        }

        /// <summary>
        /// Defaults to true, so a usage must set IsAuto = false explicitly to turn it off.
        /// </summary>
        private bool isAuto = true;
        /// <summary>
        /// true:auto login read default connect config
        /// </summary>
        public bool IsAuto
        {
            get { return isAuto; }
            set { isAuto = value; }
        }

        private bool isRedo = true;
        public bool IsRedo
        {
            get { return isRedo; }
            set { isRedo = value; }
        }

    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class AuthorizeAttribute : ContextAttribute
    {
        /// <summary>
        /// The name "AutoLogin" must match AutoLoginProperty.Name and the key looked up below, or
        /// the context checks never find the property.
        /// </summary>
        public AuthorizeAttribute()
            : base("AutoLogin")
        {
        }

        public override void GetPropertiesForNewContext(IConstructionCallMessage ctorMsg)
        {
            ctorMsg.ContextProperties.Add(new AutoLoginProperty());
        }

        /// <summary>
        /// Returning false when the caller's context lacks the property makes the runtime build a
        /// new context, which then receives the property.
        /// </summary>
        public override bool IsContextOK(Context ctx, IConstructionCallMessage ctorMsg)
        {
            AutoLoginProperty prop = ctx.GetProperty("AutoLogin") as AutoLoginProperty;
            if (prop == null)
            {
                return false;
            }
            return true;
        }

        public override bool IsNewContextOK(Context newCtx)
        {
            AutoLoginProperty prop = newCtx.GetProperty("AutoLogin") as AutoLoginProperty;
            if (prop == null)
            {
                return false;
            }
            return true;
        }
    }

    public class AutoLoginProperty : IContextProperty, IContributeObjectSink
    {
        public AutoLoginProperty()
        {
        }

        public string Name
        {
            get { return "AutoLogin"; }
        }

        public bool IsNewContextOK(Context newCtx)
        {
            AutoLoginProperty prop = newCtx.GetProperty("AutoLogin") as AutoLoginProperty;
            if (prop == null)
            {
                return false;
            }
            return true;
        }

        public void Freeze(Context newContext) { }

        /// <summary>
        /// Each object built in this context gets its own sink, and the sink forwards calls to
        /// nextSink.
        /// </summary>
        public System.Runtime.Remoting.Messaging.IMessageSink GetObjectSink(MarshalByRefObject obj, System.Runtime.Remoting.Messaging.IMessageSink nextSink)
        {
            return new AutoLoginSink(obj, nextSink);
        }
    }
}
