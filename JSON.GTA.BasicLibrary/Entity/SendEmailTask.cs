/*
 * Holds one bulk email job: the customer rows, the template, the sender accounts, the send
 * interval and the running counters, saved through the XML-based SerializerBase. A sender takes
 * each Data row, calls GetSubject and GetBody with a sender name, and updates the row's Status and
 * Message and the task's counters, all of which raise change notifications for bound views.
 * Placeholder substitution goes through Replace, which walks the single-bit EmailParameters values
 * in AllParameters and asks GetValue for each one found in the text. The indexer supplies
 * per-property IDataErrorInfo messages, which the base class's Error joins.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Serialization;

namespace JSON.GTA.Entity
{
    /// <summary>
    /// 群发给买家的一次邮件任务：客户行（Datas）、模板、发信账号与进度。
    /// 以 XML 保存（文件名为 Guid），程序重启后未完成的任务可继续发送。
    /// </summary>
    public class SendEmailTask : SerializerBase<SendEmailTask>
    {
        /// <summary>
        /// 一位收件客户及可插入邮件的订单/物流信息
        /// </summary>
        public class Data : NotifyPropertyBase
        {
            /// <summary>
            /// Backing fields for the only two row properties that raise PropertyChanged; the other
            /// row fields are plain auto-properties and notify nothing when changed.
            /// </summary>
            private SendStatus status;
            private string message;

            public string Email { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// 订单号，多个以逗号分隔
            /// </summary>
            public string OrderIds { get; set; }

            public string TrackingNumber { get; set; }

            public string LogisticsCompany { get; set; }

            public DateTime? LastEventTime { get; set; }

            public string LastEventMessage { get; set; }

            /// <summary>
            /// 这一行的发送状态
            /// </summary>
            public SendStatus Status
            {
                get { return status; }
                set { status = value; OnPropertyChanged("Status"); }
            }

            /// <summary>
            /// 这一行的发送结果（失败原因等）
            /// </summary>
            public string Message
            {
                get { return message; }
                set { message = value; OnPropertyChanged("Message"); }
            }
        }

        /// <summary>
        /// Built once per type. It keeps only enum values with exactly one bit set (p &amp; (p - 1)
        /// == 0), so combinations such as AliOrder or All are dropped; BuyerInfo 4 gives 4 &amp; 3
        /// = 0 and stays. Distinct removes alias duplicates, and the sort yields UserName (1)
        /// through CurrentDate (1 &lt;&lt; 19), the order Replace uses.
        /// </summary>
        private static readonly ReadOnlyCollection<EmailParameters> allParameters = new ReadOnlyCollection<EmailParameters>(
            Enum.GetValues(typeof(EmailParameters)).Cast<EmailParameters>()
                .Where(p => p != 0 && ((long)p & ((long)p - 1)) == 0)
                .Distinct()
                .OrderBy(p => (long)p)
                .ToList());

        private SendStatus status;
        private string message;
        private string taskTitle;
        private int postion;
        private int succeedCount;
        private int failCount;
        private int ignoreCount;

        /// <summary>
        /// Every new task starts with the current local time and a 5-second gap between emails; the
        /// Guid comes from the base constructor.
        /// </summary>
        public SendEmailTask()
        {
            CreateTime = DateTime.Now;
            IntervalSeconds = 5;
        }

        /// <summary>
        /// 模板里可插入的全部参数（EmailParameters 的单个取值，按取值顺序）
        /// </summary>
        public static ReadOnlyCollection<EmailParameters> AllParameters
        {
            get { return allParameters; }
        }

        /// <summary>
        /// 插入正文/主题的参数占位符，如“买家名称”→“{买家名称}”
        /// </summary>
        public static string GetParameterKey(string displayName)
        {
            // A null or empty name throws ArgumentNullException instead of yielding the key "{}".
            if (string.IsNullOrEmpty(displayName))
            {
                throw new ArgumentNullException("displayName");
            }
            return "{" + displayName + "}";
        }

        public Data[] Datas { get; set; }

        /// <summary>
        /// 调用方为这批客户提供的参数（列表与模板提示用；替换时模板里的全部占位符都会换掉）
        /// </summary>
        public EmailParameters Parameters { get; set; }

        public EmailTemplate Template { get; set; }

        public EmailAccount[] Accounts { get; set; }

        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 两封邮件之间等待的秒数
        /// </summary>
        public int IntervalSeconds { get; set; }

        public SendStatus Status
        {
            get { return status; }
            set { status = value; OnPropertyChanged("Status"); }
        }

        public string Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 任务标题；未设置时为“发送邮件（n 位客户）”
        /// </summary>
        public string TaskTitle
        {
            get
            {
                // With no title set, the text is computed on each read: three rows give "发送邮件（3
                // 位客户）" and null Datas gives 0. Assigning null restores this fallback.
                return taskTitle ?? string.Format(CultureInfo.InvariantCulture, "发送邮件（{0} 位客户）", Datas == null ? 0 : Datas.Length);
            }
            set { taskTitle = value; OnPropertyChanged("TaskTitle"); }
        }

        /// <summary>
        /// 已处理到的客户行数
        /// </summary>
        public int Postion
        {
            get { return postion; }
            set { postion = value; OnPropertyChanged("Postion"); }
        }

        public int SucceedCount
        {
            get { return succeedCount; }
            set { succeedCount = value; OnPropertyChanged("SucceedCount"); }
        }

        public int FailCount
        {
            get { return failCount; }
            set { failCount = value; OnPropertyChanged("FailCount"); }
        }

        /// <summary>
        /// 跳过的客户（无邮箱等）
        /// </summary>
        public int IgnoreCount
        {
            get { return ignoreCount; }
            set { ignoreCount = value; OnPropertyChanged("IgnoreCount"); }
        }

        /// <summary>
        /// Returns the validation message for one property, where empty means valid; an interval of
        /// exactly 0 passes, and any property not listed is always valid.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case "Template":
                        return Template == null ? "请选择邮件模板" : string.Empty;
                    case "Accounts":
                        return Accounts == null || Accounts.Length == 0 ? "请选择发信邮箱" : string.Empty;
                    case "Datas":
                        return Datas == null || Datas.Length == 0 ? "没有要发送的客户" : string.Empty;
                    case "IntervalSeconds":
                        return IntervalSeconds < 0 ? "发送间隔不能小于 0 秒" : string.Empty;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// 模板主题，占位符换成这位客户的值
        /// </summary>
        public string GetSubject(Data data, string senderName)
        {
            // A missing template gives an empty subject, because Replace returns empty text before
            // it looks at data.
            return Replace(Template == null ? null : Template.Subject, data, senderName);
        }

        /// <summary>
        /// 模板正文，占位符换成这位客户的值
        /// </summary>
        public string GetBody(Data data, string senderName)
        {
            // As with the subject, a null template or empty Content gives an empty string without
            // touching data.
            return Replace(Template == null ? null : Template.Content, data, senderName);
        }

        /// <summary>
        /// 把 text 里每个参数的占位符换成 data 的值；客户行里没有的值换成空串，
        /// 这样邮件里不会留下“{国家}”之类的原文。
        /// </summary>
        public static string Replace(string text, Data data, string senderName)
        {
            // Empty or null text short-circuits to an empty string, so data may be null only in
            // that case.
            if (string.IsNullOrEmpty(text))
            {
                return text ?? string.Empty;
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            // Parameters are processed in ascending flag order and text is rewritten in place, so
            // a value inserted for an earlier parameter is itself scanned for later placeholders.
            // Parameters that GetValue has no case for, such as Country or Product, resolve to
            // null and are replaced with an empty string.
            foreach (var parameter in AllParameters)
            {
                var key = GetParameterKey(parameter.GetDisplayName());
                // The ordinal presence check means GetValue runs only for placeholders that
                // actually occur in the text.
                if (text.IndexOf(key, StringComparison.Ordinal) >= 0)
                {
                    text = text.Replace(key, GetValue(parameter, data, senderName) ?? string.Empty);
                }
            }
            return text;
        }

        /// <summary>
        /// Maps one parameter to this row's value. Several parameters share a source, for example
        /// LogisticName and LogisticsCompany both give LogisticsCompany, and unmapped parameters
        /// give null.
        /// </summary>
        private static string GetValue(EmailParameters parameter, Data data, string senderName)
        {
            switch (parameter)
            {
                case EmailParameters.UserName:
                    return data.Name;
                case EmailParameters.EmailAddress:
                    return data.Email;
                case EmailParameters.BuyerInfo:
                    // Joins the non-empty parts with a space: Name "Ann" with a null Email yields
                    // "Ann", and both empty yield an empty string.
                    return string.Join(" ", new[] { data.Name, data.Email }.Where(s => !string.IsNullOrEmpty(s)));
                case EmailParameters.OrderId:
                    return data.OrderIds;
                case EmailParameters.LogisticName:
                case EmailParameters.LogisticsCompany:
                    return data.LogisticsCompany;
                case EmailParameters.TrackNumber:
                case EmailParameters.TrackingNumber:
                    return data.TrackingNumber;
                case EmailParameters.TrackInfomation:
                    // The time is formatted with the invariant culture as yyyy-MM-dd HH:mm and
                    // followed by the last event text; a missing time leaves just the message.
                    return string.Join(" ", new[]
                    {
                        data.LastEventTime.HasValue ? data.LastEventTime.Value.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : null,
                        data.LastEventMessage,
                    }.Where(s => !string.IsNullOrEmpty(s)));
                case EmailParameters.LogisticInfo:
                    return string.Join(" ", new[] { data.LogisticsCompany, data.TrackingNumber }.Where(s => !string.IsNullOrEmpty(s)));
                case EmailParameters.Side:
                    return senderName;
                case EmailParameters.CurrentDate:
                    // Read from the local clock on each call, so a task that runs past midnight
                    // gives later rows the new date.
                    return DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }
    }
}
