/*
 * Provides a base for business-logic objects that are tied to one OnlineShop, set at construction,
 * and that tell bound views when a property changes. Derived classes call OnPropertyChanged with a
 * property name from their setters.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Entity;


namespace JSON.GTA.DHGate.BLL
{
    /// <summary>
    /// BLL对象基类 实现INotifyPropertyChanged接口 只需在属性的set方法中添加 OnPropertyChanged("属性名称") 即可实现绑定数据到界面的属性更新通知
    /// </summary>
    public class BaseBLL : INotifyPropertyChanged
    {
        /// <summary>
        /// 初始化BLL基类
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        public BaseBLL(OnlineShop currentShop)
        {
            // CurrentShop has a private setter, so within this class the shop is fixed once
            // construction ends.
            CurrentShop = currentShop;
        }

        /// <summary>
        /// 当前店铺
        /// </summary>
        public OnlineShop CurrentShop { get; private set; }



        #region INotifyPropertyChanged Members
        /// <summary>
        /// NonSerialized on the delegate field makes serializers that honour this attribute skip
        /// the attached subscribers.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// 当绑定属性的值发生变化时触发的事件(适用范围：指定的VM对象属性值 -->>显示到界面)
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }
        /// <summary>
        /// 触发属性值发生变化触发事件
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The null check is needed because invoking a null delegate throws; with no
            // subscribers nothing is raised.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
