/*
 * Asks the user for tracking numbers, queries each one with the Cainiao tracker on a background
 * thread, and shows the result as one line per number in a message box.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using JSON.GTA.Utilities;
using JSON.Trackers;
using JSON.Trackers.Entity;

namespace JSON.GTA.ControlLibrary
{
    /// <summary>
    /// 自定义跟踪（各平台物流追踪窗口的“自定义跟踪”按钮）：录入运单号（InputTrackingNumber），在后台逐个查询轨迹（菜鸟），
    /// 查完后逐行显示单号、状态与最新轨迹。
    /// </summary>
    public static class TrackingLogistic
    {
        public static void Track(DependencyObject owner)
        {
            // The owner may be null, and then the input dialog has no owner window.
            var input = new InputTrackingNumber(7, "仅支持菜鸟追踪") { Owner = owner == null ? null : Window.GetWindow(owner) };
            // Nothing is queried when the dialog is cancelled or returns no numbers.
            if (input.ShowDialog() == true && input.TrackingNumbers != null && input.TrackingNumbers.Length > 0)
            {
                ThreadProxy.Execute(() => Query(input.TrackingNumbers), result =>
                {
                    MessageBoxHelper.ShowMessage(result.HasError ? result.Error.Message : (string)result.Result);
                });
            }
        }

        /// <summary>
        /// 逐个查询，每个单号一行：单号、状态（查询失败时为原因）、最新轨迹
        /// </summary>
        public static string Query(string[] trackingNumbers)
        {
            var tracker = new Tracker();
            var text = new StringBuilder();
            // Blank entries are skipped and the rest are trimmed, so " 123 " is queried and shown
            // as "123".
            foreach (string number in trackingNumbers.Where(n => !string.IsNullOrWhiteSpace(n)))
            {
                LogisticsResult result = tracker.Track(number.Trim(), LogisticsType.Cainiao);
                text.Append(number.Trim()).Append('\t')
                    .Append(result.Success ? (result.StatusDesc ?? result.Status.ToString()) : (result.Message ?? result.Status.ToString()));
                if (result.LatestEvent != null)
                {
                    text.Append('\t').Append(result.LatestEvent);
                }
                text.AppendLine();
            }
            return text.ToString();
        }
    }
}
