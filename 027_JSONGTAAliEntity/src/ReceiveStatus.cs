using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 妥投物流状态
    	/// </summary>
    	public enum ReceiveStatus : byte
        {
            /// <summary>
            /// 未妥投
            /// </summary>
            [Display(Name = "未妥投")]
            Default = 0,

            /// <summary>
            /// 妥投
            /// </summary>
            [Display(Name = "已经妥投")]
            Received = 1,

            /// <summary>
            /// 没有妥投
            /// </summary>
            [Display(Name = "没有妥投")]
            Not_received = 2,

            /// <summary>
            /// 疑似妥投
            /// </summary>
            [Display(Name = "疑似妥投")]
            Suspected_received = 3
        }
}
