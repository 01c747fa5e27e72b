/*
 * Defines the package a label is printed for, and the label printing of LogisticsBLL. Print
 * fetches the labels from the platform one by one, reporting progress through PrintWaitMessage,
 * then joins them into one PDF under PrintFolder. NewPrint records every package as failed without
 * fetching anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JSON.GTA;
using JSON.GTA.Entity;
using JSON.GTA.Exceptions;
using JSON.GTA.Logistics;

namespace JSON.GTA.LogisticsNew.BLL
{
    /// <summary>
    /// 要打印面单的一个包裹（021 的 PrintManagerModel）
    /// </summary>
    public interface IPrintModel
    {
        string PackageId { get; }

        OnlineShop Shop { get; }

        /// <summary>
        /// 面单号（没有时为运单号）
        /// </summary>
        string PrintNo { get; }
    }

    public partial class LogisticsBLL
    {
        /// <summary>
        /// 打印过程的提示（订单页的等待文字）
        /// </summary>
        public Action<string> PrintWaitMessage { get; set; }

        /// <summary>
        /// Defaults to a subfolder of the user's temp folder. The setter accepts any path, and
        /// Print creates the folder when it is missing.
        /// </summary>
        private string _printFolder = Path.Combine(Path.GetTempPath(), "GtaLabels");

        /// <summary>
        /// 合并后的面单文件放在这里
        /// </summary>
        public string PrintFolder
        {
            get { return _printFolder; }
            set { _printFolder = value; }
        }

        /// <summary>
        /// 速卖通线上物流包裹的面单：逐个向平台取（按面单号），按包裹的顺序合并为一个 PDF 文件，返回它的路径
        /// （一个也没取到时为空）；取不到的包裹在 failures 中（包裹号 → 原因）。
        /// </summary>
        public string Print(IEnumerable<IPrintModel> models, out Dictionary<string, string> failures)
        {
            failures = new Dictionary<string, string>();
            var list = (models ?? new IPrintModel[0]).ToList();
            var labels = new List<byte[]>();
            for (int i = 0; i < list.Count; i++)
            {
                IPrintModel model = list[i];
                OnPrintWaitMessage(string.Format("正在获取面单，请稍后...{0}/{1}", i + 1, list.Count));
                try
                {
                    // Only an ApiException is recorded as a failure, and the loop goes on to the
                    // next package; any other exception ends Print. A repeated PackageId keeps the
                    // last message.
                    labels.Add(_logisticsApi.GetPrintInfos(model.Shop, new[] { model.PrintNo }));
                }
                catch (ApiException ex)
                {
                    failures[model.PackageId] = ex.Message;
                }
            }
            // With no label fetched, no file is made. For example, 3 packages with 1 failure still
            // give a file of the 2 fetched labels, in package order.
            if (labels.Count == 0)
                return null;
            OnPrintWaitMessage("正在合并面单，请稍后...");
            Directory.CreateDirectory(PrintFolder);
            // The file is named after the local time down to milliseconds, so calls made in
            // different milliseconds write different files.
            string file = Path.Combine(PrintFolder, DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".pdf");
            LogisticsClientHelper.JointBytes(labels, file);
            return file;
        }

        /// <summary>
        /// 第三方物流商（物流 SDK 的物流公司）包裹的面单：本程序不带这些物流商的接口组件，每个包裹都记为失败
        /// （包裹号 → 组件未找到），不生成文件。
        /// </summary>
        public string NewPrint(IEnumerable<IPrintModel> models, Willv.Logistics.Sdk.Enums.LogisticsCompanyEnum company, out Dictionary<string, string> failures, int labelId, int shippingLabelId)
        {
            failures = new Dictionary<string, string>();
            string message = string.Format("未找到物流商“{0}”的接口组件", company.GetDescription());
            foreach (IPrintModel model in models ?? new IPrintModel[0])
                failures[model.PackageId] = message;
            return null;
        }

        private void OnPrintWaitMessage(string message)
        {
            // Copying the delegate first makes the null check and the call use the same handler.
            var handler = PrintWaitMessage;
            if (handler != null)
                handler(message);
        }
    }
}
