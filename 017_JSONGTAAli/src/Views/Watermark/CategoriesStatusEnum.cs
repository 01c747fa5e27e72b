using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Views.Watermark
{
    /// <summary>
    /// 定时水印任务的状态页（TimingTaskList 的三个页签按任务的开始、结束时间计数；TimingManage 按页签换列）
    /// </summary>
    public enum CategoriesStatusEnum
    {
        [Display(Name = "待执行")]
        ExecutionOfTrial = 0,
        [Display(Name = "执行中")]
        Running = 1,
        [Display(Name = "已完成")]
        Completed = 2,
        [Display(Name = "正在执行")]
        Excuting = 3,
        [Display(Name = "已执行")]
        Execuded = 4,
        [Display(Name = "还原")]
        Reduction = 5,
    }
}
