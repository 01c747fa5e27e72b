/*
 * Sends a bulk-mail task one recipient at a time, saving the whole task as XML after each
 * recipient so Postion always points at the next unhandled one. SendOne picks the sending account
 * by recipient index, retries up to the configured count, and records per-recipient status plus
 * success, failure and ignore counters on the task; Send turns those counters into the final
 * status. This class never sleeps itself: it only signals through the progress callback when a
 * wait is due, so the caller does the waiting. ReadUnfinishedTasks and DeleteItem work on the same
 * per-task file that Save writes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 执行群发邮件任务：从任务的当前位置起逐位客户发信，发信账号轮流使用，两封之间等待 IntervalSeconds。
    /// 发送中的任务保存在 Data\SendEmailTasks（文件名为 Guid），完成后删除；下次启动时可读回继续
    /// </summary>
    public class SendEmailBLL
    {
        private readonly SendEmailTask _task;
        private readonly int _retry;

        /// <param name="task">要发送的任务</param>
        /// <param name="retry">每封邮件最多尝试的次数</param>
        public SendEmailBLL(SendEmailTask task, int retry)
        {
            if (task == null)
                throw new ArgumentNullException("task");
            _task = task;
            // Zero or a negative retry still allows one attempt; retry 3 means up to three tries
            // per address.
            _retry = Math.Max(1, retry);
        }

        /// <summary>
        /// 发送；progress(任务, 是否该等待发送间隔, 是否已完成) 在每位客户处理后、每次等待前与结束时调用。
        /// progress 抛出异常（如任务被停止）时任务记为暂停，可从原位置继续
        /// </summary>
        public void Send(Action<SendEmailTask, bool, bool> progress)
        {
            // Saved as Sending before the loop, so an interrupted run leaves a file
            // ReadUnfinishedTasks can find.
            _task.Status = SendStatus.Sending;
            Save(_task);
            try
            {
                // A null recipient list counts as empty: no per-recipient progress calls, and the
                // final status depends only on FailCount.
                var datas = _task.Datas ?? new SendEmailTask.Data[0];
                // Starting at the saved position skips recipients handled in an earlier run; since
                // Postion is advanced and saved after each one, a stop loses at most the recipient
                // in flight.
                for (int i = _task.Postion; i < datas.Length; i++)
                {
                    bool sent = SendOne(datas[i], i);
                    _task.Postion = i + 1;
                    Save(_task);
                    progress?.Invoke(_task, false, false);
                    // The wait signal follows only a recipient actually mailed, whether it
                    // succeeded or failed, and never the last one; skipped or already complete
                    // entries go straight on.
                    if (sent && i + 1 < datas.Length && _task.IntervalSeconds > 0)
                        progress?.Invoke(_task, true, false);
                }
            }
            catch (Exception)
            {
                // Any exception that reaches here, for example from Save or from the progress
                // callback, leaves the task saved as Pause and is rethrown to the caller.
                _task.Status = SendStatus.Pause;
                Save(_task);
                throw;
            }
            // Recipients skipped for lacking an address do not make the task Error; only failed
            // sends do.
            _task.Status = _task.FailCount == 0 ? SendStatus.Complete : SendStatus.Error;
            // The file is removed on completion, so only unfinished tasks remain to be read back.
            DeleteItem(_task);
            progress?.Invoke(_task, false, true);
        }

        /// <summary>
        /// 发给一位客户；没有邮箱的跳过。返回是否真的发过信（成功或失败）
        /// </summary>
        private bool SendOne(SendEmailTask.Data data, int index)
        {
            // Entries already complete, e.g. from before a resume, are neither resent nor counted
            // again.
            if (data.Status == SendStatus.Complete)
                return false;
            if (string.IsNullOrWhiteSpace(data.Email))
            {
                data.Status = SendStatus.Error;
                data.Message = "没有邮箱";
                _task.IgnoreCount++;
                return false;
            }
            // Accounts rotate by recipient index: with two accounts, indexes 0, 2, 4 use the first
            // and 1, 3 the second, and skipped recipients still take their turn; an empty Accounts
            // array throws a division-by-zero here, which Send turns into Pause.
            var account = _task.Accounts[index % _task.Accounts.Length];
            var sender = EmailAccountBLL.Instance.GetSender(account);
            // Example with retry 2: the first failure loops straight into a second try with no
            // delay; a second failure records the message, adds one to FailCount and still returns
            // true.
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    data.Status = SendStatus.Sending;
                    sender.Send(data.Email.Trim(), _task.GetSubject(data, account.DisplayName), _task.GetBody(data, account.DisplayName), true);
                    data.Status = SendStatus.Complete;
                    data.Message = string.Empty;
                    _task.SucceedCount++;
                    return true;
                }
                catch (Exception ex)
                {
                    if (attempt < _retry)
                        continue;
                    data.Status = SendStatus.Error;
                    data.Message = ex.Message;
                    _task.FailCount++;
                    return true;
                }
            }
        }

        /// <summary>
        /// 未完成的任务所在的目录
        /// </summary>
        public static string SavePath
        {
            get { return Path.Combine(AppUtility.DataPath, "SendEmailTasks"); }
        }

        private static string GetFileName(SendEmailTask task)
        {
            // One file per task, named by its Guid as 32 hex digits without dashes plus ".xml".
            return Path.Combine(SavePath, task.Guid.ToString("N") + ".xml");
        }

        private static void Save(SendEmailTask task)
        {
            Directory.CreateDirectory(SavePath);
            task.Serialize(GetFileName(task), SerializeType.Xml);
        }

        /// <summary>
        /// 读回上次未发送完的任务（读不出的文件跳过）
        /// </summary>
        public static SendEmailTask[] ReadUnfinishedTasks()
        {
            var tasks = new List<SendEmailTask>();
            if (Directory.Exists(SavePath))
            {
                foreach (var file in Directory.GetFiles(SavePath, "*.xml"))
                {
                    try
                    {
                        // Files that cannot be deserialized are skipped and left where they are.
                        tasks.Add(file.Deserialize<SendEmailTask>(SerializeType.Xml));
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return tasks.ToArray();
        }

        /// <summary>
        /// 删除保存的任务
        /// </summary>
        public static void DeleteItem(object item)
        {
            // The argument is cast to SendEmailTask, so any other type throws
            // InvalidCastException; a missing file is not an error.
            var fileName = GetFileName((SendEmailTask)item);
            if (File.Exists(fileName))
                File.Delete(fileName);
        }
    }
}
