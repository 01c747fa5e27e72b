using System;
using JSON.GTA.Entity;
namespace JSON.GTA.Ali.Entity.OfflineProduct
{
    /// <summary>
    /// Plain data for a stored product draft. There is no change notification, so bound views are
    /// not refreshed when properties are set in code. Price is a binary double, so summed amounts
    /// may not be exact. ReleaseTime and ScheduledTime are nullable and may hold no value, unlike
    /// CreateTime and UpdateTime. Id is numeric and ProductId is text; they are separate fields.
    /// </summary>
    public class OfflineProduct
    {
        /// <summary>
        /// 商品图片
        /// </summary>
        public string Image { get; set; }
        /// <summary>
        /// 商品标题
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// 价格
        /// </summary>
        public Double Price { get; set; }
        /// <summary>
        /// 错误消息
        /// </summary>
        public string ErrorMessage { get; set; }
        /// <summary>
        /// 错误代码
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// 商品id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 发布时间
        /// </summary>
        public DateTime? ReleaseTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        public OfflineCategory ReleaseTaskStatus { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        public OssBucketName TaskType { get; set; }

        /// <summary>
        /// 是否下载
        /// </summary>
        public bool IsDownLoad { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete { get; set; }

        /// <summary>
        /// 商品识别id
        /// </summary>
        public string ProductId { get; set; }
        /// <summary>
        /// 平台类型
        /// </summary>
        public PlatFormType PlatFormType { get; set; }

        /// <summary>
        /// OSS标识
        /// </summary>
        public string OssIdentity { get; set; }

        /// <summary>
        /// 在线商品标识
        /// </summary>
        public string OnlineProductIdentity { get; set; }

        /// <summary>
        /// 指南标签
        /// </summary>
        public string TagInfo { get; set; }

        /// <summary>
        /// 所属分组
        /// </summary>
        public string GroupInfo { get; set; }
        /// <summary>
        /// 来源名称
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// 来源链接
        /// </summary>
        public string SourceUrl { get; set; }

        /// <summary>
        /// 计划发布时间
        /// </summary>
        public DateTime? ScheduledTime { get; set; }

        /// <summary>
        /// 仍是离线发布的产品（未删除、未取消的任务）
        /// </summary>
        public bool IsOffline
        {
            get { return !IsDelete && ReleaseTaskStatus != OfflineCategory.Cancel; }
        }
    }
}
