/*
 * Shows a confirmation before a template is applied to product data, with a "don't remind again"
 * choice kept per template type as lines in a text file under the Ali platform settings. The
 * static ShowDialog stores the type and reads the file, and it returns true straight away, without
 * a window, when the type's name is already listed. The window state lives in static fields, so
 * ShowDialog must set them before the constructor runs. The buttons set isNoLongerRemind, which
 * becomes the return value, and the public isCover, which the caller reads afterwards.
 */
namespace JSON.GTA.ControlLibrary
{
    using JSON.GTA.Utilities;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Shapes;
    using System.Dynamic;
    using System.Windows.Threading;
    using System.IO;

    /// <summary>
    /// 模板应用配置 TemplateSettingConfig.cs
    /// </summary>
    public partial class TemplateSettingConfig : BaseWindow
    {
        #region 变量区域

        #endregion

        #region 变量属性获取路径
        /// <summary>
        /// 存储路径
        /// </summary>
        private static string settingUrl = System.IO.Path.Combine(AppUtility.ExecPath, "Platforms", "Ali", "Setting", "TemplateConfig.txt");
        #endregion

        #region 构造函数

        /// <summary>
        /// SetTitle reads the static type, so this constructor depends on ShowDialog having set it
        /// first.
        /// </summary>
        public TemplateSettingConfig()
        {
            this.InitializeComponent();
            SetTitle();
        }
        /// <summary>
        /// 设置title文本内容提示
        /// </summary>
        private void SetTitle()
        {
            string title = "确认将选中模板应用到产品数据？\r\n";
            // Only the custom attribute type shows the Add button, and it hides the "don't remind"
            // box, so its choice is never saved to the file.
            switch (type)
            {
                case TemplateType.ProductTemplate:
                    add.Visibility = Visibility.Collapsed;
                    cententTitle.Html = title + "<B>       是</B>：覆盖产品基本信息\r\n<B>       取消</B>：取消修改";
                    break;
                case TemplateType.SystemAttrTemplate:
                    add.Visibility = Visibility.Collapsed;
                    cententTitle.Html = title + "<B>       是</B>：覆盖系统属性\r\n<B>       取消</B>：取消修改";
                    break;
                case TemplateType.CustomAttrTemplate:
                    add.Visibility = Visibility.Visible;
                    NoLongerRemind.Visibility = Visibility.Collapsed;
                    cententTitle.Html = title;
                    cententTitle.FontSize = 16;
                    cententTitle.VerticalAlignment = VerticalAlignment.Center;
                    cententTitle.HorizontalAlignment = HorizontalAlignment.Center;
                    break;
                default:
                    add.Visibility = Visibility.Collapsed;
                    cententTitle.Html = title;
                    break;
            }
        }
        #endregion

        #region 公共方法

        /// <summary>
        /// 使用
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        public static bool ShowDialog(TemplateType templateType)
        {
            // Reset on each call so that lines read by an earlier call are not written back twice.
            centents = new List<String>();
            type = templateType;
            ReadTemplateConfig();
            if (!isNoLongerRemind)
            {
                TemplateSettingConfig window = new TemplateSettingConfig();
                window.ShowDialog();
            }
            // Returns true when the file already lists the type, or when the user clicked Save,
            // Add or the "don't remind" box; Close leaves it false.
            return isNoLongerRemind;
        }
        #endregion

        /// <summary>
        /// 不再提示该弹框
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NoLongerRemind_Click(object sender, RoutedEventArgs e)
        {
            SaveTemplateConfig();
        }
        /// <summary>
        /// 键值对保存数值配置
        /// </summary>
        private void SaveTemplateConfig()
        {
            try
            {
                // The whole list is rewritten on every click. For example, a file holding
                // "ProductTemplate" that is checked for SystemAttrTemplate is rewritten with both
                // lines, and unchecking removes only the first matching line.
                switch (type)
                {
                    case TemplateType.ProductTemplate:
                    case TemplateType.SystemAttrTemplate:
                        if (NoLongerRemind.IsChecked.HasValue && NoLongerRemind.IsChecked.Value == true)
                        {
                            centents.Add(type.ToString());
                        }
                        else
                        {
                            centents.Remove(type.ToString());
                        }
                        File.WriteAllLines(settingUrl, centents?.ToArray());
                        isNoLongerRemind = true;
                        break;
                    case TemplateType.CustomAttrTemplate:
                        isNoLongerRemind = true;
                        break;
                }
            }
            catch (Exception e)
            {
                MessageBoxHelper.ShowMessage("【不再提醒】设置失败,需重试操作!");
            }
        }
        /// <summary>
        /// 读取键值对数值
        /// </summary>
        private static void ReadTemplateConfig()
        {
            try
            {
                // A missing or unreadable file lands in the catch, so the dialog is shown and
                // centents stays empty.
                string[] settings = File.ReadAllLines(settingUrl);
                if (settings.Contains(p => p == type.ToString()))
                {
                    isNoLongerRemind = true;
                }
                else
                {
                    isNoLongerRemind = false;
                }
                if (settings != null)
                {
                    centents.AddRange(settings);
                }
            }
            catch (Exception e)
            {
                isNoLongerRemind = false;
            }
        }
        #region 按钮操作
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // For the custom type, Save sets isCover to true and Add sets it to false. isCover is
            // static and never reset, so other template types leave it at its last value.
            if (type == TemplateType.CustomAttrTemplate) { isCover = true; }

            isNoLongerRemind = true;
            Close();
        }
        private void Add_Click(object sender, RoutedEventArgs e)
        {
            if (type == TemplateType.CustomAttrTemplate) { isCover = false; }

            isNoLongerRemind = true;
            Close();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion
        #region 静态字段
        private static TemplateType type;
        private static bool isNoLongerRemind;
        private static List<String> centents;
        #endregion

        public static bool isCover = false;
    }

    public enum TemplateType
    {
        /// <summary>
        /// 产品基本信息
        /// </summary>
        ProductTemplate,
        /// <summary>
        /// 系统属性
        /// </summary>
        SystemAttrTemplate,


        /// <summary>
        /// 自定义属性
        /// </summary>
        CustomAttrTemplate
    }
}
