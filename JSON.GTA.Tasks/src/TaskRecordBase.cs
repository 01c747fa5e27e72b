/*
 * Runs a saved job row by row. Run saves the record and queues a GTATask wrapping Execute with
 * TaskEngine. Execute works through the selected rows not yet completed, calls each row with the
 * arguments from GetExecuteSingleArguments, and writes the whole record to its binary file after
 * every row. When all selected rows are completed the file is removed. ReadUnfinished loads
 * leftover files, and ExecuteItem, DeleteItem and ViewItem act on such a record passed as object.
 * Subclasses supply the license check, per-row arguments, validation through Verify and
 * VerifyColumns, and View.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using JSON.GTA.Utilities;

namespace JSON.GTA.Tasks
{
    /// <summary>
    /// 逐行执行的任务记录（如群发留言）：Run 把它加入任务栏，对选中且未完成的行依次执行。
    /// 执行前后记录以二进制保存在 Data\TaskRecords（文件名为 Id），选中的行全部完成后删除；
    /// 程序下次启动时 ReadUnfinished 读回未完成的记录，可继续、查看或删除。
    /// </summary>
    [Serializable]
    public abstract class TaskRecordBase : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _message;
        /// <summary>
        /// Excluded from the binary file, so a record read back by ReadUnfinished reports not
        /// running and CanEdit then depends only on its rows.
        /// </summary>
        [NonSerialized]
        private bool _isRunning;
        private List<string> _verifyColumns;

        /// <summary>
        /// The attribute applies to the event's delegate field, so subscribers are not written into
        /// the saved file.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected TaskRecordBase(string title, bool isTask, TaskRecordData[] datas)
        {
            if (datas == null)
                throw new ArgumentNullException("datas");
            Id = Guid.NewGuid();
            Title = title;
            IsTask = isTask;
            Datas = datas;
            CreateTime = DateTime.Now;
        }

        public Guid Id { get; private set; }

        public string Title { get; private set; }

        public DateTime CreateTime { get; private set; }

        /// <summary>
        /// 作为后台任务执行（执行中窗口可关闭）
        /// </summary>
        public bool IsTask { get; private set; }

        public TaskRecordData[] Datas { get; private set; }

        /// <summary>
        /// 正在执行
        /// </summary>
        public bool IsRunning
        {
            get { return _isRunning; }
            // CanEdit reads IsRunning, so a change raises notifications for both properties.
            private set
            {
                _isRunning = value;
                OnPropertyChanged("IsRunning");
                OnPropertyChanged("CanEdit");
            }
        }

        public virtual bool CanView
        {
            get { return false; }
        }

        /// <summary>
        /// 未在执行、还有未完成的行时可以编辑和执行
        /// </summary>
        public virtual bool CanEdit
        {
            // Example: with one selected row completed and one selected row failed, CanEdit is
            // true while not running; if every selected row is completed, or none is selected, it
            // is false.
            get { return !IsRunning && Datas.Any(d => d.IsSelected && !d.IsCompleted); }
        }

        /// <summary>
        /// 执行的进度或结果
        /// </summary>
        public virtual string Message
        {
            get { return _message; }
            protected set { _message = value; OnPropertyChanged("Message"); }
        }

        /// <summary>
        /// 参与 Error 验证的列（Verify 的列名）
        /// </summary>
        protected List<string> VerifyColumns
        {
            // Created on first use, so a record whose list is still null returns an empty list
            // instead.
            get { return _verifyColumns ?? (_verifyColumns = new List<string>()); }
        }

        public string Error
        {
            get
            {
                // Returns the first non-empty message in VerifyColumns order; with no columns
                // registered, Error is empty.
                foreach (var column in VerifyColumns)
                {
                    var error = Verify(column);
                    if (!string.IsNullOrEmpty(error))
                        return error;
                }
                return string.Empty;
            }
        }

        public string this[string columnName]
        {
            get { return Verify(columnName); }
        }

        protected virtual string Verify(string columnName)
        {
            return string.Empty;
        }

        /// <summary>
        /// 执行前的使用权限检查
        /// </summary>
        protected virtual bool ChcekIsLicense()
        {
            return true;
        }

        /// <summary>
        /// 每行执行时传给 TaskRecordData.OnExecute 的参数
        /// </summary>
        protected virtual object[] GetExecuteSingleArguments()
        {
            return new object[0];
        }

        protected virtual void View()
        {
        }

        /// <summary>
        /// 保存记录并加入任务栏执行
        /// </summary>
        public void Run()
        {
            // Marking the record running and saving it before queuing means the file exists even
            // while the task waits for a free slot. Clicking the task in the task list calls
            // ViewItem on this record.
            IsRunning = true;
            Save();
            TaskEngine.AddTask(new GTATask(Title, new Action<GTATask>(Execute), true, true) { TaskClick = (task, paras) => ViewItem(this) });
        }

        private void Execute(GTATask task)
        {
            IsRunning = true;
            try
            {
                // The license check is inside the try, so when it throws, finally still clears
                // IsRunning and the exception then leaves Execute.
                if (!ChcekIsLicense())
                    throw new Exceptions.BaseException("没有使用此功能的权限");
                var parameters = GetExecuteSingleArguments();
                // Skipping rows that are already completed lets a reloaded record continue where
                // it stopped.
                var datas = Datas.Where(d => d.IsSelected && !d.IsCompleted).ToArray();
                int failed = 0;
                // Total counts only the rows of this run, not every row of the record.
                task.Total = (uint)datas.Length;
                for (int i = 0; i < datas.Length; i++)
                {
                    // The pause check runs once before each row.
                    task.CheckIsPause();
                    try
                    {
                        // An exception is stored as that row's Message and the loop goes on to the
                        // next row; IsCompleted keeps its value, which is false for every row
                        // picked here.
                        datas[i].IsCompleted = datas[i].Execute(parameters);
                        datas[i].Message = datas[i].IsCompleted ? string.Empty : "执行失败";
                    }
                    catch (Exception ex)
                    {
                        datas[i].Message = ex.Message;
                    }
                    if (!datas[i].IsCompleted)
                        failed++;
                    // Holds the number of rows processed so far, matching Total; for example 3
                    // after the third of 10 rows.
                    task.PercentProgress = (uint)(i + 1);
                    // Example text after the third of 10 rows with one failure: 已执行 3/10，失败 1.
                    task.Message = Message = string.Format("已执行 {0}/{1}，失败 {2}", i + 1, datas.Length, failed);
                    // Saving after each row means a restart loses at most the row that was in
                    // progress.
                    Save();
                }
                // Checks every selected row, including rows from earlier runs, so any failure
                // keeps the file for a later retry; with no selected rows All is true and the file
                // is deleted.
                if (Datas.Where(d => d.IsSelected).All(d => d.IsCompleted))
                    Delete();
            }
            finally
            {
                IsRunning = false;
            }
        }

        /// <summary>
        /// 未完成的记录所在的目录
        /// </summary>
        public static string SavePath
        {
            get { return Path.Combine(AppUtility.DataPath, "TaskRecords"); }
        }

        private string FileName
        {
            // The "N" format gives 32 hex digits with no hyphens, one file per record.
            get { return Path.Combine(SavePath, Id.ToString("N") + ".dat"); }
        }

        private void Save()
        {
            // CreateDirectory does nothing when the directory already exists.
            Directory.CreateDirectory(SavePath);
            this.Serialize(FileName, SerializeType.Binary);
        }

        private void Delete()
        {
            if (File.Exists(FileName))
                File.Delete(FileName);
        }

        /// <summary>
        /// 读回上次未完成的记录（读不出的文件跳过）
        /// </summary>
        public static TaskRecordBase[] ReadUnfinished()
        {
            var records = new List<TaskRecordBase>();
            if (!Directory.Exists(SavePath))
                return records.ToArray();
            foreach (var file in Directory.GetFiles(SavePath, "*.dat"))
            {
                try
                {
                    // A file that cannot be deserialized is skipped and stays on disk.
                    records.Add(file.Deserialize<TaskRecordBase>(SerializeType.Binary));
                }
                catch (Exception)
                {
                }
            }
            // Oldest records come first, ordered by CreateTime.
            return records.OrderBy(r => r.CreateTime).ToArray();
        }

        /// <summary>
        /// 继续执行（未完成任务窗口的“继续”）
        /// </summary>
        public static void ExecuteItem(object item)
        {
            ((TaskRecordBase)item).Run();
        }

        /// <summary>
        /// 删除保存的记录
        /// </summary>
        public static void DeleteItem(object item)
        {
            ((TaskRecordBase)item).Delete();
        }

        /// <summary>
        /// Like ExecuteItem and DeleteItem, this takes object and casts it, so an item of any other
        /// type throws InvalidCastException. View does nothing unless a subclass overrides it.
        /// </summary>
        public static void ViewItem(object item)
        {
            ((TaskRecordBase)item).View();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so it cannot become null between the check and the call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
