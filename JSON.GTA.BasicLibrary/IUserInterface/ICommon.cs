using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;

namespace JSON.GTA.IUserInterface
{
    /// <summary>
    /// 界面以外的代码要用的通用对话框；实现在 JSON.GTA.UserInterface.dll 中，由界面工厂按名字加载。
    /// </summary>
    public interface ICommon
    {
        /// <summary>
        /// 让用户为每个键选一个值（例如平台物流方式对应的物流渠道），返回最终的映射
        /// </summary>
        Dictionary<TKey, TValue> Mapping<TKey, TValue>(string title, TKey[] keys, TValue[] values, bool canCancel = false,
            Dictionary<TKey, TValue> sourceMapping = null, Func<TKey, string> getKeyDisplayName = null,
            Func<TValue, string> getValueDisplayName = null) where TValue : IComparable;

        /// <summary>
        /// 从中邮账号取 useCount 个跟踪号放入 numberList；取不到时返回 false
        /// </summary>
        bool UseLogisticsNumber(ChinaPostAccount account, ChinaPostNumberType numberType, string userName, int useCount, ref Queue<string> numberList);
    }
}
