using System.ComponentModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.API;
using JSON.GTA.CaptureData;
using JSON.GTA.Logistics;
using JSON.GTA.API.Contract;
using JSON.GTA.Entity;
using JSON.Libraries.ExcelTemplate;
using JSON.GTA.Entity.Filter;
using HtmlAgilityPack;
using NPOI.HSSF.UserModel;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Ali.DAL;
using AliBLL = JSON.GTA.Ali.BLL;
using BLL = JSON.GTA.BLL;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
    }
}
