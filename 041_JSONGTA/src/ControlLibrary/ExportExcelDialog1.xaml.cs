/*
 * Defines a WPF window deriving from BaseWindow whose constructor only loads the layout declared
 * in its XAML, while its fields hold default state, including a template folder path built from
 * the current shop when the window is created.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary.ViewModel;
using JSON.GTA.Excel;
using Microsoft.Win32;
using Newtonsoft.Json;
using NPOI.HSSF.UserModel;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// ExportExcelDialog1.xaml 的交互逻辑
    /// </summary>
    public partial class ExportExcelDialog1 : BaseWindow
    {
        private string _name = null;

        private ObservableCollection<string> templateNames { get; set; }

        /// <summary>
        /// Field initializers run before the constructor body, so AppContext.CurrentShop must
        /// already be set when the dialog is constructed.
        /// </summary>
        string _path = Path.Combine(JSON.GTA.AppContext.CurrentShop.PlatformPath, "ExcelTemplates");

        public string btSelect = "Save";
        public string addName = string.Empty;
        public string isCoale = string.Empty;

        /// <summary>
        /// 定义文件保存下
        /// </summary>
        string[] specialChar = { "|", "\\", "*", "\"", ":", "<", ">", "/", "?" };

        private AdornerLayer _adornerLayer;
        private ContentControl _dropElement;

        /// <summary>
        /// 是否加载产品规格
        /// </summary>
        public Boolean Specification = false;

        public ExportExcelDialog1(ShopType shop, ExportSheet[] sheets, string name = null, string path = "", string Text_t = null, bool IsSaveTemplate = true, bool specification = false)
        {
            // Builds the controls declared in the XAML, so it has to run before any named control
            // is used.
            InitializeComponent();
        }
    }
}
