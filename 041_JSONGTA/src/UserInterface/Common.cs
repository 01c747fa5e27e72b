/*
 * Implements ICommon by passing each call on to ControlLibrary: a dispatcher that opens
 * ModuleDetails for the "buy" method, a generic key-to-value mapping dialog, and logistics number
 * use through ChinaPostImportNumber.
 */
using System.Collections.Generic;
using JSON.GTA.IUserInterface;
using System.Web;
using System.Windows;
using JSON.GTA.API.Contract;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.UserInterface
{
    public class Common : ICommon
    {
        public void ExceMethod(string methodName , string parameters)
        {
            // The parameters are read as a URL query string, so "moduleId=…&Title=X" gives a
            // collection indexed by name; blank input leaves it null.
            var strPars = string.IsNullOrWhiteSpace(parameters)? null : HttpUtility.ParseQueryString(parameters);
            // ToLower makes the match case-insensitive, so "Buy" also matches; this branch needs
            // both moduleId, a Guid string, and Title.
            if(methodName.ToLower() == "buy")
            {
                ModuleDetails.ShowDialog(new System.Guid(strPars["moduleId"]), strPars["Title"]);
                return;
            }
            // Any other method name raises an exception whose message contains that name.
            throw new System.Exception(string.Format("未知的方法名：{0}" ,methodName));
        }
        public Dictionary<TKey, TValue> Mapping<TKey, TValue>(string title, TKey[] keys, TValue[] values, bool canCancel = false, Dictionary<TKey, TValue> sourceMapping = null, System.Func<TKey, string> getKeyDisplayName = null, System.Func<TValue, string> getValueDisplayName = null) where TValue : System.IComparable
        {
            // The arguments are reordered here: canCancel moves from third place to last.
            return ControlLibrary.Mapping.ShowDialog(title, keys, values, sourceMapping, getKeyDisplayName, getValueDisplayName, canCancel);
        }
        public bool UseLogisticsNumber(ChinaPostAccount account, ChinaPostNumberType numberType, string userName, int useCount, ref System.Collections.Generic.Queue<string> numberList)
        {
            // numberList is passed by ref, so the callee may replace the caller's queue.
            return ChinaPostImportNumber.UseNumber(account, numberType, userName, useCount, ref numberList);
        }
    }
}
