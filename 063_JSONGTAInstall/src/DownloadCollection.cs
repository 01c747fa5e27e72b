/*
 * Subscribes to each DownloadInfo's Downloaded event as the item is inserted, and raises Finish
 * when every item in the collection reports the Downloaded state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace JSON.GTA.Install
{
    /// <summary>
    /// 正在下载的更新包；全部下载完成时引发 Finish
    /// </summary>
    public class DownloadCollection : ObservableCollection<DownloadInfo>
    {
        public event EventHandler Finish;

        protected override void InsertItem(int index, DownloadInfo item)
        {
            base.InsertItem(index, item);
            item.Downloaded += Item_Downloaded;
        }

        private void Item_Downloaded(object sender, EventArgs e)
        {
            // Re-checked after every completion: with items A and B, A finishing raises nothing,
            // and B finishing raises Finish.
            if (this.All(t => t.State == DownloadState.Downloaded) && Finish != null)
                Finish(this, EventArgs.Empty);
        }
    }
}
