/*
 * Implements ICommon by handing two operations straight to the control library: a generic dialog
 * that builds a key-to-value mapping, and a request to use logistics waybill numbers. The methods
 * add no logic of their own, so results, defaults and failures all come from the library calls.
 */
using JSON.GTA.IUserInterface;
using System;
using System.Collections.Generic;
using SClib = JSON.GTA.ControlLibrary;
using SCTransportContract = JSON.GTA.Service.Contract;

namespace JSON.GTA.UserInterface
{
    public class Common : JSON.GTA.IUserInterface.ICommon
    {
        #region Mapping

        /// <summary>
        /// 配置映射关系
        /// </summary>
        /// <typeparam name="TKey">映射键的类型</typeparam>
        /// <typeparam name="TValue">映射值的类型</typeparam>
        /// <param name="title">映射关系的标题</param>
        /// <param name="keys">映射关系中键的列表（作为属性下拉列表显示的类型）</param>
        /// <param name="values">映射关系中值得列表（可设定的值）</param>
        /// <param name="canCancel">是否允许不完成本次配置操作（仅当全部属性已完成配置才有意义）</param>
        /// <param name="sourceMapping">初始的映射关系（可空）</param>
        /// <param name="getKeyDisplayName">用于获取属性的代码和描述的委托（这里要使用的描述不是属性本身的描述）；
        /// 如果不传的话将使用映射键本身的ToString方法；如果属性本身就是一个字符串则可以忽略这个委托的输入</param>
        /// <param name="getValueDisplayName">用于获取配置值的代码和描述的委托（这里要使用的描述不是配置值本身的描述）；
        /// 如果不传的话将使用配置值本身的ToString方法</param>
        /// <returns>操作者完成配置之后最终形成的映射关系</returns>
        public Dictionary<TKey, TValue> Mapping<TKey, TValue>(String title,TKey[] keys,TValue[] values, Boolean canCancel = false, 
        Dictionary<TKey, TValue> sourceMapping = null,
        Func<TKey, String> getKeyDisplayName = null,
        Func<TValue, String> getValueDisplayName = null) where TValue : IComparable
        {
            // The canCancel flag is fourth in this method's parameters but last in the library
            // call, so keep the argument order matched when either signature changes; null
            // sourceMapping and null display delegates pass through unchanged.
            return SClib.Mapping.ShowDialog<TKey, TValue>(title, keys, values, sourceMapping, getKeyDisplayName, getValueDisplayName, canCancel);
        }

        #endregion

        #region Logistics Number

        /// <summary>
        /// 使用物流面单
        /// </summary>
        /// <param name="account">要使用的物流面单账号</param>
        /// <param name="numberType">要使用的物流面单类型</param>
        /// <param name="userName">使用者</param>
        /// <param name="useCount">使用数量</param>
        /// <param name="numberList">被使用的编号列表</param>
        public Boolean UseLogisticsNumber(SCTransportContract.LogisticsAccount account, SCTransportContract.LogisticsNumberType numberType, String userName, Int32 useCount, ref Queue<String> numberList)
        {
            // numberList is passed on by ref, so the library call can replace the caller's queue,
            // and its Boolean result is returned unchanged.
            return SClib.ImportLogisitcsNubmers.UseNumber(account, numberType, userName, useCount, ref numberList);
        }
        #endregion
    }
}
