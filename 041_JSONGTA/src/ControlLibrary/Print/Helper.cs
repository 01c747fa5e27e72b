/*
 * Shared pipeline for print and preview: Start runs a BackgroundWorker whose DoWork builds
 * DataSource from the subclass's GetPrintDatas through DataBuilder. On completion the subclass
 * Callback runs. Template and download failures are shown in a message box, then Dispose runs and
 * the caller's action is invoked. Subclasses must call Start before anything else, since Dispose
 * uses the worker it creates.
 */
namespace JSON.GTA.ControlLibrary.Print
{
    using JSON.GTA.API.Contract;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;

    /// <summary>
    /// 打印、预览数据获取工具类
    /// 流程:获取打印数据——>构造打印数据——>执行回调函数
    /// </summary>
    internal abstract class Helper : IDisposable
    {
        /// <summary>
        /// Created in Start; Dispose dereferences it, so Dispose before Start throws.
        /// </summary>
        private BackgroundWorker _worker = null;
        /// <summary>
        /// The caller's action runs after every completion, success or failure, and only after
        /// Dispose.
        /// </summary>
        private readonly Action _callback = null;

        /// <summary>
        /// 回调函数
        /// </summary>
        protected abstract void Callback();
        /// <summary>
        /// 获取打印数据
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerable<PurchaseEntity> GetPrintDatas();
        /// <summary>
        /// 获取打印模板
        /// </summary>
        /// <returns></returns>
        protected abstract string GetTemplateString();

        public Helper(Action callback)
        {
            _callback = callback;
        }

        /// <summary>
        /// BackgroundWorker raises this on the context that started it, so Callback can create
        /// windows when Start was called from the UI thread.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null)
                {
                    // Rethrowing lets a DownloadFileException from DoWork reach its catch below;
                    // other types leave this method after the finally block.
                    throw e.Error;
                }

                try
                {
                    // Any exception from Callback is reported as a template error, and the
                    // original type is not shown.
                    Callback();
                }
                catch
                {
                    //模板错误
                    throw new JSON.GTA.Exceptions.ErrorReportTemplateException();
                }
            }
            catch (JSON.GTA.Exceptions.ErrorReportTemplateException ext)
            {
                MessageBoxHelper.ShowMessage(ext.Message);
            }
            catch (JSON.GTA.Exceptions.DownloadFileException ext)
            {
                MessageBoxHelper.ShowMessage(ext.Message);
            }
            finally
            {
                // Runs before the caller's action, so that action sees a disposed DataSource.
                Dispose();

                if (_callback != null)
                {
                    _callback();
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread, where PurchaseItem's blocking image waits happen.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            //获取打印数据
            DataSource = DataBuilder.GetPrintDatas(GetPrintDatas());
        }

        /// <summary>
        /// 打印模板
        /// </summary>
        public string TemplateString { get; private set; }

        protected void Start()
        {
            _worker = new System.ComponentModel.BackgroundWorker();

            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.worker_DoWork);
            _worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);

            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// 打印数据
        /// </summary>
        protected DataSet DataSource { get; private set; }

        /// <summary>
        /// Unsubscribes both handlers, then disposes the worker and the built DataSet.
        /// </summary>
        public void Dispose()
        {
            _worker.DoWork -= new DoWorkEventHandler(this.worker_DoWork);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this.worker_RunWorkerCompleted);
            _worker.Dispose();
            if (DataSource != null)
            {
                DataSource.Dispose();
            }
        }
    }
}
