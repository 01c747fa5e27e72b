/*
 * Dialog that stores the current shop's name and web address in a per-shop settings file. The
 * constructor reads the file and fills both boxes only when it holds exactly two lines. OK
 * requires both fields to be non-blank, writes them back as two lines and closes.
 */
using System;
using System.IO;
using System.Windows;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ShopMessage.xaml 的交互逻辑
    /// </summary>
    public partial class ShopMessage : BaseWindow
    {
        public ShopMessage()
        {
            InitializeComponent();
            string[] Strpar = Read(GetConfigPath());
            if (Strpar != null)
            {
                if (Strpar.Length == 2)
                {
                    this.txtShopName.Text = Strpar[0];
                    this.txtShopAddress.Text = Strpar[1];
                }
            }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(this.txtShopName.Text))
            {
                MessageBoxHelper.ShowMessage("店铺名称不能为空！");
            }
            else if (string.IsNullOrWhiteSpace(this.txtShopAddress.Text))
            {
                MessageBoxHelper.ShowMessage("店铺网址不能为空！");
            }
            else
            {
                Save(GetConfigPath(), this.txtShopName.Text, this.txtShopAddress.Text);
                this.Close();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// 获取路径
        /// </summary>
        /// <returns></returns>
        public static string GetConfigPath()
        {
            // The Settings folder is created on demand, so both reading and saving can rely on it
            // existing.
            var dicePath = System.IO.Path.Combine(AppUtility.ExecPath, "Settings");

            if (!System.IO.Directory.Exists(dicePath))
            {
                Directory.CreateDirectory(dicePath);
            }

            var shopId = AppContext.CurrentShop.ShopId.ToString();

            // For shop id 12345 this returns ExecPath\Settings\12345.config, so each shop keeps
            // its own file.
            return System.IO.Path.Combine(dicePath, shopId + ".config");
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="filePath">文件名+文件路径</param>
        /// <param name="datas">数据</param>
        public void Save(string filePath, params string[] datas)
        {
            // Writes one line per value and replaces any earlier content.
            File.WriteAllLines(filePath, datas);
        }

        /// <summary>
        /// 读取
        /// </summary>
        /// <param name="filePath">文件名+文件路径</param>
        /// <returns></returns>
        public static string[] Read(string filePath)
        {
            try
            {
                // Any read failure, such as the file not existing yet on first open, returns null,
                // which the constructor skips.
                return File.ReadAllLines(filePath);
            }
            catch { return null; }
        }

    }
}
