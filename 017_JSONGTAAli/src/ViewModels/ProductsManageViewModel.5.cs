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
using JSON.GTA.Ali.Translate;
using JSON.GTA.Api;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BasicLibrary.Common;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.Command;
using JSON.GTA.Controls;
using JSON.GTA.ECF.Business;
using JSON.GTA.ECF.Business.Organization;
using JSON.GTA.ECF.Business.Organization.ViewModel;
using JSON.GTA.Entity;
using JSON.GTA.Excel;
using JSON.GTA.Logistics.View.View;
using JSON.GTA.LogisticsFactory.Logistics.Business;
using JSON.GTA.Seller.Business.Domain.Abstract;
using JSON.GTA.Shops;
using JSON.GTA.Translators;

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
