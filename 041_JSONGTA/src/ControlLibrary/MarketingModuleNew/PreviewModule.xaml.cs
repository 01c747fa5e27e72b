/*
 * Shows a marketing module in a window for preview. The constructor builds the XAML tree first and
 * then passes the given module to the Data property of the _views element.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Controls;
using Microsoft.Win32;
using System.Windows;
using System.Windows.Controls;
using System.Timers;
using JSON.GTA.Utilities;
using JSON.Libraries.ExcelTemplate;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Newtonsoft.Json;
using NPOI.XSSF.UserModel;

namespace JSON.GTA.ControlLibrary.MarketingModuleNew
{
    /// <summary>
    /// Interaction logic for PreviewModule.xaml
    /// </summary>
    public partial class PreviewModule : BaseWindow
    {
        public PreviewModule(JSON.GTA.API.Contract.MarketingModuleNew marketingModuleNew)
        {
            InitializeComponent();
            _views.Data = marketingModuleNew;
        }
    }
}
