/*
 * Lists four EU tax order kinds with values 1 to 4, and every other member is an alias of one of
 * these four. For example, Ioss == OUTC is true, and any alias can be stored or compared as its
 * base value.
 */
namespace JSON.GTA.Entity
{
    /// <summary>
    /// 订单的欧盟税务类型：决定物流订单使用的税号
    /// 1 普通订单，不用税号；2 IOSS订单，用订单的IOSS号；3、4 用店铺设置的欧盟税号
    /// </summary>
    public enum EUOrderType
    {
        GNC = 1,
        OUTC = 2,
        CNOverseasWarehouse = 3,
        EU = 4,

        // 各物流组件使用的名称
        Other = GNC,
        THIRD = GNC,
        Customer = GNC,
        NoTax = GNC,
        EurpopeCommonNoForm = GNC,
        CommonBuChuShui = GNC,
        F3 = GNC,
        IossNumOrder = OUTC,
        UK = OUTC,
        Ioss = OUTC,
        英国modssssssssssssssss消费税 = OUTC,
        PlatformIoss = OUTC,
        EuropeNotTransferVat = OUTC,
        IossToEcshipper = OUTC,
        A = OUTC,
        VatOrder = CNOverseasWarehouse,
        CN = CNOverseasWarehouse,
        Ddu = CNOverseasWarehouse,
        销售性质 = CNOverseasWarehouse,
        ShopIoss = CNOverseasWarehouse,
        EuropeForm = CNOverseasWarehouse,
        UkToEcshipper = CNOverseasWarehouse,
        B = CNOverseasWarehouse,
        Order = EU,
        UpsCN = EU,
        Dap = EU,
        赠品 = EU,
        ShopVat = EU,
        EuropeIossNoForm = EU,
        XiSihipper = EU,
        C = EU,
    }
}
