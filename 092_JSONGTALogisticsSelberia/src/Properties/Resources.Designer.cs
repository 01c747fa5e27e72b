using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Schema;
using System.Xml.Serialization;
using JSON.GTA.Logistics.Selberia.Properties;

namespace JSON.GTA.Logistics.Selberia.Properties
{
    [DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal static string AddTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("AddTitle", Resources.resourceCulture);
            }
        }

        internal static string ApiTokenNotNull
        {
            get
            {
                return Resources.ResourceManager.GetString("ApiTokenNotNull", Resources.resourceCulture);
            }
        }

        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get
            {
                return Resources.ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", Resources.resourceCulture);
            }
        }

        internal static string DeclareCnNameSetAsTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("DeclareCnNameSetAsTitle", Resources.resourceCulture);
            }
        }

        internal static string DeclareEnNameSetAsTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("DeclareEnNameSetAsTitle", Resources.resourceCulture);
            }
        }

        internal static string DeclarePiecesTitleFormat
        {
            get
            {
                return Resources.ResourceManager.GetString("DeclarePiecesTitleFormat", Resources.resourceCulture);
            }
        }

        internal static string DeclarePriceTitleFormat
        {
            get
            {
                return Resources.ResourceManager.GetString("DeclarePriceTitleFormat", Resources.resourceCulture);
            }
        }

        internal static string DeclareWeightTitleFormat
        {
            get
            {
                return Resources.ResourceManager.GetString("DeclareWeightTitleFormat", Resources.resourceCulture);
            }
        }

        internal static string DivideTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("DivideTitle", Resources.resourceCulture);
            }
        }

        internal static string KeyNotNull
        {
            get
            {
                return Resources.ResourceManager.GetString("KeyNotNull", Resources.resourceCulture);
            }
        }

        internal static string MultiplyTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("MultiplyTitle", Resources.resourceCulture);
            }
        }

        internal static string NotNull
        {
            get
            {
                return Resources.ResourceManager.GetString("NotNull", Resources.resourceCulture);
            }
        }

        internal static string Overlength
        {
            get
            {
                return Resources.ResourceManager.GetString("Overlength", Resources.resourceCulture);
            }
        }

        internal static string ProductContainsAtLeastOneCustoms
        {
            get
            {
                return Resources.ResourceManager.GetString("ProductContainsAtLeastOneCustoms", Resources.resourceCulture);
            }
        }

        internal static string ReplaceTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("ReplaceTitle", Resources.resourceCulture);
            }
        }

        internal static string SubtractTitle
        {
            get
            {
                return Resources.ResourceManager.GetString("SubtractTitle", Resources.resourceCulture);
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get
            {
                return Resources.resourceCulture;
            }
            set
            {
                Resources.resourceCulture = value;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                bool flag = object.ReferenceEquals(Resources.resourceMan, null);
                if (flag)
                {
                    ResourceManager resourceManager = new ResourceManager("JSON.GTA.Logistics.Selberia.Properties.Resources", typeof(Resources).Assembly);
                    Resources.resourceMan = resourceManager;
                }
                return Resources.resourceMan;
            }
        }

        internal Resources()
        {
        }
    }
}
