using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.GTA.API.Contract.Client;

namespace JSON.GTA.WatermarkTemplate
{
    /// <summary>
    /// 定时水印任务中一件商品加水印（或还原）的执行状态
    /// </summary>
    public enum TaskExecutionStatus : byte
    {
        /// <summary>
        /// 未执行
        /// </summary>
        Custom = 0,
        Success = 1,
        Fail = 2,
        /// <summary>
        /// 无法执行（商品已下架、删除等）
        /// </summary>
        CannotRun = 3,
    }

    /// <summary>
    /// 定时水印任务：BeginTime 起给商品主图加上模板的水印，EndTime 时还原
    /// </summary>
    public class WatermarkTaskInfo
    {
        public int Id { get; set; }

        public string TaskName { get; set; }

        public string TaskRemark { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public DateTime CreateTime { get; set; }

        public int ShopId { get; set; }

        public string ShopIdentity { get; set; }

        public int WatermarkTemplatesId { get; set; }

        public WatermarkType WatermarkType { get; set; }

        /// <summary>
        /// 加水印的主图序号（从 0 起）
        /// </summary>
        public List<int> MainFigureConfiguration { get; set; }

        public List<WatermarkTaskDetail> Details { get; set; }

        /// <summary>
        /// 列表中的序号（017 TimingTaskList 按所选状态页从 1 起编号）
        /// </summary>
        public int Index { get; set; }
    }

    /// <summary>
    /// 定时水印任务中的一件商品
    /// </summary>
    public class WatermarkTaskDetail
    {
        public int Id { get; set; }

        public long ProductId { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        /// <summary>
        /// 加水印的状态
        /// </summary>
        public TaskExecutionStatus ExecutionStatus { get; set; }

        public string ExecutionErrorMessage { get; set; }

        /// <summary>
        /// 还原的状态
        /// </summary>
        public TaskExecutionStatus ReductionStatus { get; set; }

        public string ReductionErrorMessage { get; set; }

        /// <summary>
        /// 所属任务的时间与列表中的序号（017 TimingManage 显示任务的商品时从任务抄来）
        /// </summary>
        public DateTime CreateTime { get; set; }

        public DateTime BeginTime { get; set; }

        public DateTime EndTime { get; set; }

        public int Index { get; set; }
    }

    /// <summary>
    /// 店铺的定时水印任务（服务 TimeWatermark）
    /// </summary>
    public class TimeWatermarkApi : ApiClientBase
    {
        public TimeWatermarkApi()
            : base("TimeWatermark", ApiClient.GetMemberInfo())
        { }

        public List<WatermarkTaskInfo> GetTaskInfo(int shopId)
        {
            return Invoke<List<WatermarkTaskInfo>>("GetTaskInfo", new { shopId }) ?? new List<WatermarkTaskInfo>();
        }

        public List<WatermarkTaskDetail> GetTaskDetails(int taskId)
        {
            return Invoke<List<WatermarkTaskDetail>>("GetTaskDetails", new { taskId }) ?? new List<WatermarkTaskDetail>();
        }

        public bool Add(WatermarkTaskInfo task)
        {
            return Invoke<bool>("Add", new { task });
        }

        public bool Update(WatermarkTaskInfo task)
        {
            return Invoke<bool>("Update", new { task });
        }

        /// <summary>
        /// 删除任务中的商品（taskDetailIds 为空时删除整个任务）
        /// </summary>
        public bool Delete(int[] taskDetailIds, int taskId)
        {
            return Invoke<bool>("Delete", new { taskDetailIds, taskId });
        }

        public bool Cancel(int taskId)
        {
            return Invoke<bool>("Cancel", new { taskId });
        }

        /// <summary>
        /// 立即还原任务中的商品
        /// </summary>
        public bool ImmediatelyRestore(int taskId)
        {
            return Invoke<bool>("ImmediatelyRestore", new { taskId });
        }

        /// <summary>
        /// 水印模板是否被定时任务使用
        /// </summary>
        public bool GetWatermark(int watermarkTemplateId, WatermarkType watermarkType)
        {
            return Invoke<bool>("GetWatermark", new { watermarkTemplateId, watermarkType });
        }

        public bool AddProduct(WatermarkTaskDetail[] taskDetails, int taskId)
        {
            return Invoke<bool>("AddProduct", new { taskDetails, taskId });
        }

        public bool RetryRestoreError(int taskId, TaskExecutionStatus status)
        {
            return Invoke<bool>("RetryRestoreError", new { taskId, status });
        }

        public bool RetryPublishError(int taskId, TaskExecutionStatus status)
        {
            return Invoke<bool>("RetryPublishError", new { taskId, status });
        }
    }
}
