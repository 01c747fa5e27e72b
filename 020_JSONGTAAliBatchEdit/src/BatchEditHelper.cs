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
        public void Run(ONLINE_SHOP currentShop, Window owner, AliProduct[] products, Func<string> selectOnlineImage)
        {
            // Verification runs once before the dialog opens and again, with the second argument
            // true, after the user confirms. A failure at either point returns without queuing a
            // task.
            if (!VerifyHelper.Verify(VerifyHelper.ProductBatchEditModuleId, false, true))
            {
                return;
            }

            MainWindow window = new MainWindow(currentShop, products, selectOnlineImage);
            window.Owner = owner;
            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                if (!VerifyHelper.Verify(VerifyHelper.ProductBatchEditModuleId, true, true))
                {
                    return;
                }
                // ToArray copies the action items, so the task works on the list as it was when
                // the dialog closed.
                TaskEngine.AddTask(new GTATask(lang.TaskTitle,
                    new Func<AliProduct[], ActionItem[], ONLINE_SHOP, GTATask, bool>(Exec),
                    true, true, window.GetProducts(), window.ActionItems.ToArray(), currentShop));
                // This message is shown right after queuing, before any product is saved.
                MessageBoxHelper.ShowMessage(lang.StartSaveProductByTaskMessage);
            }
        }

        /// <summary>
        /// PercentProgress counts processed products, not a percentage. With 10 products, after 3
        /// are done it is 3, and Total is 10.
        /// </summary>
        private bool Exec(AliProduct[] products, ActionItem[] actionItems, ONLINE_SHOP currentShop, GTATask task)
        {
            Ali.BLL.Product bllProduct =Ali.BLL.Product.EnsureInstance(currentShop);
            task.Total = (uint)products.Count();
            task.PercentProgress = 0;

            int errorCount = 0;
            StringBuilder errorMessage = new StringBuilder();
            foreach (AliProduct productInfo in products)
            {
                task.Message = string.Format(lang.TaskSaveProductMessageFormat, productInfo.Subject);
                try
                {
                    // A false result counts as an error but adds no message.
                    if (!EditAndSaveData(bllProduct, productInfo.ID, actionItems))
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
                // Successes are processed minus errors. After 3 products with 1 error, the title
                // shows 2 and 1.
                task.Title = string.Format(lang.TaskTitleFormat,
                    currentShop.SHOP_NAME, task.PercentProgress - errorCount, errorCount);
            }
            // All exception messages are shown together in one box at the end.
            string error = errorMessage.ToString();
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
            }
            task.Message = lang.TaskFinishMessage;
            // The method always returns true, whatever the error count.
            return true;
        }

        private bool EditAndSaveData(Ali.BLL.Product productBll, int Id, ActionItem[] actionItems)
        {
            // The product is reloaded from local storage by ID, so the edits apply to the stored
            // copy, not to the object passed in.
            AliProduct product = productBll.GetLocalProductById(Id, false);
            // Action items run in order, and each one sees the result of the previous one.
            foreach (ActionItem item in actionItems)
            {
                item.Process(product);
            }
            return productBll.EnsureLocalLatest(product, true, false, true, false);
        }

        #endregion 批量编辑产品
    }
}
