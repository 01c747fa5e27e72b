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
using JSON.GTA.Entity.GlobalEnum;
using NPOI.HSSF.UserModel;
using static JSON.GTA.Entity.DeclareSetterInfo;
using JSON.GTA.Entity.LogisticsRule;
using JSON.GTA.Ali.DAL;
using JSON.GTA.LogisticsNew.Model;
using JSON.GTA.Printing;
using Utils = JSON.GTA.Entity.Utils;
using MessageProcessing;
using JSON.GTA.Printing.Winnovative;
using JSON.GTA.Entity.LogisticsErrorLog;
using JSON.GTA.ControlLibrary.Base;
using AliBLL = JSON.GTA.Ali.BLL;
using BLL = JSON.GTA.BLL;
using JSON.GTA.Entity.SuccessRule;

namespace JSON.GTA.Ali.BLL
{
    public partial class MSOrderBLL : INotifyPropertyChanged
    {
    }
}
