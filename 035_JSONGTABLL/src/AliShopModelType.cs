using System;

namespace JSON.GTA.BLL
{
    /// <summary>
    /// 淘宝/天猫 处理模式
    /// </summary>
    public enum AliShopModelType
    {
        /// <summary>
        /// 未设置（读到时改为单店铺模式）
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// The stored values are 0, 1 and 2; Muilt takes 2 implicitly from following Single, so
        /// keep the order if values are persisted.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "单店铺(旧)")]
        OldOrder=0,
        /// <summary>
        /// 1
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "单店铺模式")]
        Single=1,
        /// <summary>
        /// 2
        /// </summary>
        [System.ComponentModel.DataAnnotations.Display(Name = "多店铺模式")]
        Muilt ,
        /// <summary>
        /// The order modes the main window offers (MainWindowViewModel.OrderModels).
        /// </summary>
        ScarlettOrder,
        DistributeOrder,
        /// <summary>
        /// The modes the system settings offer (SystemSetting's cbxShopModel).
        /// </summary>
        Ibox,
        OpenApp,
        /// <summary>
        /// The web mode: the order download works on the current shop only (017 MsHighSpeedDownloadOrder).
        /// </summary>
        Web,
    }
}
