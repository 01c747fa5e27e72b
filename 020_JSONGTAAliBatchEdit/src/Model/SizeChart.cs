/*
 * Batch-edit model that assigns one size chart to every product of a chosen category. The shop
 * given to the constructor is passed on to AlterSizeChartProcessor, whose Info value names a
 * category id and a size chart id. GetValue gives no current value. SetValue changes only products
 * whose category matches the chosen one and leaves all others untouched. Info checks that both ids
 * are positive and notifies bindings when either id changes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Plugins.BatchEditBase;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    /// <summary>
    /// 尺码表
    /// </summary>
    class SizeChart : SimpleModelBase<SizeChart.Info>
    {
        #region 字段

        private readonly ONLINE_SHOP _currentShop;

        #endregion 字段

        #region 构造

        /// <summary>
        /// 初始化新实例
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        public SizeChart(ONLINE_SHOP currentShop)
        {
            // A null shop is rejected here, so the processor is never built with one.
            if (currentShop == null)
            {
                throw new ArgumentNullException(nameof(currentShop));
            }
            _currentShop = currentShop;
        }

        #endregion 构造

        #region 接口实现

        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get { return "尺码表"; }
        }

        /// <summary>
        /// 产生数值处理器
        /// </summary>
        /// <returns>数值处理器</returns>
        protected override IProcessor[] GenProcessors()
        {
            return new[] { new Processor.AlterSizeChartProcessor(_currentShop) };
        }

        /// <summary>
        /// 取值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <returns>取到的值</returns>
        protected override Info GetValue(AliProduct product)
        {
            // Returns null for every product; the value to apply comes entirely from the
            // processor's Info.
            return null;
        }

        /// <summary>
        /// 设置值
        /// </summary>
        /// <param name="product">产品信息</param>
        /// <param name="value">面板确认后的值</param>
        protected override void SetValue(ref AliProduct product, Info value)
        {
            // Example: with CategoryId 100 and SizeChartId 7, a product in category 100 gets size
            // chart 7, while a product in category 200 keeps its own.
            if (product.CategoryId == value.CategoryId)
            {
                product.SizeChartId = value.SizeChartId;
            }
        }

        #endregion 接口实现

        /// <summary>
        /// 信息类
        /// </summary>
        public class Info : INotifyPropertyChanged, IDataErrorInfo
        {
            #region INotifyPropertyChanged接口实现
            /// <summary>
            /// This handler field backs the explicit event accessors; NonSerialized keeps
            /// subscribers out of serialization.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler _propertyChanged;

            /// <summary>
            /// 当属性更改后发生
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    _propertyChanged += value;
                }
                remove
                {
                    _propertyChanged -= value;
                }
            }

            /// <summary>
            /// 发出属性更改信号
            /// </summary>
            /// <param name="propertyName">属性名</param>
            protected virtual void OnPropertyChanged(string propertyName)
            {
                if (_propertyChanged != null)
                {
                    _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion INotifyPropertyChanged接口实现

            #region 属性

            long _categoryId;
            /// <summary>
            /// 类目Id
            /// </summary>
            public long CategoryId
            {
                get { return _categoryId; }
                set
                {
                    // PropertyChanged is raised only on a real change, so setting the same id
                    // twice notifies once.
                    if (_categoryId != value)
                    {
                        _categoryId = value;
                        OnPropertyChanged(nameof(CategoryId));
                    }
                }
            }

            long _sizeChartId;
            /// <summary>
            /// 尺码表SizeChartId
            /// </summary>
            public long SizeChartId
            {
                get { return _sizeChartId; }
                set
                {
                    if (_sizeChartId != value)
                    {
                        _sizeChartId = value;
                        OnPropertyChanged(nameof(SizeChartId));
                    }
                }
            }

            #endregion 属性

            #region IDataErrorInfo接口实现
            /// <summary>
            /// 错误信息
            /// </summary>
            public string Error
            {
                get
                {
                    // Joins the non-empty messages of both checks with newlines: with both ids at
                    // 0 it holds both messages, and with both ids positive it is empty.
                    string[] properties = { this["CategoryId"], this["SizeChartId"] };
                    return string.Join(Environment.NewLine, properties.Where(e => !string.IsNullOrEmpty(e)));
                }
            }

            /// <summary>
            /// 错误信息
            /// </summary>
            /// <param name="columnName">列名，说明针对该列</param>
            public string this[string columnName]
            {
                get
                {
                    switch (columnName)
                    {
                        case "CategoryId":
                            // Zero and negative ids are both treated as not chosen.
                            if (CategoryId <= 0)
                            {
                                return "请先选择类目";
                            }
                            break;
                        case "SizeChartId":
                            if (SizeChartId <= 0)
                            {
                                return "请先选择尺寸表";
                            }
                            break;
                        default:
                            break;
                    }
                    return string.Empty;
                }
            }
            #endregion IDataErrorInfo接口实现

            /// <summary>
            /// 返回字符串
            /// </summary>
            /// <returns>描述文本</returns>
            public override string ToString()
            {
                // Describes the pending edit in words, naming both the category id and the size
                // chart id.
                return $"将所有类目ID为“{CategoryId}”产品的尺码表修改为“{SizeChartId}”";
            }
        }
    }
}
