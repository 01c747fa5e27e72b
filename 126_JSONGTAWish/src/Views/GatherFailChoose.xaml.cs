/*
 * Shows the URLs that failed during gathering and lets the user copy them or try them again. Retry
 * closes the window and hands the failed list back to the gather view model, together with its
 * failure callback.
 */
using JSON.GTA.ControlLibrary;
using JSON.GTA.Utilities;
using JSON.GTA.Wish.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace JSON.GTA.Wish.Views
{
    /// <summary>
    /// GatherFailChoose.xaml 的交互逻辑
    /// </summary>
    public partial class GatherFailChoose : BaseWindow
    {
        private readonly List<WishGatherViewModel.WishUri> Datas;

        private WishGatherViewModel _wishGatherViewModel;


        /// <summary>
        /// 采集失败窗口
        /// </summary>
        /// <param name="failUrls"></param>
        public GatherFailChoose(List<WishGatherViewModel.WishUri> failUrls, WishGatherViewModel wishGatherViewModel)
        {
            InitializeComponent();
            Datas = failUrls;
            _wishGatherViewModel = wishGatherViewModel;
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            // An empty list leaves the clipboard untouched; otherwise it gets one absolute URI per
            // line.
            if (Datas != null && Datas.Count != 0)
            {
                var urls = Datas.Select(p => p.AbsoluteUri).ToList();
                ClipboardUtility.SetText(string.Join(System.Environment.NewLine, urls));
            }
        }

        private void Again_Click(object sender, RoutedEventArgs e)
        {
            // The window is closed first, and the retry then runs through the view model's
            // Capture. ExcuteGatherFail is passed so that URLs failing again can be handled the
            // same way.
            DialogResult = false;
            _wishGatherViewModel.Capture(Datas.ToArray(), _wishGatherViewModel.ExcuteGatherFail);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
