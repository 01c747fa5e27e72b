/*
 * Payment state of an order, stored in a byte: unpaid, paid, closed, or awaiting seller
 * verification.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum MoneyState:byte
    {
        [Display(Name = "未付款")]
        NOT_PAY=0,
        [Display(Name = "付款成功")]
        PAY_SUCCESS = 1,
        [Display(Name = "支付关闭")]
        PAY_CLOSED = 2,
        [Display(Name = "卖家验款")]
        WAIT_SELLER_CHECK = 3, 
    }
}
