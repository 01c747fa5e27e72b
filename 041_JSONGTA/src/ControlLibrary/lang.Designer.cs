namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 本程序集的文字资源（lang.resx）
    /// </summary>
    internal class lang
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("JSON.GTA.ControlLibrary.lang", typeof(lang).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// 添加店铺失败！
        /// </summary>
        internal static string AddShopFailMessage
        {
            get { return ResourceManager.GetString("AddShopFailMessage", Culture); }
        }

        /// <summary>
        /// 已绑定店铺：
        /// </summary>
        internal static string AlreadyBindShopCountFormat1
        {
            get { return ResourceManager.GetString("AlreadyBindShopCountFormat1", Culture); }
        }

        /// <summary>
        /// 个
        /// </summary>
        internal static string AlreadyBindShopCountFormat2
        {
            get { return ResourceManager.GetString("AlreadyBindShopCountFormat2", Culture); }
        }

        /// <summary>
        /// 备份
        /// </summary>
        internal static string BackupButtonContent
        {
            get { return ResourceManager.GetString("BackupButtonContent", Culture); }
        }

        /// <summary>
        /// 可绑定店铺：
        /// </summary>
        internal static string CanBindShopCountFormat1
        {
            get { return ResourceManager.GetString("CanBindShopCountFormat1", Culture); }
        }

        /// <summary>
        /// 个
        /// </summary>
        internal static string CanBindShopCountFormat2
        {
            get { return ResourceManager.GetString("CanBindShopCountFormat2", Culture); }
        }

        /// <summary>
        /// 取消
        /// </summary>
        internal static string CancelButton
        {
            get { return ResourceManager.GetString("CancelButton", Culture); }
        }

        /// <summary>
        /// 确定
        /// </summary>
        internal static string ConfirmButton
        {
            get { return ResourceManager.GetString("ConfirmButton", Culture); }
        }

        /// <summary>
        /// 确定要删除备份“{0}”吗？
        /// </summary>
        internal static string ConfirmDeleteBackupMessageFormat
        {
            get { return ResourceManager.GetString("ConfirmDeleteBackupMessageFormat", Culture); }
        }

        /// <summary>
        /// 确定要删除该标记吗？
        /// </summary>
        internal static string ConfirmDeleteMark
        {
            get { return ResourceManager.GetString("ConfirmDeleteMark", Culture); }
        }

        /// <summary>
        /// 确定要删除打印模板“{0}”吗？
        /// </summary>
        internal static string ConfirmDeletePrintTemplateFormat
        {
            get { return ResourceManager.GetString("ConfirmDeletePrintTemplateFormat", Culture); }
        }

        /// <summary>
        /// 确定要删除该发件人吗？
        /// </summary>
        internal static string ConfirmDeleteSenderMessage
        {
            get { return ResourceManager.GetString("ConfirmDeleteSenderMessage", Culture); }
        }

        /// <summary>
        /// 是否保存修改？
        /// </summary>
        internal static string ConfirmIsSave
        {
            get { return ResourceManager.GetString("ConfirmIsSave", Culture); }
        }

        /// <summary>
        /// 还原将覆盖当前数据，确定要从备份“{0}”还原吗？
        /// </summary>
        internal static string ConfirmRestoreDataMessageFormat
        {
            get { return ResourceManager.GetString("ConfirmRestoreDataMessageFormat", Culture); }
        }

        /// <summary>
        /// 确认
        /// </summary>
        internal static string ConfirmTitle
        {
            get { return ResourceManager.GetString("ConfirmTitle", Culture); }
        }

        /// <summary>
        /// 请输入值！
        /// </summary>
        internal static string EmptyValueMessage
        {
            get { return ResourceManager.GetString("EmptyValueMessage", Culture); }
        }

        /// <summary>
        /// 正在备份数据，请稍候……
        /// </summary>
        internal static string ExitAndBackupByOnlyBackupMessage
        {
            get { return ResourceManager.GetString("ExitAndBackupByOnlyBackupMessage", Culture); }
        }

        /// <summary>
        /// 备份数据
        /// </summary>
        internal static string ExitAndBackupByOnlyBackupTitle
        {
            get { return ResourceManager.GetString("ExitAndBackupByOnlyBackupTitle", Culture); }
        }

        /// <summary>
        /// 导出数据
        /// </summary>
        internal static string ExportData
        {
            get { return ResourceManager.GetString("ExportData", Culture); }
        }

        /// <summary>
        /// 正在导出Excel，请稍候……
        /// </summary>
        internal static string ExportExcelLoad
        {
            get { return ResourceManager.GetString("ExportExcelLoad", Culture); }
        }

        /// <summary>
        /// Excel 文件(*.xls)|*.xls
        /// </summary>
        internal static string ExportFilter
        {
            get { return ResourceManager.GetString("ExportFilter", Culture); }
        }

        /// <summary>
        /// 找不到文件！
        /// </summary>
        internal static string FileNotFoundException
        {
            get { return ResourceManager.GetString("FileNotFoundException", Culture); }
        }

        /// <summary>
        /// 请输入查找内容！
        /// </summary>
        internal static string FindContentEmptyMessage
        {
            get { return ResourceManager.GetString("FindContentEmptyMessage", Culture); }
        }

        /// <summary>
        /// 插入
        /// </summary>
        internal static string Insert
        {
            get { return ResourceManager.GetString("Insert", Culture); }
        }

        /// <summary>
        /// 文件名无效！
        /// </summary>
        internal static string InvalidFileName
        {
            get { return ResourceManager.GetString("InvalidFileName", Culture); }
        }

        /// <summary>
        /// 打印模板无效！
        /// </summary>
        internal static string InvalidPrintTemplate
        {
            get { return ResourceManager.GetString("InvalidPrintTemplate", Culture); }
        }

        /// <summary>
        /// 任务正在发送，不能修改设置！
        /// </summary>
        internal static string InvalidSendEmailTaskStatusForConfig
        {
            get { return ResourceManager.GetString("InvalidSendEmailTaskStatusForConfig", Culture); }
        }

        /// <summary>
        /// 任务正在发送，不能重复发送！
        /// </summary>
        internal static string InvalidSendEmailTaskStatusForSend
        {
            get { return ResourceManager.GetString("InvalidSendEmailTaskStatusForSend", Culture); }
        }

        /// <summary>
        /// 链接地址无效！
        /// </summary>
        internal static string InvalidUriLinksMessage
        {
            get { return ResourceManager.GetString("InvalidUriLinksMessage", Culture); }
        }

        /// <summary>
        /// 该产品已在库存中！
        /// </summary>
        internal static string InventoryProductExist
        {
            get { return ResourceManager.GetString("InventoryProductExist", Culture); }
        }

        /// <summary>
        /// 正在保存库存产品……
        /// </summary>
        internal static string InventorySaveProduct
        {
            get { return ResourceManager.GetString("InventorySaveProduct", Culture); }
        }

        /// <summary>
        /// 正在查找产品……
        /// </summary>
        internal static string InventorySearchProduct
        {
            get { return ResourceManager.GetString("InventorySearchProduct", Culture); }
        }

        /// <summary>
        /// 没有找到该产品！
        /// </summary>
        internal static string InventorySearchProductNo
        {
            get { return ResourceManager.GetString("InventorySearchProductNo", Culture); }
        }

        /// <summary>
        /// 正在加载……
        /// </summary>
        internal static string Loading
        {
            get { return ResourceManager.GetString("Loading", Culture); }
        }

        /// <summary>
        /// 否
        /// </summary>
        internal static string NoButton
        {
            get { return ResourceManager.GetString("NoButton", Culture); }
        }

        /// <summary>
        /// 找不到打印机！
        /// </summary>
        internal static string NoFindPrinterMessage
        {
            get { return ResourceManager.GetString("NoFindPrinterMessage", Culture); }
        }

        /// <summary>
        /// 请选择图片！
        /// </summary>
        internal static string NoImageMessage
        {
            get { return ResourceManager.GetString("NoImageMessage", Culture); }
        }

        /// <summary>
        /// 请输入跟踪号！
        /// </summary>
        internal static string NoInputTrackingNumber
        {
            get { return ResourceManager.GetString("NoInputTrackingNumber", Culture); }
        }

        /// <summary>
        /// 请输入数字！
        /// </summary>
        internal static string NoIntMessage
        {
            get { return ResourceManager.GetString("NoIntMessage", Culture); }
        }

        /// <summary>
        /// 请选择账号！
        /// </summary>
        internal static string NoSelectAccount
        {
            get { return ResourceManager.GetString("NoSelectAccount", Culture); }
        }

        /// <summary>
        /// 请至少选择一列！
        /// </summary>
        internal static string NoSelectedExcelColumnMessage
        {
            get { return ResourceManager.GetString("NoSelectedExcelColumnMessage", Culture); }
        }

        /// <summary>
        /// 请选择店铺平台！
        /// </summary>
        internal static string NoSelectShopTypeMessage
        {
            get { return ResourceManager.GetString("NoSelectShopTypeMessage", Culture); }
        }

        /// <summary>
        /// 请选择模板！
        /// </summary>
        internal static string NoSelectTemplate
        {
            get { return ResourceManager.GetString("NoSelectTemplate", Culture); }
        }

        /// <summary>
        /// 尺寸未知，不能修改尺寸！
        /// </summary>
        internal static string NoUnknownNotModifySizeExceptionMessage
        {
            get { return ResourceManager.GetString("NoUnknownNotModifySizeExceptionMessage", Culture); }
        }

        /// <summary>
        /// 网络图片不能添加水印！
        /// </summary>
        internal static string OnlineImageNotAddWatermark
        {
            get { return ResourceManager.GetString("OnlineImageNotAddWatermark", Culture); }
        }

        /// <summary>
        /// 文件路径过长！
        /// </summary>
        internal static string PathTooLongException
        {
            get { return ResourceManager.GetString("PathTooLongException", Culture); }
        }

        /// <summary>
        /// 请输入SKU！
        /// </summary>
        internal static string PleaseInputSku
        {
            get { return ResourceManager.GetString("PleaseInputSku", Culture); }
        }

        /// <summary>
        /// 店铺昵称已存在！
        /// </summary>
        internal static string RepeatShopNickName
        {
            get { return ResourceManager.GetString("RepeatShopNickName", Culture); }
        }

        /// <summary>
        /// 保存成功！
        /// </summary>
        internal static string SaveSuccess
        {
            get { return ResourceManager.GetString("SaveSuccess", Culture); }
        }

        /// <summary>
        /// 发送完成：共{0}封，成功{1}封，失败{2}封，忽略{3}封
        /// </summary>
        internal static string SendEmailTaskCompleteAndErrorMessageFormat
        {
            get { return ResourceManager.GetString("SendEmailTaskCompleteAndErrorMessageFormat", Culture); }
        }

        /// <summary>
        /// 发送完成
        /// </summary>
        internal static string SendEmailTaskCompleteMessage
        {
            get { return ResourceManager.GetString("SendEmailTaskCompleteMessage", Culture); }
        }

        /// <summary>
        /// 正在发送第{0}封，共{1}封，成功{2}封，失败{3}封，忽略{4}封
        /// </summary>
        internal static string SendEmailTaskMessageFormat
        {
            get { return ResourceManager.GetString("SendEmailTaskMessageFormat", Culture); }
        }

        /// <summary>
        /// {0}秒后发送下一封，共{1}封，成功{2}封，失败{3}封，忽略{4}封
        /// </summary>
        internal static string SendEmailTaskWaittingMessageFormat
        {
            get { return ResourceManager.GetString("SendEmailTaskWaittingMessageFormat", Culture); }
        }

        /// <summary>
        /// 店铺昵称不能超过{0}个字符！
        /// </summary>
        internal static string ShopNameMaxCharactersMessageFormat
        {
            get { return ResourceManager.GetString("ShopNameMaxCharactersMessageFormat", Culture); }
        }

        /// <summary>
        /// 店铺昵称
        /// </summary>
        internal static string ShopNickname
        {
            get { return ResourceManager.GetString("ShopNickname", Culture); }
        }

        /// <summary>
        /// 店铺昵称不能为空！
        /// </summary>
        internal static string ShopNicknameNotEmpty
        {
            get { return ResourceManager.GetString("ShopNicknameNotEmpty", Culture); }
        }

        /// <summary>
        /// 店铺平台
        /// </summary>
        internal static string ShopPlatform
        {
            get { return ResourceManager.GetString("ShopPlatform", Culture); }
        }

        /// <summary>
        /// 提示
        /// </summary>
        internal static string ShowMessageTitle
        {
            get { return ResourceManager.GetString("ShowMessageTitle", Culture); }
        }

        /// <summary>
        /// 系统标记不能删除！
        /// </summary>
        internal static string SystemMarkNotDelete
        {
            get { return ResourceManager.GetString("SystemMarkNotDelete", Culture); }
        }

        /// <summary>
        /// 系统标记不能修改！
        /// </summary>
        internal static string SystemMarkNotEdit
        {
            get { return ResourceManager.GetString("SystemMarkNotEdit", Culture); }
        }

        /// <summary>
        /// 这是一封测试邮件，收到此邮件说明邮箱设置正确。
        /// </summary>
        internal static string TestEmailBody
        {
            get { return ResourceManager.GetString("TestEmailBody", Culture); }
        }

        /// <summary>
        /// 测试邮件
        /// </summary>
        internal static string TestEmailSubject
        {
            get { return ResourceManager.GetString("TestEmailSubject", Culture); }
        }

        /// <summary>
        /// 没有访问权限！
        /// </summary>
        internal static string UnauthorizedAccessException
        {
            get { return ResourceManager.GetString("UnauthorizedAccessException", Culture); }
        }

        /// <summary>
        /// 邮箱验证失败，请检查设置！
        /// </summary>
        internal static string VerifyEmailAccountFail
        {
            get { return ResourceManager.GetString("VerifyEmailAccountFail", Culture); }
        }

        /// <summary>
        /// 邮箱验证成功！
        /// </summary>
        internal static string VerifyEmailAccountSucceed
        {
            get { return ResourceManager.GetString("VerifyEmailAccountSucceed", Culture); }
        }

        /// <summary>
        /// 正在加载，请稍候……
        /// </summary>
        internal static string WaitingForThe
        {
            get { return ResourceManager.GetString("WaitingForThe", Culture); }
        }

        /// <summary>
        /// 是
        /// </summary>
        internal static string YesButton
        {
            get { return ResourceManager.GetString("YesButton", Culture); }
        }
    }
}
