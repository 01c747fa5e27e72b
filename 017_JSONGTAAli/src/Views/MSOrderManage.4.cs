/*
 * Reports how an export ended by clearing the waiting flag, then showing either the error text or
 * a success message.
 */
#pragma warning disable 1591

namespace JSON.GTA.Ali.Views {
    
    
    public partial class MSOrderManage : System.Windows.Controls.Page {
        
        /// <summary>
        /// 导出完成
        /// </summary>
        /// <param name="result"></param>
        private void OnExportCompleted(JSON.GTA.Utilities.ThreadProxyCallbackResult result) {
            // Cleared before the error check, so the waiting state ends whether or not the export
            // failed.
            this._msOrderBLL.IsWaiting = false;
            if(result.HasError){
                JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage(result.Error.ToString());
                // Returning here keeps the success message from showing after an error.
                return;
            }
            JSON.GTA.ControlLibrary.MessageBoxHelper.ShowMessage("导出成功。");
        }
    }
}

#pragma warning restore 1591
