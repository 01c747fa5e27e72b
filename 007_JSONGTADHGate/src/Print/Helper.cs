using System;
using System.Data;
using System.ComponentModel;
using JSON.GTA.Caching;
using JSON.GTA.ControlLibrary;
using JSON.GTA.DHGate.BLL;
using JSON.GTA.DHGate.Entity;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;

namespace JSON.GTA.DHGate.Print
{
    /// <summary>
    /// Base helper class that send requests of downloading data and template
    /// </summary>
    internal abstract class Helper : IDisposable
    {
        /// <summary>
        /// The worker and callback live until RunWorkerCompleted, which disposes this helper and
        /// then calls the callback.
        /// </summary>
        private BackgroundWorker _worker;
        private Action _callback;

        /// <summary>
        /// Handle the results of print datas downloaded.
        /// </summary>
        protected abstract void Callback();
        /// <summary>
        /// Gets the print datas.
        /// </summary>
        /// <returns>A enumerate of orders.</returns>
        protected abstract System.Collections.Generic.IEnumerable<DHInvoice> GetPrintDatas();
        /// <summary>
        /// Gets the template string.
        /// </summary>
        /// <returns>The template string.</returns>
        protected abstract string GetTemplateString();

        /// <summary>
        /// Initializes a new instance of the <see cref="Helper"/> class.
        /// </summary>
        /// <param name="currentShop">The shop which invoice is current shipmenting.</param>
        /// <param name="callback">The callback.</param>
        /// <exception cref="System.ArgumentNullException">The parameter <paramref name="currentShop"/> is null. - currentShop</exception>
        public Helper(OnlineShop currentShop, Action callback, Action<string> setMessage = null)
        {
            if (currentShop == null)
            {
                // Checked before anything else, because OrderBLL.CreateInstance and the sender
                // address lookup both need the shop.
                throw new System.ArgumentNullException("currentShop");
            }

            this.SetMessage = setMessage;
            this.CurrentShop = currentShop;
            this.OrderBLL = OrderBLL.CreateInstance(currentShop);
            this._callback = callback;
        }

        public Action<string> SetMessage { get; private set; }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the worker control.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An exception from DoWork, such as a template download failure or a data build
                // error, is rethrown here so the catches below sort it.
                if (e.Error != null)
                {
                    throw e.Error;
                }

                try
                {
                    this.Callback();
                }
                catch
                {
                    // Every Callback failure, including report load, parameter and prepare errors,
                    // is shown as a template error.
                    throw new ErrorReportTemplateException();
                }
            }
            catch (ErrorReportTemplateException errorTemplateAnyway)
            {
                MessageBoxHelper.ShowMessage(errorTemplateAnyway.Message);
            }
            catch (DownloadFileException downloadFailAnyway)
            {
                MessageBoxHelper.ShowMessage(downloadFailAnyway.Message);
            }
            catch
            {
                // Errors other than the two shown types propagate, but only after finally has
                // disposed the helper and run the callback.
                throw;
            }
            finally
            {
                // Disposing before the callback means the caller sees a finished helper, and the
                // DataSet is released once the preview is shown.
                this.Dispose();
                if (this._callback != null)
                {
                    this._callback();
                }
            }
        }

        /// <summary>
        /// Handles the DoWork event of the worker control.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on the worker thread. The template is fetched first, so a download failure
            // skips the slower data build.
            this.TemplateString = this.GetTemplateString();
            this.DataSource = DataBuilder.GetPrintDatas(this.CurrentShop, this.GetPrintDatas(), this.SetMessage);
        }

        /// <summary>
        /// Gets the template string.
        /// </summary>
        /// <value>The template string.</value>
        public string TemplateString { get; private set; }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        protected void Start()
        {
            //初始化后台工作区，并执行工作
            this._worker = new BackgroundWorker();
            this._worker.DoWork += this.worker_DoWork;
            this._worker.RunWorkerCompleted += this.worker_RunWorkerCompleted;
            // RunWorkerCompleted is raised through the synchronization context current here. On
            // the UI thread, Callback can therefore open the preview window.
            this._worker.RunWorkerAsync();
        }

        /// <summary>
        /// 当前运行该程序的销售商店
        /// </summary>
        protected OnlineShop CurrentShop { get; private set; }

        /// <summary>
        /// Gets the data source.
        /// </summary>
        protected DataSet DataSource { get; private set; }

        protected OrderBLL OrderBLL { get; private set; }

        /// <summary>
        /// 初始化打印模板中【店铺】部分的参数
        /// </summary>
        protected void SetShopParameters(Action<string, object> setParameterValue)
        {
            // Uses the application-wide current shop, not CurrentShop, so the two can differ.
            setParameterValue("Shop", AppContext.CurrentShop.Nickname);
        }

        /// <summary>
        /// 初始化打印模板中【发件人信息】部分的参数
        /// </summary>
        protected void SetSenderParameters(Action<string, object> setParameterValue)
        {
            GTA.Entity.Addresser shopDefaultAddress = GTA.BLL.AddresserBLL.EnsureInstance().GetShopDefaultAddress(this.CurrentShop);
            if (shopDefaultAddress != null)
            {
                setParameterValue("Name", shopDefaultAddress.Name);
                setParameterValue("Country", shopDefaultAddress.Country);
                setParameterValue("Province", shopDefaultAddress.Province);
                setParameterValue("City", shopDefaultAddress.City);
                setParameterValue("Street", shopDefaultAddress.Street);
                setParameterValue("Address", shopDefaultAddress.Address);
                setParameterValue("Fax", shopDefaultAddress.Fax);
                setParameterValue("Mobile", shopDefaultAddress.Mobile);
                setParameterValue("Tel", shopDefaultAddress.Tel);
                setParameterValue("ZipCode", shopDefaultAddress.Zip);
            }
            else
            {
                setParameterValue("Name", string.Empty);
                setParameterValue("Address", string.Empty);
                setParameterValue("Fax", string.Empty);
                setParameterValue("Mobile", string.Empty);
                setParameterValue("Tel", string.Empty);
                setParameterValue("ZipCode", string.Empty);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Handlers are removed so the worker no longer references this instance.
            this._worker.DoWork -= this.worker_DoWork;
            this._worker.RunWorkerCompleted -= this.worker_RunWorkerCompleted;
            this._worker.Dispose();

            if (this.DataSource != null)
            {
                this.DataSource.Dispose();
            }
        }
        #endregion
    }
}
