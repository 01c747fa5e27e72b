/*
 * Runs report data preparation on a BackgroundWorker and then hands the result to a subclass when
 * the work completes. Start wires up DoWork and RunWorkerCompleted. DoWork asks the subclass for
 * the template text and the invoices, and builds DataSource through DataBuilder. On completion the
 * handler calls the subclass's Callback, shows template and download errors as messages, disposes
 * the worker and DataSource, and then runs the caller's callback. Subclasses also get helpers that
 * push shop and sender values into named report parameters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Wish.BLL;
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.Print
{
    /// <summary>
    /// Subclasses supply the template, the invoices and the completion step, and must call Start
    /// once after construction, because Dispose relies on the worker Start creates.
    /// </summary>
    internal abstract class Helper : IDisposable
    {
        private BackgroundWorker _worker;
        private Action _callback;

        protected abstract void Callback();

        protected abstract IEnumerable<WishInvoice> GetPrintDatas();


        protected abstract string GetTemplateString();

        /// <summary>
        /// A null shop is rejected before any state is set. OrderBLL is created here for that shop
        /// and kept for subclasses. setMessage may be null and is passed unchanged to DataBuilder.
        /// </summary>
        public Helper(OnlineShop currentShop, Action callback, Action<string> setMessage = null)
        {
            if (currentShop == null)
            {
                throw new ArgumentNullException("currentShop");
            }

            this.SetMessage = setMessage;
            this.CurrentShop = currentShop;
            this.OrderBLL = OrderBLL.CreateInstance(currentShop);
            _callback = callback;
        }

        public Action<string> SetMessage { get; private set; }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // An exception thrown inside worker_DoWork arrives here through e.Error and is
                // rethrown so the catch blocks below can sort it.
                if (e.Error != null)
                {
                    throw e.Error;
                }

                try
                {
                    Callback();
                }
                catch
                {
                    // Any failure inside the subclass's Callback is replaced by
                    // ErrorReportTemplateException, so it ends up as a message box rather than
                    // propagating.
                    throw new ErrorReportTemplateException();
                }
            }
            catch (ErrorReportTemplateException ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            catch (DownloadFileException ex)
            {
                MessageBoxHelper.ShowMessage(ex.Message);
            }
            catch
            {
                // Exceptions other than the two reported types propagate out of this handler, but
                // only after the finally block has run.
                throw;
            }
            finally
            {
                // Dispose runs before the caller's callback, so the worker and DataSource are
                // already released when _callback runs. Subclasses must finish all use of
                // DataSource inside Callback.
                this.Dispose();
                if (_callback != null)
                    _callback.Invoke();
            }
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs on a worker thread, so the abstract getters and DataBuilder execute away
            // from the thread that called Start. Their results are read back only in the completed
            // handler.
            TemplateString = GetTemplateString();
            DataSource = DataBuilder.GetPrintDatas(CurrentShop, GetPrintDatas(), SetMessage);
        }

        public string TemplateString { get; private set; }

        protected void Start()
        {
            _worker = new BackgroundWorker();
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            // RunWorkerAsync returns at once, and the rest of the flow continues in the two
            // handlers.
            _worker.RunWorkerAsync();
        }

        protected OnlineShop CurrentShop { get; private set; }

        protected DataSet DataSource { get; private set; }

        protected OrderBLL OrderBLL { get; private set; }

        protected void SetShopParameters(Action<string, object> setParameterValue)
        {
            setParameterValue("Shop", AppContext.CurrentShop.Nickname);
        }

        protected void SetSenderParameters(Action<string, object> setParameterValue)
        {
            // If the shop has no default address, only six keys are cleared. Country, Province,
            // City and Street are not set in that case.
            Addresser address = AddresserBLL.EnsureInstance().GetShopDefaultAddress(CurrentShop);
            if (address != null)
            {
                setParameterValue("Name", address.Name);
                setParameterValue("Country", address.Country);
                setParameterValue("Province", address.Province);
                setParameterValue("City", address.City);
                setParameterValue("Street", address.Street);
                setParameterValue("Address", address.Address);
                setParameterValue("Fax", address.Fax);
                setParameterValue("Mobile", address.Mobile);
                setParameterValue("Tel", address.Tel);
                setParameterValue("ZipCode", address.Zip);
            }
            else
            {
                setParameterValue("Name", String.Empty);
                setParameterValue("Address", String.Empty);
                setParameterValue("Fax", String.Empty);
                setParameterValue("Mobile", String.Empty);
                setParameterValue("Tel", String.Empty);
                setParameterValue("ZipCode", String.Empty);
            }
        }

        public void Dispose()
        {
            // Requires Start to have run, because _worker is dereferenced without a check.
            // DataSource is disposed only if the background work built it.
            _worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            _worker.Dispose();
            if (this.DataSource != null)
            {
                this.DataSource.Dispose();
            }
        }
    }
}
