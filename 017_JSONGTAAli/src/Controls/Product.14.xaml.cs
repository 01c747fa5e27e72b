/*
 * Saves a national-quote template through the API client and, only when that save succeeds,
 * appends its name to the stored list of compared national templates and rebuilds the template
 * items.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using JSON.GTA.Ali.Controls;
using TemplateType = JSON.GTA.API.Contract.TemplateType;

namespace JSON.GTA.Ali.Controls
{
    /// <summary>
    /// Product.xaml 的交互逻辑
    /// </summary>
    public partial class Product
    {
        private bool SaveNewTemplate(string templateName, NationalQuoteConfiguration configuration)
        {
            var flag = ApiClient.GetGtaTemplateInfoClient().Save(new GtaTemplateInfo()
            {
                Name = templateName,
                TemContext = configuration.ToJsonString(NationalQuoteType.New),
                TemType = TemplateType.国家模板
            });
            if (flag)
            {
                SelectDate();
                // If OldNationalTempsData is null, the list starts empty, so the saved setting
                // then holds only the new name.
                var names = _viewModel.productBasis.OldNationalTempsData?.Select(m => m.Name).ToList() ?? new List<string>();
                names.Add(templateName);
                // Stored as a JSON array: adding "B" to existing names ["A"] saves ["A","B"].
                SettingBLL.CreateInstance()
                    .SaveSetting(SettingKeys.NationalComparedTemplateList,
                        Newtonsoft.Json.JsonConvert.SerializeObject(names));
                // Runs after the setting is written.
                InitTemplateItems();
            }
            // When the save reports false, nothing above is refreshed or stored.
            return flag;
        }

    }
}
