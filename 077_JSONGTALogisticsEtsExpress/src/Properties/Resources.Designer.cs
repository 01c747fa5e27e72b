namespace JSON.GTA.Logistics.EtsExpress.Properties {
    /// <summary>
    ///   一个强类型的资源类，用于查找本地化的字符串等。
    /// </summary>
    // 此类是由 StronglyTypedResourceBuilder
    // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
    // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
    // (以 /str 作为命令选项)，或重新生成 VS 项目。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        ///<summary>
        ///  返回此类使用的缓存的 ResourceManager 实例。
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JSON.GTA.Logistics.EtsExpress.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        ///<summary>
        ///  使用此强类型资源类，为所有资源查找
        ///  重写当前线程的 CurrentUICulture 属性。
        ///</summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        ///<summary>
        ///  查找类似 新增 的本地化字符串。
        ///</summary>
        internal static string AddTitle {
            get {
                return ResourceManager.GetString("AddTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 确认要移除当前的报关产品吗? 的本地化字符串。
        ///</summary>
        internal static string ConfirmTheRemovalTheCurrentCustomsProducts {
            get {
                return ResourceManager.GetString("ConfirmTheRemovalTheCurrentCustomsProducts", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设置为报关名称 的本地化字符串。
        ///</summary>
        internal static string DeclareCnNameSetAsTitle {
            get {
                return ResourceManager.GetString("DeclareCnNameSetAsTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设置为报关英文名称 的本地化字符串。
        ///</summary>
        internal static string DeclareEnNameSetAsTitle {
            get {
                return ResourceManager.GetString("DeclareEnNameSetAsTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设置为当前产品数量 [{0} 件] 的本地化字符串。
        ///</summary>
        internal static string DeclarePiecesTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePiecesTitleFormat", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设置为申报单价 [{0} {1}] 的本地化字符串。
        ///</summary>
        internal static string DeclarePriceTitleFormat {
            get {
                return ResourceManager.GetString("DeclarePriceTitleFormat", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设为除 的本地化字符串。
        ///</summary>
        internal static string DivideTitle {
            get {
                return ResourceManager.GetString("DivideTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设置为订单保价金额 的本地化字符串。
        ///</summary>
        internal static string InsurValueSetAsTitle {
            get {
                return ResourceManager.GetString("InsurValueSetAsTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设为乘 的本地化字符串。
        ///</summary>
        internal static string MultiplyTitle {
            get {
                return ResourceManager.GetString("MultiplyTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 不能为空 的本地化字符串。
        ///</summary>
        internal static string NotNull {
            get {
                return ResourceManager.GetString("NotNull", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 产品至少需要包含一条报关产品信息 的本地化字符串。
        ///</summary>
        internal static string ProductContainsAtLeastOneCustoms {
            get {
                return ResourceManager.GetString("ProductContainsAtLeastOneCustoms", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 替换 的本地化字符串。
        ///</summary>
        internal static string ReplaceTitle {
            get {
                return ResourceManager.GetString("ReplaceTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 仓库发件人邮编不可为空 的本地化字符串。
        ///</summary>
        internal static string SendPostCodeNotNull {
            get {
                return ResourceManager.GetString("SendPostCodeNotNull", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 设为减 的本地化字符串。
        ///</summary>
        internal static string SubtractTitle {
            get {
                return ResourceManager.GetString("SubtractTitle", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 授权key不可为空 的本地化字符串。
        ///</summary>
        internal static string UserTokenNotNull {
            get {
                return ResourceManager.GetString("UserTokenNotNull", resourceCulture);
            }
        }
        
        ///<summary>
        ///  查找类似 发件人不可为空或发件人未设置的如果模式配置无效 的本地化字符串。
        ///</summary>
        internal static string WarehouseOrderSenderInvalidIsConfig {
            get {
                return ResourceManager.GetString("WarehouseOrderSenderInvalidIsConfig", resourceCulture);
            }
        }
    }
}
