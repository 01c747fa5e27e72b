using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.ViewModels
{
    /// <summary>
    /// 委托
    /// </summary>
    public delegate bool ConfirmDelegate(string title, string message);

    /// <summary>
    /// Shows a message to the user with a title.
    /// </summary>
    public delegate void ShowMessageDelegate(string title, string message);

    /// <summary>
    /// 加载状态
    /// </summary>
    public enum LoadState
    {
        /// <summary>
        /// 未加载
        /// </summary>
        NoLoad,
        /// <summary>
        /// 正在加载
        /// </summary>
        Loading,
        /// <summary>
        /// 加载错误
        /// </summary>
        Error,
        /// <summary>
        /// 已加载
        /// </summary>
        Loaded,
    }

    /// <summary>
    /// Which product list the view is showing.
    /// </summary>
    public enum ProductListView
    {
        /// <summary>
        /// 默认列表
        /// </summary>
        Default,
        /// <summary>
        /// 线下列表
        /// </summary>
        Offline,
        /// <summary>
        /// 对比列表
        /// </summary>
        Changed,
        /// <summary>
        /// 发布失败列表
        /// </summary>
        PublicFail
    }

    /// <summary>
    /// Outcome of an edit dialog.
    /// </summary>
    public enum OperateState
    {
        /// <summary>
        /// 保存成功
        /// </summary>
        SaveSucceed,
        /// <summary>
        /// 发布成功
        /// </summary>
        PublicSucceed,
        /// <summary>
        /// 取消
        /// </summary>
        Cancel
    }
}
