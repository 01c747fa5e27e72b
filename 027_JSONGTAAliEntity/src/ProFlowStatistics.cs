/*
 * Product traffic and sales metrics, each with a Chinese label and a GroupName of traffic,
 * transactions or visitor behaviour. Values sit in bands starting at 1, 51 and 101, which leaves
 * room inside a group; the byte backing caps values at 255.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum ProFlowStatistics:byte
    {
        #region Flow

        /// <summary>
        /// Traffic band, values 1 to 6. The region names Flow, Heyday and Intending only fold code
        /// in the editor; GroupName is what code can read.
        /// </summary>
        [Display(Name="搜索曝光量",GroupName="流量")]
         expCnt=1,

         [Display(Name="商品页浏览量",GroupName="流量")]
         totalPv=2,

         [Display(Name="搜索点击率",GroupName="流量")]
         srhClickRate=3,

         [Display(Name="商品页访客数",GroupName="流量")]
        cookieCnt=4,

         [Display(Name="老买家商品页访客数",GroupName="流量")]
        storeOldCookieCnt=5,

         /// <summary>
         /// Average stay time is labelled in seconds.
         /// </summary>
         [Display(Name="平均停留时长(秒)",GroupName="流量")]
         avgStayTime=6,

	#endregion

        #region Heyday
	/// <summary>
	/// The transactions band begins at 51 and covers order, payment, risk-control and refund
	/// figures.
	/// </summary>
	[Display(Name="下单订单数",GroupName="交易")]
     orderCnt = 51,

     [Display(Name="下单买家数",GroupName="交易")]
	 orderByrCnt=52,

     [Display(Name="浏览-下单转化率",GroupName="交易")]
	 vstCrtByrRate=53,

     [Display(Name="支付金额",GroupName="交易")]
	 payAmt=54,

     [Display(Name="老买家下单订单数",GroupName="交易")]
	 storeOldBuyerCrtCnt=55,

     [Display(Name="老买家下单买家数",GroupName="交易")]
	 storeOldOrderBuyerCnt=56,

     [Display(Name="老买家浏览-下单转化率",GroupName="交易")]
	 oldVstCrtByrRate=57,

     [Display(Name="老买家支付金额",GroupName="交易")]
	 storeOldBuyerPayamt=58,

     [Display(Name="支付订单数",GroupName="交易")]
	 payOrderCnt=59,

     [Display(Name="支付买家数",GroupName="交易")]
	 payByrCnt=60,

     [Display(Name="老买家支付订单数",GroupName="交易")]
	 storeOldBuyerPayCnt=61,

     [Display(Name="老买家支付买家数",GroupName="交易")]
	 storeOldBuyerCnt=62,

     [Display(Name="风控金额",GroupName="交易")]
	 riskAmt=63,

     [Display(Name="退款金额",GroupName="交易")]
	 refundAmt=64,
	#endregion

        #region Intending
        /// <summary>
        /// The visitor behaviour band begins at 101 and covers add-to-cart and favourites counts
        /// and buyer counts.
        /// </summary>
        [Display(Name="加购物车次数",GroupName="访客行为")]
        clickGwcCnt=101,

        [Display(Name="加购物车人数",GroupName="访客行为")]
        clickGwcByrCnt=102,

        [Display(Name="加收藏次数",GroupName="访客行为")]
        clickScjCnt=103,

        [Display(Name="加收藏夹人数",GroupName="访客行为")]
         clickScjByrCnt=104

	    #endregion
    }
   
}
