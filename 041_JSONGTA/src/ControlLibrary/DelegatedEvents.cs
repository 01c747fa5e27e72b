using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 委托事件
    /// </summary>
    public class DelegatedEvents
    {
        /// <summary>
        /// 属性
        /// </summary>
        public Action Property { get; set; }
    }
}
