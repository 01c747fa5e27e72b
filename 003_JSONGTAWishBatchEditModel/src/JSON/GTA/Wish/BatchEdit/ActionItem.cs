/*
 * Records one step of a batch-edit configuration: the edit model, the processor index chosen on
 * it, and that processor's argument, display text and title, all captured once at construction.
 * Process replays the step on a product by calling the model's Process with the stored index and
 * argument, so later changes to the model's selection do not alter a step already created.
 * IsEditing raises PropertyChanged when its value changes, while the other properties do not.
 */
using JSON.GTA.Wish.BatchEdit.Model;
using JSON.GTA.Wish.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Wish.BatchEdit {
    /// <summary>
    /// 代表配置组合当中的每一个操作步骤
    /// </summary>
    public class ActionItem : INotifyPropertyChanged {
        /// <summary>
        /// Defaults to 9999 until a caller assigns a weight.
        /// </summary>
        private int _orderby = 9999;

        /// <summary>
        /// 创建此操作步骤对象
        /// </summary>
        /// <param name="model">选中的修改模型</param>
        public ActionItem(IModel model) {
            if (model == null) {
                throw new ArgumentNullException("model");
            }
            Model = model;
            SelectedProcessorIndex = model.SelectedProcessorIndex;

            // Reads the processor through the model's current selection; an out-of-range
            // SelectedProcessorIndex throws here, after only Model and SelectedProcessorIndex have
            // been set.
            var p = model.GetSelectedProcessor();
            Argument = p.GetArgument();
            DisplayArgumnet = p.GetDisplayArgumnet();
            ProcessorTitle = p.Title;
        }

        /// <summary>
        /// 显示在下拉菜单里(选中的操作步骤)的文字
        /// </summary>
        public string ProcessorTitle {
            get;
            private set;
        }

        /// <summary>
        /// 修改模型
        /// </summary>
        public IModel Model { get; private set; }

        /// <summary>
        /// 处理器索引(选中的操作步骤)
        /// </summary>
        public int SelectedProcessorIndex {
            get;
            private set;
        }

        /// <summary>
        /// 排序权重
        /// </summary>
        public int Orderby {
            get { return _orderby; }
            set {
                if (_orderby != value) {
                    _orderby = value;
                }
            }
        }

        /// <summary>
        /// 正在执行的参数(批量修改的依据，非常非常重要)
        /// </summary>
        public object Argument {
            get;
            private set;
        }


        /// <summary>
        /// 显示在DataGrid列中的文字
        /// </summary>
        public string DisplayArgumnet {
            get;
            private set;
        }

        #region - INotifyPropertyChanged Members and methods -
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        /// <summary>
        /// 标记这个操作是否处于编辑.
        /// </summary>
        private bool _isEditing;
        public bool IsEditing {
            get { return _isEditing; }
            set {
                if (_isEditing != value) {
                    _isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }
        #endregion

        /// <summary>
        /// 处理产品
        /// </summary>
        /// <param name="product"></param>
        public void Process(WishProduct product) {
            // Uses the index saved at construction rather than Model.SelectedProcessorIndex, so
            // the step keeps its processor even if another one is picked on the same model
            // afterwards.
            Model.Process(ref product, SelectedProcessorIndex, Argument);
        }
    }
}
