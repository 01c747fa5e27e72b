/*
 * Opens a batch-edit dialog for the selected products and, once the dialog is confirmed, queues a
 * background task that applies the chosen actions to each product in turn. Run checks
 * product-module access before and after the dialog. It then passes the dialog's products, action
 * items, publish flag and multilingual flag into a GTATask bound to Exec. Exec loads each product
 * through the shop's product BLL, runs EditAndSaveData on it, counts failures and reports progress
 * in the task title. Publishing may need a currency confirmation, and PublishCurrencyError always
 * shows that confirmation on the UI thread.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BLL;
using JSON.GTA.BLL;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using JSON.GTA.Exceptions;
using JSON.GTA.Ali.BatchEdit.Processor;
using System.Windows.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 批量编辑帮助类
    /// </summary>
    public class BatchEditHelper
    {
        #region 批量编辑产品

        /// <summary>
        /// 批量编辑
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="owner">窗体所有者</param>
        /// <param name="products">产品</param>
        /// <param name="selectOnlineImage">选择线上图片的方法封装委托</param>
        /// <param name="selectOperation">打开时选中的字段（标题），null 时选第一个</param>
        public void Run(OnlineShop currentShop, Window owner, AliProductItem[] products, Func<string> selectOnlineImage, string selectOperation)
        {
            // Checked before the dialog opens with the second argument false, and again after
            // confirmation with true; nothing is queued if either check fails.
            if (!VerifyHelper.Verify(Modules.Product, false, true))
            {
                return;
            }

            MainWindow window = new MainWindow(currentShop, products, selectOnlineImage, selectOperation);
            window.Owner = owner;
            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                if (!VerifyHelper.Verify(Modules.Product, true, true))
                {
                    return;
                }
                // The products, a copy of the action items and both flags are read from the window
                // at this point and become the task's arguments for Exec.
                TaskEngine.AddTask(new GTATask(lang.TaskTitle,
                    new Func<AliProductItem[], ActionItem[], OnlineShop, bool, bool, GTATask, bool>(Exec),
                    true, true, window.GetProducts(), window.ActionItems.ToArray(), currentShop, window.IsPublish, window.IsMultilin));
                MessageBoxHelper.ShowMessage(lang.StartSaveProductByTaskMessage);
            }
        }

        private bool Exec(AliProductItem[] products, ActionItem[] actionItems, OnlineShop currentShop, bool isPublish, bool isMultilin, GTATask task)
        {
            Ali.BLL.Product bllProduct =Ali.BLL.Product.EnsureInstance(currentShop);
            // PercentProgress goes up by one per product, so it counts processed products out of
            // Total rather than holding a percentage.
            task.Total = (uint)products.Count();
            task.PercentProgress = 0;

            int errorCount = 0;
            StringBuilder errorMessage = new StringBuilder();
            foreach (AliProductItem productInfo in products)
            {
                task.Message = string.Format(lang.TaskSaveProductMessageFormat, productInfo.Subject);
                try
                {
                    // A false return counts as a failure with no message. A
                    // SaveProductImagesErrorException is swallowed and counts as neither failure
                    // nor message. Any other exception adds its message and counts as a failure.
                    if (!EditAndSaveData(bllProduct, productInfo.ID, actionItems, isPublish, isMultilin))
                    {
                        errorCount++;
                    }
                }
                catch (SaveProductImagesErrorException)
                {
                }
                catch (Exception ex)
                {
                    errorMessage.AppendLine(ex.Message);
                    errorCount++;
                }
                task.PercentProgress += 1;
                // Successes are shown as processed minus failures: after 5 products with 2
                // failures the title shows 3 and 2.
                task.Title = string.Format(lang.TaskTitleFormat,
                    currentShop.Nickname, task.PercentProgress - errorCount, errorCount);
            }
            // Messages gathered across all products are shown together in one box after the loop,
            // not once per product.
            string error = errorMessage.ToString();
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
            }
            task.Message = lang.TaskFinishMessage;
            // Returns true whatever the failure count; per-product outcomes appear only in the
            // title and the message box.
            return true;
        }

        /// <summary>
        /// 发布时保存后随即发布（单语或多语，ProductLanguagesSelect 所选）
        /// </summary>
        internal static bool EditAndSaveData(Ali.BLL.Product productBll, int Id, ActionItem[] actionItems, bool isPublish, bool isMultilin)
        {
            // Actions run in array order on the same product object, so each action sees the
            // changes made by the ones before it.
            AliProduct product = productBll.GetLocalProductById(Id, false);
            foreach (ActionItem item in actionItems)
            {
                item.Process(product);
            }
            if (!productBll.EnsureLocalLatest(product))
                return false;
            // Without publishing, a successful local save counts as success; with publishing, the
            // result of Publish decides, and PublishCurrencyError is passed in for currency
            // mismatches.
            return !isPublish || productBll.Publish(product, PublishCurrencyError, isMultilin);
        }

        /// <summary>
        /// 币种不符时询问是否按换算后的价格继续发布（在界面线程上）
        /// </summary>
        private static bool PublishCurrencyError(string message, AliProduct product, Ali.BLL.Product bll)
        {
            // When called from the worker task, the method re-invokes itself through the
            // dispatcher so the dialog is created on the UI thread; the boxed result counts as
            // false unless it is exactly true.
            if (Application.Current.IsUIThread())
            {
                return new Views.ProductCurrencyConverter(message, product, bll).ShowDialog() == true;
            }
            return Application.Current.Dispatcher.Invoke(new Func<string, AliProduct, Ali.BLL.Product, bool>(PublishCurrencyError), message, product, bll) as bool? == true;
        }

        #endregion 批量编辑产品
    }
}
