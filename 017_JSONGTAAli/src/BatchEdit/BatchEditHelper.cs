using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.ControlLibrary;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Tasks;
using JSON.GTA.Utilities;

namespace JSON.GTA.Ali.BatchEdit
{
    /// <summary>
    /// 批量编辑帮助类：打开批量修改窗口，确定后在后台任务中逐个产品执行修改项并保存（选择发布时随后发布）
    /// </summary>
    public class BatchEditHelper
    {
        /// <summary>
        /// 批量编辑
        /// </summary>
        /// <param name="currentShop">当前店铺</param>
        /// <param name="owner">窗体所有者</param>
        /// <param name="products">所选产品</param>
        /// <param name="selectOnlineImage">选择线上图片的方法封装委托</param>
        /// <param name="selectOperation">打开时选中的字段（标题），null 时选第一个</param>
        public void Run(OnlineShop currentShop, Window owner, AliProductItem[] products, Func<string> selectOnlineImage, string selectOperation)
        {
            // Verified once before the window opens and again, counted, after it is confirmed.
            if (!VerifyHelper.Verify(Modules.Product, false, true))
            {
                return;
            }

            MainWindow window = new MainWindow(currentShop, products, selectOnlineImage, selectOperation);
            window.Owner = owner;
            if (window.ShowDialog() == true)
            {
                if (!VerifyHelper.Verify(Modules.Product, true, true))
                {
                    return;
                }
                TaskEngine.AddTask(new GTATask(lang.TaskTitle,
                    new Func<AliProductItem[], ActionItem[], OnlineShop, bool, bool, GTATask, bool>(Exec),
                    true, true, window.GetProducts(), window.ActionItems.ToArray(), currentShop, window.IsPublish, window.IsMultilin));
                MessageBoxHelper.ShowMessage(lang.StartSaveProductByTaskMessage);
            }
        }

        /// <summary>
        /// PercentProgress counts processed products; the title shows successes and failures.
        /// </summary>
        private bool Exec(AliProductItem[] products, ActionItem[] actionItems, OnlineShop currentShop, bool isPublish, bool isMultilin, GTATask task)
        {
            Ali.BLL.Product bllProduct = Ali.BLL.Product.EnsureInstance(currentShop);
            task.Total = (uint)products.Length;
            task.PercentProgress = 0;

            int errorCount = 0;
            StringBuilder errorMessage = new StringBuilder();
            foreach (AliProductItem productInfo in products)
            {
                task.Message = string.Format(lang.TaskSaveProductMessageFormat, productInfo.Subject);
                try
                {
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
                task.Title = string.Format(lang.TaskTitleFormat,
                    currentShop.Nickname, task.PercentProgress - errorCount, errorCount);
            }
            string error = errorMessage.ToString();
            if (!string.IsNullOrWhiteSpace(error))
            {
                MessageBoxHelper.ShowMessage(error);
            }
            task.Message = lang.TaskFinishMessage;
            return true;
        }

        /// <summary>
        /// 从本地读出产品，依次执行修改项（后一项看到前一项的结果）并保存；发布时保存后发布
        /// </summary>
        internal static bool EditAndSaveData(Ali.BLL.Product productBll, int id, ActionItem[] actionItems, bool isPublish, bool isMultilin)
        {
            AliProduct product = productBll.GetLocalProductById(id, false);
            foreach (ActionItem item in actionItems)
            {
                item.Process(product);
            }
            if (!productBll.EnsureLocalLatest(product))
                return false;
            return !isPublish || productBll.Publish(product, PublishCurrencyError, isMultilin);
        }

        /// <summary>
        /// 币种不符时询问是否按换算后的价格继续发布（在界面线程上）
        /// </summary>
        private static bool PublishCurrencyError(string message, AliProduct product, Ali.BLL.Product bll)
        {
            if (Application.Current.IsUIThread())
            {
                return new Views.ProductCurrencyConverter(message, product, bll).ShowDialog() == true;
            }
            return Application.Current.Dispatcher.Invoke(new Func<string, AliProduct, Ali.BLL.Product, bool>(PublishCurrencyError), message, product, bll) as bool? == true;
        }
    }
}
