/*
 * Shared contracts for entities: a text filter for list items, a base class that raises
 * property-change notices, and a check for whether a shop's token has expired.
 */
using System;
using System.ComponentModel;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 可按搜索文字筛选的列表项
    /// </summary>
    public interface IFilter
    {
        bool IsMatch(string searchText);
    }

    /// <summary>
    /// 属性变更通知的基类
    /// </summary>
    public abstract class NotifyPropertyBase : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so the null check and the call both use the
            // same handler list.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// 平台的令牌是否已过期（各平台接口程序集实现，按名字加载）
    /// </summary>
    public interface ICheckToken
    {
        bool CheckTokenIsExpiration(OnlineShop shop);
    }
}
