namespace JSON.GTA.Logistics.CalraNo.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0"), global::System.Diagnostics.DebuggerNonUserCodeAttribute(), global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.CalraNo.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string AddTitle
        {
            get
            {
                return ResourceManager.GetString("AddTitle", resourceCulture);
            }
        }

        internal static string ConfirmTheRemovalTheCurrentCustomsProducts
        {
            get
            {
                return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", resourceCulture);
            }
        }

        internal static string ContactLength
        {
            get
            {
                return ResourceManager.GetString("ContactLength", resourceCulture);
            }
        }

        internal static string DeclareEnNameSetAsTitle
        {
            get
            {
                return ResourceManager.GetString("DeclareEnNameSetAsTitle", resourceCulture);
            }
        }

        internal static string DeclarePiecesTitleFormat
        {
            get
            {
                return ResourceManager.GetString("DeclarePiecesTitleFormat", resourceCulture);
            }
        }

        internal static string DeclarePriceTitleFormat
        {
            get
            {
                return ResourceManager.GetString("DeclarePriceTitleFormat", resourceCulture);
            }
        }

        internal static string DivideTitle
        {
            get
            {
                return ResourceManager.GetString("DivideTitle", resourceCulture);
            }
        }

        internal static string InsurValueSetAsTitle
        {
            get
            {
                return ResourceManager.GetString("InsurValueSetAsTitle", resourceCulture);
            }
        }

        internal static string MultiplyTitle
        {
            get
            {
                return ResourceManager.GetString("MultiplyTitle", resourceCulture);
            }
        }

        internal static string NotFormat
        {
            get
            {
                return ResourceManager.GetString("NotFormat", resourceCulture);
            }
        }

        internal static string NotNull
        {
            get
            {
                return ResourceManager.GetString("NotNull", resourceCulture);
            }
        }

        internal static string ProductContainsAtLeastOneCustoms
        {
            get
            {
                return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", resourceCulture);
            }
        }

        internal static string ReplaceTitle
        {
            get
            {
                return ResourceManager.GetString("ReplaceTitle", resourceCulture);
            }
        }

        internal static string SendPostCodeNotNull
        {
            get
            {
                return ResourceManager.GetString("SendPostCodeNotNull", resourceCulture);
            }
        }

        internal static string SubtractTitle
        {
            get
            {
                return ResourceManager.GetString("SubtractTitle", resourceCulture);
            }
        }

        internal static string UserCodeNotNull
        {
            get
            {
                return ResourceManager.GetString("UserCodeNotNull", resourceCulture);
            }
        }

        internal static string UserTokenNotNull
        {
            get
            {
                return ResourceManager.GetString("UserTokenNotNull", resourceCulture);
            }
        }

        internal static string WarehouseOrderSenderInvalidIsConfig
        {
            get
            {
                return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", resourceCulture);
            }
        }

        internal static string WeightSetAsTitle
        {
            get
            {
                return ResourceManager.GetString("WeightSetAsTitle", resourceCulture);
            }
        }
    }
}
