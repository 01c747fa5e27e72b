/*
 * Declares four delegate types nested in a partial class that implements property-change
 * notification; their signatures differ only in taking no orders, a list of orders, or an array of
 * orders.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using HtmlAgilityPack;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BLL;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Entity.Warehouse;
using JSON.GTA.Logistics;
using JSON.Libraries.ExcelTemplate;
using GTA.Collect.Model;
namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL: 
        INotifyPropertyChanged
    {
        
        /// <summary>
        /// Takes no arguments and returns nothing.
        /// </summary>
        public delegate void DownloadFinish();
        
        /// <summary>
        /// Takes the orders as a List.
        /// </summary>
        public delegate void ShowQuickLogisticsMessage(List<AliOrder> orders);
        
        /// <summary>
        /// Takes an array of orders.
        /// </summary>
        public delegate void OpenSendMesasge(AliOrder[] aliOrder);
        
        public delegate void OutInventory(AliOrder[] aliOrders);
    }
}
