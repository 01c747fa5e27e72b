/*
 * Holds and edits the timed watermark tasks of one shop through a TimeWatermarkApi, keeping one
 * instance per shop in a locked static cache. GetTaskInfo replaces Datas with the shop's tasks
 * sorted by end time, which raises PropertyChanged. Successful Add, Update, Cancel and
 * ImmediatelyRestore calls re-run GetTaskInfo. Delete, AddProduct, the retries and the detail and
 * watermark lookups pass straight to the API and leave Datas as it was.
 */
using JSON.GTA.DAL;
using JSON.GTA.Entity;
using JSON.GTA.WatermarkTemplate;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;


namespace JSON.GTA.BLL
{

    /// <summary>
    /// 菜鸟水印定时任务数据BLL类
    /// </summary>
    public class WatermarkTemplatTaskDataBLL : INotifyPropertyChanged
    {

        /// <summary>
        /// [NonSerialized] keeps the handler list out of serialization; the explicit add and remove
        /// only combine delegates into this field.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null) this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The cache is keyed by the OnlineShop value under its own equality, and the shown code
        /// never removes entries.
        /// </summary>
        static readonly Dictionary<OnlineShop, WatermarkTemplatTaskDataBLL> _instances = new Dictionary<OnlineShop, WatermarkTemplatTaskDataBLL>();

        private OnlineShop shop;
        TimeWatermarkApi _timeWatermarkApi;

        /// <summary>
        /// Private, so instances come only from EnsureInstance.
        /// </summary>
        private WatermarkTemplatTaskDataBLL(OnlineShop shop)
        {
            this.shop = shop;
            this._timeWatermarkApi = new TimeWatermarkApi();
        }

        List<WatermarkTaskInfo> _data;

        /// <summary>
        /// Raises Datas only when a different list reference is assigned, which GetTaskInfo does on
        /// every call.
        /// </summary>
        public List<WatermarkTaskInfo> Datas
        {
            get { return _data; }
            set
            {
                if (this._data != value)
                {
                    this._data = value;
                    this.OnPropertyChanged("Datas");
                }
            }
        }


        /// <summary>
        /// Lookup and insert share one lock, so concurrent callers for the same shop get the same
        /// instance.
        /// </summary>
        public static WatermarkTemplatTaskDataBLL EnsureInstance(OnlineShop shop)
        {
            WatermarkTemplatTaskDataBLL value;
            lock (_instances)
            {
                if (!_instances.TryGetValue(shop, out value))
                {
                    value = new WatermarkTemplatTaskDataBLL(shop);
                    _instances[shop] = value;
                }
            }
            return value;
        }

        /// <summary>
        /// 获取水印模板下的定时任务信息
        /// </summary>
        /// <returns>返回水印模板下的定时任务信息</returns>
        /// <initial>2018-12-13 11:50</initial>
        public void GetTaskInfo()
        {
            // Sorts ascending by EndTime; tasks with equal end times keep the API's order.
            this.Datas = this._timeWatermarkApi.GetTaskInfo(this.shop.ShopId).OrderBy(o => o.EndTime).ToList();
        }

        /// <summary>
        /// 获取任务明细
        /// </summary>
        /// <param name="taskId">任务Id</param>
        /// <returns>任务明细</returns>
        public List<WatermarkTaskDetail> GetTaskDetails(int taskId)
        {
            return this._timeWatermarkApi.GetTaskDetails(taskId);
        }

        /// <summary>
        /// 删除指定任务
        /// </summary>
        /// <param name="taskId">任务的Id</param>
        /// <param name="taskDetailIds">任务明细的子Id</param>
        /// <returns></returns>
        public bool Delete(int taskId, params int[] taskDetailIds)
        {
            // The API takes the detail ids first and the task id second. Datas is not refreshed
            // here, so callers reload with GetTaskInfo if they need to.
            if (this._timeWatermarkApi.Delete(taskDetailIds, taskId))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取消执行指定任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <returns></returns>
        public bool Cancel(int taskId)
        {
            // On success the list is reloaded so the cancelled task's new state shows; a failure
            // leaves Datas untouched.
            if (this._timeWatermarkApi.Cancel(taskId))
            {
                this.GetTaskInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 更新定时任务
        /// </summary>
        /// <param name="watermarkTask">任务对象</param>
        /// <returns></returns>
        public bool Update(WatermarkTaskInfo watermarkTask)
        {
            if (this._timeWatermarkApi.Update(watermarkTask))
            {
                GetTaskInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 立即恢复定时任务
        /// </summary>
        /// <param name="taskId">任务Id</param>
        /// <returns></returns>
        public bool ImmediatelyRestore(int taskId)
        {
            if (this._timeWatermarkApi.ImmediatelyRestore(taskId))
            {
                this.GetTaskInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 添加定时任务
        /// </summary>
        /// <param name="watermarkTask">任务对象</param>
        /// <returns></returns>
        public bool Add(WatermarkTaskInfo watermarkTask)
        {
            if (this._timeWatermarkApi.Add(watermarkTask))
            {
                GetTaskInfo();
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取水印
        /// </summary>
        /// <param name="watermarkTemplateId">水印的Id</param>
        /// <param name="watermark">判断水印的字段</param>
        /// <returns></returns>
        public bool GetWatermark(int watermarkTemplateId, WatermarkType watermark)
        {
            return this._timeWatermarkApi.GetWatermark(watermarkTemplateId, watermark);
        }

        /// <summary>
        /// 添加商品到指定的任务
        /// </summary>
        /// <param name="taskDetails">添加商品集合</param>
        /// <param name="taskId">任务Id</param>
        /// <returns></returns>
        public bool AddProduct(WatermarkTaskDetail[] taskDetails, int taskId)
        {
            // No reload follows, so Datas keeps its earlier content after products are added.
            return this._timeWatermarkApi.AddProduct(taskDetails, taskId);
        }

        /// <summary>
        /// 重试还原水印模板错误任务
        /// </summary>
        /// <param name="taskId">任务Id</param>
        /// <param name="status">明细的状态</param>
        /// <returns>返回重试结果</returns>
        public bool RetryRestoreError(int taskId, TaskExecutionStatus status)
        {
            // Passes through without refreshing Datas; RetryPublishError below behaves the same
            // way.
            return this._timeWatermarkApi.RetryRestoreError(taskId, status);
        }

        /// <summary>
        /// 重试应用水印模板错误任务
        /// </summary>
        /// <param name="taskId"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public bool RetryPublishError(int taskId, TaskExecutionStatus status)
        {
            return this._timeWatermarkApi.RetryPublishError(taskId, status);
        }

    }
}
