using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using HtmlAgilityPack;
using Itop.Domain.Orders;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using JSON.GTA.Entity.CustomGoodsInfo;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Entity.YunTu;
using JSON.GTA.ExtendMethod;
using JSON.GTA.Logistics;
using JSON.GTA.LogisticsFactory.Bound.FinancialAudit;
using JSON.GTA.LogisticsFactory.Bound.Jhfile;
using JSON.GTA.LogisticsNew.Model;
using JSON.GTA.Services;
using JSON.Libraries.ExcelTemplate;
using GTA.Collect.Model;
using DHLCommon = JSON.GTA.Logistics.Jhfile.DHLCommon;
namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL: 
        INotifyPropertyChanged
    {
        
        /// <summary>
        /// Callback with no arguments, raised when an order download finishes; handlers get no
        /// result, so they must read any downloaded orders from state elsewhere.
        /// </summary>
        public delegate void DownloadFinish();
        
        public delegate void ShowQuickLogisticsMessage(List<AliOrder> orders);
        
        public delegate void OpenSendMesasge(AliOrder[] aliOrder);
        
        /// <summary>
        /// Takes an array of orders, so one callback can take several orders out of stock at once.
        /// </summary>
        public delegate void OutInventory(AliOrder[] aliOrders);
    }
}
