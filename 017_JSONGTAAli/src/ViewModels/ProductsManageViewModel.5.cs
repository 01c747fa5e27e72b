using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using GTA.Collect.Model;
using HtmlAgilityPack;
using JSON.GTA.API.Contract;
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Controls;
using JSON.GTA.Entity;
using JSON.GTA.Excel;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductsManageViewModel : INotifyPropertyChanged
    {
        #region CurrencyUnits

        #region NationalQuote

        /// <summary>
        /// 确认选择产品信息
        /// </summary>
        public delegate bool ConfirmSelectionItemsDelegate(string operateType, ref IEnumerable products, bool isMulti = true,params Option[] options);
        #endregion
  
        #endregion

    }
}
