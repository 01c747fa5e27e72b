using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Ali.Entity
{

    	/// <summary>
    	/// 发货人
    	/// </summary>
    	public enum SendGoodsOperator : byte      
    	{
    		/// <summary>
    		/// 空
    		/// </summary>
    		[Display(Name = "-")]
    		Default = 0,

    		/// <summary>
    		/// 卖家
    		/// </summary>
    		[Display(Name = "卖家发货")]
    		SELLER_SEND_GOODS =1,

    		/// <summary>
    		/// 仓库
    		/// </summary>
    		[Display(Name = "仓库发货")]
    		WAREHOUSE_SEND_GOODS =2,

            /// <summary>
            /// 菜鸟海外仓
            /// </summary>
            [Display(Name = "菜鸟海外仓")]
            cainiaoInternationalWarehouse=3,
            /// <summary>
            /// 卖家发货，面单倒序打印
            /// </summary>
            [Display(Name = "卖家发货（倒序打印）")]
            AuthorizeInvertPrint = 4,
        }
}
