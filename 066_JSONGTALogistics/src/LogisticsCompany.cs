using System.ComponentModel.DataAnnotations;
namespace JSON.GTA.Logistics
{
    #region 物流公司
    /// <summary>
    /// 物流公司
    /// </summary>
    public enum LogisticsCompany
    {
        None = 0,
        /// <summary>
        /// 宝通达
        /// </summary>
        [Display(Name="宝通达")]
        Btd = 1,

        /// <summary>
        /// 扭门
        /// </summary>
        [Display(Name = "扭门")]
        Ems = 2,

        /// <summary>
        /// 俄速通
        /// </summary>
        [Display(Name = "俄速通")]
        Ralvivan = 3,

        /// <summary>
        /// 燕文
        /// </summary>
        [Display(Name="燕文")]
        Yanwen = 4,

        /// <summary>
        /// 华翰物流
        /// </summary>
        [Display(Name="华翰")]
        HHExp = 5,

        /// <summary>
        /// 威速易
        /// </summary>
        [Display(Name="威速易")]
        Fenlanor = 6,

        /// <summary>
        /// e邮宝
        /// </summary>
        [Display(Name="e邮宝")]
        ePacket = 7,

        /// <summary>
        /// 安迪
        /// </summary>
        [Display(Name = "安迪")]
        Andywl = 8,

        /// <summary>
        /// 快越达
        /// </summary>
        [Display(Name="快越达")]
        Amexpress = 10,

        /// <summary>
        /// 八达通（回邮系统客户）
        /// </summary>
        [Display(Name="八达通")]
        Kuaidi = 11,
        
        /// <summary>
        /// 4PX 递四方
        /// </summary>
        [Display(Name="4PX")]
        FourPX = 12,

        /// <summary>
        /// 飞特（北京 俄郡）
        /// </summary>
        [Display(Name = "飞特")]
        Flytexpress = 13,


        /// <summary>
        /// 顺丰-国际小包
        /// </summary>
        [Display(Name = "顺丰-国际小包")]
        SFexpress = 14,

        /// <summary>
        /// CNE中外运
        /// </summary>
        [Display(Name = "CNE")]
        Cnexps = 15,

        /// <summary>
        /// 趣物流
        /// </summary>
        [Display(Name = "趣物流")]
        Alsator = 16,

        /// <summary>
        /// E56
        /// </summary>
        [Display(Name = "E56")]
        E56 = 17,

        /// <summary>
        /// 顺丰版-国际小包
        /// </summary>
        [Display(Name = "顺丰")]
        SFHLExpress = 18,


        /// <summary>
        /// 鑫燕通
        /// </summary>
        [Display(Name = "鑫燕通")]
        XytPost = 19,

        /// <summary>
        /// 6LS
        /// </summary>
        [Display(Name = "6LS")]
        Valtenex = 20,

        /// <summary>
        /// 云途
        /// </summary>
        [Display(Name = "云途")]

        YunExpress = 21,

        /// <summary>
        /// 皇家物流
        /// </summary>
        [Display(Name = "皇家物流")]

        CalraNo = 22,

        /// <summary>
        /// 淼信
        /// </summary>
        [Display(Name = "淼信")]
        Mxe56 = 23,

        /// <summary>
        /// 万色网
        /// </summary>
        [Display(Name = "万色")]
        Zalroria=24,

        /// <summary>
        /// UBI
        /// </summary>
        [Display(Name = "UBI")]
        SmartParcel = 25,

        /// <summary>
        /// 安俊物流
        /// </summary>
        [Display(Name = "安俊物流")]
        Selberia = 26,

        /// <summary>
        /// 递五洲国际物流
        /// </summary>
        [Display(Name = "递五洲国际物流")]
        Dwz56 = 27,

        /// <summary>
        /// ESLINK国际物流
        /// </summary>
        [Display(Name = "ESLINK国际物流")]
        Toll = 28,

        /// <summary>
        /// 颐龙国际
        /// </summary>
        [Display(Name = "颐龙国际")]
        ylexp = 29,

        /// <summary>
        /// 顺丰重量
        /// </summary>
        [Display(Name = "顺丰重量")]
        SFExpressWeight = 30,

        /// <summary>
        /// 阿里电商物流
        /// </summary>
        [Display(Name = "阿里电商物流")]
        Al8856 = 31,

        /// <summary>
        /// 东莞邮局
        /// </summary>
        [Display(Name = "东莞邮局")]
        Ecshipper = 32,

        /// <summary>
        /// 艾帕奇
        /// </summary>
        [Display(Name = "艾帕奇")]
        Expresssns = 33,

        /// <summary>
        /// 新安迪
        /// </summary>
        [Display(Name = "ADA")]
        ADA = 34,

        /// <summary>
        /// 安俊物流（新）
        /// </summary>
        [Display(Name = "新安俊物流")]
        NewSelberia = 35,

        /// <summary>
        /// 颐龙国际（其它）
        /// </summary>
        [Display(Name = "颐龙国际-其它")]
        ylexpEUB = 36,

        /// <summary>
        /// 易德物流
        /// </summary>
        [Display(Name = "易德物流")]
        Qy6 = 37,

        /// <summary>
        /// 速马国际
        /// </summary>
        [Display(Name = "速马国际")]
        hjf1220hz = 38,

        /// <summary>
        /// 凯丰物流
        /// </summary>
        [Display(Name = "凯丰物流")]
        kfExpress = 39,

        /// <summary>
        /// 中鹏物流
        /// </summary>
        [Display(Name = "中鹏物流")]
        Globalimporter = 40,

        /// <summary>
        /// 诺誉国际
        /// </summary>
        [Display(Name = "诺誉国际")]
        Nysagawa = 41,

        /// <summary>
        /// 华戈国际-E邮宝
        /// </summary>
        [Display(Name = "华戈国际-E邮宝")]
        hjf1220hzEUB = 42,

        /// <summary>
        /// 均辉速递
        /// </summary>
        [Display(Name = "均辉速递")]
        Dordara = 43,

        /// <summary>
        /// 义乌联捷快递
        /// </summary>
        [Display(Name = "义乌联捷快递")]
        YiWuLianJie = 44,

        /// <summary>
        /// 俄通收
        /// </summary>
        [Display(Name = "俄通收")]
        EtsExpress = 45,

        /// <summary>
        /// 顺友物流
        /// </summary>
        [Display(Name = "顺友物流")]
        Sunyou = 46,

        /// <summary>
        /// 义乌忠进国际
        /// </summary>
        [Display(Name = "义乌忠进国际")]
        ywbb = 47,

        /// <summary>
        /// 诺誉国际-E邮宝
        /// </summary>
        [Display(Name = "诺誉国际-E邮宝")]
        NysagawaEUB = 48,

        /// <summary>
        /// 中环运国际
        /// </summary>
        [Display(Name = "中环运国际")]
        evlenor = 49,

        /// <summary>
        /// 中国邮政(信息类)
        /// </summary>
        [Display(Name = "中国邮政")]
        ChinaPostInformation = 50,

        /// <summary>
        /// 中国邮政(信息类)
        /// </summary>
        [Display(Name = "中国邮政")]
        ChinaPostInformation2 = 70,

        /// <summary>
        /// 琳龙物流
        /// </summary>
        [Display(Name = "琳龙物流")]
        Obreza = 51,

        /// <summary>
        /// 符音物流
        /// </summary>
        [Display(Name = "符音物流")]
        Fooing = 52,

        /// <summary>
        /// 出口易物流
        /// </summary>
        [Display(Name = "出口易物流")]
        ChuKou1 = 53,

        /// <summary>
        /// 852ex欧亚速运
        /// </summary>
        [Display(Name = "852ex欧亚速运")]
        JH852ex = 54,

        /// <summary>
        /// 百顺达
        /// </summary>
        [Display(Name = "百顺达")]
        GardeVia = 55,

        /// <summary>
        /// Wish邮
        /// </summary>
        [Display(Name = "Wish邮")]
        WishMail = 56,

        /// <summary>
        /// 川和国际
        /// </summary>
        [Display(Name = "川和国际")]
        LorvaTia = 57,

        /// <summary>
        /// 明高MOREGO物流公司
        /// </summary>
        [Display(Name = "明高MOREGO")]
        Morego = 58,

        /// <summary>
        /// 澳递尔国际物流(上海)有限公司
        /// </summary>
        [Display(Name = "澳递尔国际物流")]
        Ohqly = 59,

        /// <summary>
        /// 深圳市五和通物流供应链管理有限公司
        /// </summary>
        [Display(Name = "五和通")]
        Whtexpress = 60,

        /// <summary>
        /// 快系统
        /// </summary>
        [Display(Name = "快系统")]
        Etg56 = 61,

        /// <summary>
        /// 捷买送
        /// </summary>
        [Display(Name = "捷买送")]
        Szyys = 62,

        /// <summary>
        /// 浩远USPS
        /// </summary>
        [Display(Name = "浩远USPS")]
        HYExpress = 63,

        /// <summary>
        /// ADAEub
        /// </summary>
        [Display(Name = "ADAEub")]
        ADAEub = 64,
        
        /// <summary>
        /// 欧普斯
        /// </summary>
        [Display(Name = "欧普斯国际")]
        Opssz = 65,

        /// <summary>
        /// 三态
        /// </summary>
        [Display(Name = "三态")]
        SFC = 66,

        /// <summary>
        /// 埃森
        /// </summary>
        [Display(Name = "埃森国际")]
        AISENG = 67,

        /// <summary>
        /// 水浒国际
        /// </summary>
        [Display(Name = "水浒国际")]
        ShuiHu = 68,

        /// <summary>
        /// 安德
        /// </summary>
        [Display(Name = "安德物流")]
        Ennde = 69,

        /// <summary>
        /// 恒捷国际
        /// </summary>
        [Display(Name = "恒捷国际")]
        HengJie = 71,

        /// <summary>
        /// 亚欧快运
        /// </summary>
        [Display(Name = "亚欧快运")]
        TeaExpress = 72,

        /// <summary>
        /// 一键物流
        /// </summary>
        [Display(Name = "一键物流")]
        Veltarix = 88,

        /// <summary>
        /// 航晟供应链
        /// </summary>
        [Display(Name = "航晟供应链")]
        WYT = 89,

        /// <summary>
        /// 恒捷国际-其它 
        /// </summary>
        [Display(Name = "恒捷国际-其它")]
        HengJieEUB = 90,
        
        /// <summary>
        /// 柏华国际
        /// </summary>
        [Display(Name = "柏华国际")]
        Ssill = 91,

        /// <summary>
        /// 航德
        /// </summary>
        [Display(Name="航德物流")]
        HangDe = 92,

        /// <summary>
        /// 广州优兰达
        /// </summary>
        [Display(Name = "广州优兰达")]
        YLD = 93,

        /// <summary>
        /// J-NET捷网
        /// </summary>
        [Display(Name = "J-NET捷网")]
        JWEqt = 94,

        /// <summary>
        /// 俄快通
        /// </summary>
        [Display(Name = "俄快通")]
        EKT = 95,

        /// <summary>
        /// 联合运通
        /// </summary>
        [Display(Name = "联合运通")]
        LHYT = 96,

        /// <summary>
        /// 洲道国际速递
        /// </summary>
        [Display(Name = "洲道国际")]
        ZHOUDAO = 97,

        /// <summary>
        /// 全球一键达
        /// </summary>
        [Display(Name = "全球一键达")]
        GtaExpress = 98,

        /// <summary>
        /// 速卖通线上发货
        /// </summary>
        [Display(Name = "速卖通线上发货")]
        SmtOnlineDelivery = 99,

        /// <summary>
        /// 一三九国际物流
        /// </summary>
        [Display(Name = "一三九快递")]
        Express139 = 100,

        /// <summary>
        /// 义乌腾海物流
        /// </summary>
        [Display(Name = "义乌腾海物流")]
        YiwuTenghai = 101,

        /// <summary>
        /// 广州乔盛
        /// </summary>
        [Display(Name = "广州乔盛")]
        GuangzhouQiaoSheng = 102,

        /// <summary>
        /// 广州乔盛-其它
        /// </summary>
        [Display(Name = "广州乔盛-其它")]
        GuangzhouQiaoShengOther = 103,

        /// <summary>
        /// 乐递物流
        /// </summary>
        [Display(Name = "乐递物流")]
        Ledi = 104,

        /// <summary>
        /// 全球一键达
        /// </summary>
        [Display(Name = "全球一键达")]
        SoldaLio = 105,

        /// <summary>
        /// 运德物流
        /// </summary>
        [Display(Name = "运德物流")]
        WeDo = 106,

        /// <summary>
        /// 宁波旭日
        /// </summary>
        [Display(Name = "宁波旭日")]
        NingboXuri = 107,

        /// <summary>
        /// 俄罗斯快递CDEK
        /// </summary>
        [Display(Name = "俄罗斯快递CDEK")]
        CDEK = 108,

        /// <summary>
        /// 北北国际
        /// </summary>
        [Display(Name = "北北国际")]
        BeiBei = 109,

        /// <summary>
        /// 佰事达通
        /// </summary>
        [Display(Name = "佰事达通")]
        BaiShiDaTong = 110,

        /// <summary>
        /// 大飞国际CDEK俄罗斯快递
        /// </summary>
        [Display(Name = "大飞国际CDEK俄罗斯快递")]
        DafeiGuoji = 111,

        /// <summary>
        /// 速送达物流
        /// </summary>
        [Display(Name = "速送达物流")]
        Susongda = 112,

        /// <summary>
        /// 跨境易通(原金龙天运)
        /// </summary>
        [Display(Name = "跨境易通(原金龙天运)")]
        JinlongTianyun = 113,

        /// <summary>
        /// 4PX 海外仓
        /// </summary>
        [Display(Name = "4PX海外仓")]
        FourPXOverseas = 114,
        
        /// <summary>
        /// Meest专线国际物流
        /// </summary>
        [Display(Name = "Meest专线")]
        WukelanZhuanxian = 115,

        /// <summary>
        /// 旺集国际海外仓
        /// </summary>
        [Display(Name = "旺集国际海外仓")]
        WangJiOverseas = 116,

        /// <summary>
        /// 俄顺国际物流
        /// </summary>
        [Display(Name = "俄顺国际物流")]
        EShun = 117,

        /// <summary>
        /// 俄罗斯快递CDEK(钮门)
        /// </summary>
        [Display(Name = "俄罗斯快递CDEK(钮门)")]
        CDEKNiuMen = 118,

        /// <summary>
        /// 易起飞
        /// </summary>
        [Display(Name = "易起飞")]
        Yiqifei = 119,

        /// <summary>
        /// 福鑫国际
        /// </summary>
        [Display(Name = "福鑫国际")]
        FuXin = 120,

        /// <summary>
        /// 广州邮政
        /// </summary>
        [Display(Name = "广州邮政")]
        ChinaPostGuangzhou = 121,

        /// <summary>
        /// 华翰物流（新系统）
        /// </summary>
        [Display(Name = "华翰物流(新系统)")]
        HHExpNew = 122,

        /// <summary>
        /// 彧腾国际
        /// </summary>
        [Display(Name = "彧腾国际")]
        YuTeng = 123,

        /// <summary>
        /// 创宇货运
        /// </summary>
        [Display(Name = "创宇货运", Description = "http://www.cy-express.com/")]
        ChuangYu = 124,

        /// <summary>
        /// 阿玛国际-1068
        /// </summary>
        [Display(Name = "阿玛国际")]
        AmexpressInter = 125,

        /// <summary>
        /// 东擎速递
        /// </summary>
        [Display(Name = "东擎速递")]
        EcExpress = 126,

        /// <summary>
        /// 鸿盛达物流
        /// </summary>
        [Display(Name = "鸿盛达物流")]
        HongShengda = 127,

        /// <summary>
        /// 俄罗斯快递CDEK系统
        /// </summary>
        [Display(Name = "俄罗斯快递CDEK系统")]
        CDEKSystem = 128,

        /// <summary>
        /// 营口港荟物流
        /// </summary>
        [Display(Name = "营口港荟物流")]
        YKGH = 129,

        /// <summary>
        /// 七大洲国际
        /// </summary>
        [Display(Name = "七大洲国际")]
        QiDaZhou = 130,

        /// <summary>
        /// 新俄通收
        /// </summary>
        [Display(Name = "新俄通收")]
        EtsExpressNew = 131,

        /// <summary>
        /// 飞熊速递
        /// </summary>
        [Display(Name = "飞熊速递")]
        FeiXiongExpress = 132,

        /// <summary>
        /// 托尼斯国际(旧)
        /// </summary>
        [Display(Name = "托尼斯国际")]
        ToniSi = 133,

        /// <summary>
        /// 义乌邮政小包
        /// </summary>
        [Display(Name = "义乌邮局")]
        YiWuPost = 134,

        /// <summary>
        /// 前雨国际
        /// </summary>
        [Display(Name = "前雨国际")]
        QianYu = 135,

        /// <summary>
        /// 阿曼斯-COSEX
        /// </summary>
        [Display(Name = "阿曼斯-COSEX")]
        COSEX = 136,

        /// <summary>
        /// 全程动力物流
        /// </summary>
        [Display(Name = "全程动力")]
        Quancheng = 137,

        /// <summary>
        /// 捷优货代
        /// </summary>
        [Display(Name = "捷优货代")]
        JieYou = 138,

        /// <summary>
        /// 上海永合
        /// </summary>
        [Display(Name = "上海永合")]
        Yonghe = 139,

        /// <summary>
        /// 赋乐驿
        /// </summary>
        [Display(Name = "赋乐驿")]
        LaoLuo = 140,

        /// <summary>
        /// 嘉腾国际海外仓
        /// </summary>
        [Display(Name = "嘉腾国际")]
        JiaTeng = 141,

        /// <summary>
        /// 泰嘉物流
        /// </summary>
        [Display(Name = "泰嘉物流")]
        Taijia = 142,

        /// <summary>
        /// 中通ZTO
        /// </summary>
        [Display(Name = "中通ZTO")]
        ZTO = 143,

        /// <summary>
        /// 乐翔国际
        /// </summary>
        [Display(Name = "乐翔国际速递")]
        Lexiang = 144,

        /// <summary>
        /// 上海达毅快递
        /// </summary>
        [Display(Name = "上海达毅快递")]
        DayiExpress = 145,

        /// <summary>
        /// 捷邮国际物流
        /// </summary>
        [Display(Name = "捷邮国际物流")]
        JieyouExpress = 146,

        /// <summary>
        /// 义乌荣邦
        /// </summary>
        [Display(Name = "义乌荣邦")]
        YiwuRb = 147,

        /// <summary>
        /// 艾姆勒海外仓储
        /// </summary>
        [Display(Name = "艾姆勒海外仓储")]
        Imlb2c = 148,

        /// <summary>
        /// 网易速达
        /// </summary>
        [Display(Name = "网易速达")]
        Equick = 149,

        /// <summary>
        /// 优美宇通国际物流
        /// </summary>
        [Display(Name = "优美宇通国际物流")]
        Aly58 = 150,

        /// <summary>
        /// 天汇国际
        /// </summary>
        [Display(Name = "天汇国际")]
        Tianhui = 151,

        /// <summary>
        /// 星前物流
        /// </summary>
        [Display(Name = "星前物流")]
        Xingqian = 152,

        /// <summary>
        /// 宇华通物流
        /// </summary>
        [Display(Name = "宇华通物流")]
        Yuhuatong = 153,

        /// <summary>
        /// 万邦速达
        /// </summary>
        [Display(Name = "万邦速达")]
        OneWorld = 154,

        /// <summary>
        /// 长沙畅湘国际
        /// </summary>
        [Display(Name = "长沙畅湘国际")]
        Changxiang = 155,

        /// <summary>
        /// 万邑通海外仓
        /// </summary>
        [Display(Name = "万邑通海外仓")]
        Winit = 156,

        /// <summary>
        /// 云图海外仓
        /// </summary>
        [Display(Name = "云图海外仓")]
        YunTu = 157,

        /// <summary>
        /// 福鑫国际海外仓
        /// </summary>
        [Display(Name = "福鑫国际")]
        FuXin2 = 158,

        /// <summary>
        /// 顺丰海外仓
        /// </summary>
        [Display(Name = "顺丰海外仓")]
        SFHaiWai = 159,

        /// <summary>
        /// 万邑通物流
        /// </summary>
        [Display(Name = "万邑通物流")]
        WinitMinPacket = 160,

        /// <summary>
        /// 德邦物流
        /// </summary>
        [Display(Name = "德邦物流")]
        DBang = 161,

        /// <summary>
        /// 天府盛俄罗斯海外仓(新)
        /// </summary>
        [Display(Name = "天府盛俄罗斯海外仓(新)")]
        TFSheng = 162,

        /// <summary>
        /// 浙江雪球
        /// </summary>
        [Display(Name = "浙江雪球")]
        ZJXQ = 163,

        /// <summary>
        /// 港森国际
        /// </summary>
        [Display(Name = "港森国际")]
        GSGJ = 164,

        /// <summary>
        /// 顺联城国际
        /// </summary>
        [Display(Name = "顺联城国际")]
        ShuangXiang = 165,

        /// <summary>
        /// CDEK俄罗斯海外仓
        /// </summary>
        [Display(Name = "CDEK俄罗斯海外仓")]
        CDEKHaiWai = 166,

        /// <summary>
        /// 夏浦物流
        /// </summary>
        [Display(Name = "夏浦物流")]
        XiaPu = 167,

        /// <summary>
        /// 义乌思捷快递
        /// </summary>
        [Display(Name = "义乌思捷快递")]
        YWSJ = 168,

        /// <summary>
        /// 羿德国际
        /// </summary>
        [Display(Name = "羿德国际")]
        YDGJ = 169,

        /// <summary>
        /// 邮驿帮速递
        /// </summary>
        [Display(Name = "邮驿帮速递")]
        ADY = 170,

        /// <summary>
        /// 百仓云联物流(广州)
        /// </summary>
        [Display(Name = "百仓云联")]
        ZJBH = 171,

        /// <summary>
        /// 众兴物流
        /// </summary>
        [Display(Name = "众兴物流")]
        ZXWL = 172,

        /// <summary>
        /// 雄飞国际(华磊)
        /// </summary>
        [Display(Name = "雄飞国际(华磊)")]
        DafeiGuoji2 = 173,

        /// <summary>
        /// 远大物流(华磊)
        /// </summary>
        [Display(Name = "远大物流(华磊)")]
        YuanDa = 174,

        /// <summary>
        /// 永满溢物流
        /// </summary>
        [Display(Name = "永满溢物流")]
        YMY = 175,

        /// <summary>
        /// 恒捷宇通
        /// </summary>
        [Display(Name = "恒捷宇通")]
        HJYT = 176,

        /// <summary>
        /// 实速通海外仓
        /// </summary>
        [Display(Name = "实速通海外仓")]
        SSTong = 177,

        /// <summary>
        /// 菜鸟物流
        /// </summary>
        [Display(Name = "菜鸟物流")]
        CaiNiao = 178,

        /// <summary>
        /// eTotal
        /// </summary>
        [Display(Name = "eTotal")]
        TengFei = 179,

        /// <summary>
        /// 白桦树俄罗斯海外仓
        /// </summary>
        [Display(Name = "白桦树俄罗斯海外仓")]
        BaiHua = 180,

        /// <summary>
        /// 义乌17Post
        /// </summary>
        [Display(Name = "17Post")]
        YQPost = 181,

        /// <summary>
        /// 联和国际
        /// </summary>
        [Display(Name = "联和国际物流")]
        ShenMao = 182,

        /// <summary>
        /// 佳成国际
        /// </summary>
        [Display(Name = "佳成国际")]
        JiaCheng = 183,

        /// <summary>
        /// 顺远国际物流
        /// </summary>
        [Display(Name = "顺远国际物流")]
        ShunYuan = 184,
        
        /// <summary>
        /// 杭州金麦
        /// </summary>
        [Display(Name = "杭州金麦")]
        HZJM = 185,
        
        /// <summary>
        /// 传鸽物流
        /// </summary>
        [Display(Name = "传鸽物流")]
        CGe = 186,
                
        /// <summary>
        /// IML中俄快递
        /// </summary>
        [Display(Name = "IML中俄快递")]
        IMLPacket = 187,


        /// <summary>
        /// 万达速递
        /// </summary>
        [Display(Name = "万达速递")]
        WanDa = 188,

        /// <summary>
        /// 威速易海外仓
        /// </summary>
        [Display(Name = "威速易海外仓")]
        WSYOverseas = 189,

        /// <summary>
        /// 义乌北俄物流仓储
        /// </summary>
        [Display(Name = "北俄物流仓储")]
        BeiE = 190,

        /// <summary>
        /// 中俄快递cdek
        /// </summary>
        [Display(Name = "快亿通中俄快递-CDEK")]
        KYT = 191,

        /// <summary>
        /// 恒丰国际
        /// </summary>
        [Display(Name = "恒丰国际")]
        HengFeng = 192,

        /// <summary>
        /// 顺友物流(新)
        /// </summary>
        [Display(Name = "顺友物流(新)")]
        ShunYouNew = 193,

        /// <summary>
        /// 杭州诚邮国际
        /// </summary>
        [Display(Name = "杭州诚邮国际")]
        ChengYou = 194,

        /// <summary>
        /// HH电子商务有限公司
        /// </summary>
        [Display(Name = "HH电子商务有限公司")]
        HH = 195,

        /// <summary>
        /// 邮政海外仓
        /// </summary>
        [Display(Name = "中国邮政海外仓")]
        CPAMOverseas = 196,

        /// <summary>
        /// 恒捷宇通(华磊)
        /// </summary>
        [Display(Name = "恒捷宇通(华磊)")]
        HLHJYT = 197,

        /// <summary>
        /// YIGANERJING海外仓
        /// </summary>
        [Display(Name = "YIGANERJING海外仓")]
        YIGANERJING = 198,

        /// <summary>
        /// 速邮达
        /// </summary>
        [Display(Name = "速邮达")]
        SYD = 199,

        /// <summary>
        /// 邮捷达
        /// </summary>
        [Display(Name = "邮捷达国际")]
        JYN = 200,

        /// <summary>
        /// 永康运翔
        /// </summary>
        [Display(Name = "永康运翔速递")]
        YXSD = 201,

        /// <summary>
        /// 世海供应链物流
        /// </summary>
        [Display(Name = "世海供应链物流")]
        SHGYL = 202,

        /// <summary>
        /// E速宝
        /// </summary>
        [Display(Name = "E速宝")]
        ESB = 203,

        /// <summary>
        /// 畅达五洲科技
        /// </summary>
        [Display(Name = "畅达五洲科技有限公司")]
        CDWZ = 204,

        /// <summary>
        /// 申利物流
        /// </summary>
        [Display(Name = "申利物流")]
        ShenLi = 205,

        /// <summary>
        /// 邮行天下
        /// </summary>
        [Display(Name = "邮行天下")]
        Youxtx = 206,

        /// <summary>
        /// 挺好国际
        /// </summary>
        [Display(Name = "挺好国际")]
        QSGJ = 207,

        /// <summary>
        /// 上海安易捷国际
        /// </summary>
        [Display(Name = "上海安易捷国际")]
        SHAYJ = 208,

        /// <summary>
        /// 大周物流
        /// </summary>
        [Display(Name = "大周")]
        HZTK = 209,

        /// <summary>
        /// 辛通物流
        /// </summary>
        [Display(Name = "辛通物流")]
        XinTong = 210,

        /// <summary>
        /// 骏亚供应链
        /// </summary>
        [Display(Name = "骏亚供应链")]
        YJL = 211,

        /// <summary>
        /// 青石国际
        /// </summary>
        [Display(Name = "青石国际")]
        QShi = 212,

        /// <summary>
        /// 虞杰
        /// </summary>
        [Display(Name = "虞杰")]
        YJie = 213,

        /// <summary>
        /// 南风国际
        /// </summary>
        [Display(Name = "南风国际")]
        NFGJ = 214,

        /// <summary>
        /// 妥瞬国际
        /// </summary>
        [Display(Name = "妥瞬国际")]
        TSGJ = 215,

        /// <summary>
        /// 湖南跨境物流
        /// </summary>
        [Display(Name = "湖南跨境物流")]
        HNKJ = 216,

        /// <summary>
        /// 广州凡士达国际
        /// </summary>
        [Display(Name = "广州凡士达国际")]
        GZFSDGJ = 217,

        /// <summary>
        /// 亚翔国际
        /// </summary>
        [Display(Name = "亚翔国际")]
        YXGJ = 218,

        /// <summary>
        /// 顺丰标快特惠
        /// </summary>
        [Display(Name = "顺丰-标快特惠")]
        SFTHui = 219,

        /// <summary>
        /// 义达物流
        /// </summary>
        [Display(Name = "义达物流")]
        YDWL = 220,

        /// <summary>
        /// 广州满棠国际货运
        /// </summary>
        [Display(Name = "广州满棠国际货运")]
        ManTang = 221,

        /// <summary>
        /// J-NET捷网(海外仓)
        /// </summary>
        [Display(Name = "J-NET捷网(海外仓)")]
        JWEqtHWC = 222,

        /// <summary>
        /// 朗腾国际俄罗斯专线
        /// </summary>
        [Display(Name = "朗腾国际俄罗斯专线")]
        LTGJ = 223,

        /// <summary>
        /// 德升国际
        /// </summary>
        [Display(Name = "德升国际")]
        QingSGJ = 224,

        /// <summary>
        /// 义乌纵诚国际货运
        /// </summary>
        [Display(Name = "义乌纵诚国际货运")]
        YWZCGJHY = 225,

        /// <summary>
        /// 上海驰鸣国际速运
        /// </summary>
        [Display(Name = "上海驰鸣国际速运")]
        SHCMGJSY = 226,

        /// <summary>
        /// 中外运
        /// </summary>
        [Display(Name = "中外运")]
        ZWY = 227,

        /// <summary>
        /// 延锦国际
        /// </summary>
        [Display(Name = "延锦国际")]
        YJGJ = 228,

        /// <summary>
        /// 臻速国际
        /// </summary>
        [Display(Name = "臻速国际")]
        ZSGJ = 229,

        /// <summary>
        /// 亿仓
        /// </summary>
        [Display(Name = "亿仓")]
        YCang = 230,

        /// <summary>
        /// 通达俄罗斯海外仓
        /// </summary>
        [Display(Name = "通达俄罗斯海外仓")]
        TDELSHWC = 231,

        /// <summary>
        /// 驿递汇国际速递
        /// </summary>
        [Display(Name = "驿递汇国际速递")]
        YTH = 232,

        /// <summary>
        /// 佳邮供应链
        /// </summary>
        [Display(Name = "佳邮供应链")]
        JYou = 233,

        /// <summary>
        /// 国洋运通
        /// </summary>
        [Display(Name = "国洋运通")]
        GYYT = 234,

        /// <summary>
        /// 云邮速递
        /// </summary>
        [Display(Name = "云邮速递")]
        YYST = 235,

        /// <summary>
        /// 畅达永越埃及物流
        /// </summary>
        [Display(Name = "畅达永越")]
        XYGJ = 236,

        /// <summary>
        /// 金易捷
        /// </summary>
        [Display(Name = "金易捷")]
        JYJ = 237,

        /// <summary>
        /// 顺移国际
        /// </summary>
        [Display(Name = "顺移国际")]
        SYGJ = 238,

        /// <summary>
        /// 超光速
        /// </summary>
        [Display(Name = "超光速")]
        CGS = 239,

        /// <summary>
        /// 环世货运专线
        /// </summary>
        [Display(Name = "环世货运")]
        HSHY = 240,

        /// <summary>
        /// 贝加尔海外仓
        /// </summary>
        [Display(Name = "贝加尔海外仓")]
        HFHWC = 241,

        /// <summary>
        /// 顺丰-国际IBS
        /// </summary>
        [Display(Name = "顺丰-国际IBS")]
        SFHLExpressIBS = 242,

        /// <summary>
        /// 超光速海外仓
        /// </summary>
        [Display(Name = "超光速海外仓")]
        CGSGJWL = 243,

        /// <summary>
        /// 福鑫盛国际货代
        /// </summary>
        [Display(Name = "福鑫盛国际货代")]
        DMJHHFMY = 244,

        /// <summary>
        /// 加速运
        /// </summary>
        [Display(Name = "加速运")]
        JSY = 245,

        /// <summary>
        /// 天府盛小包
        /// </summary>
        [Display(Name = "天府盛小包")]
        TFSXB = 246,

        /// <summary>
        /// 天府盛(旧)
        /// </summary>
        [Display(Name = "天府盛(旧)")]
        TFSheng1 = 247,

        /// <summary>
        /// 速刻蜂
        /// </summary>
        [Display(Name = "速刻蜂")]
        SKF = 248,

        /// <summary>
        /// 维斯特诺物流
        /// </summary>
        [Display(Name = "维斯特诺物流（云仓）")]
        WST = 249,

        /// <summary>
        /// 兴拓物流
        /// </summary>
        [Display(Name = "兴拓物流")]
        XKGJ = 250,

        /// <summary>
        /// 斯德克国际物流
        /// </summary>
        [Display(Name = "斯德克国际物流")]
        SDKGJWL = 251,

        /// <summary>
        /// 老罗国际物流
        /// </summary>
        [Display(Name = "老罗国际物流")]
        LLGJWL = 252,

        /// <summary>
        /// 深圳市鼎博国际货运有限公司
        /// </summary>
        [Display(Name = "深圳鼎博cdek")]
        SZDBcdek = 253,

        /// <summary>
        /// eBay橙联
        /// </summary>
        [Display(Name = "Ebay橙联")]
        EbayCL = 254,

        /// <summary>
        /// 拓扑链国际物流
        /// </summary>
        [Display(Name = "拓扑链")]
        QFH=255,

        /// <summary>
        /// 出海全新系统
        /// </summary>
        [Display(Name = "4PX(新)")]
        FourPXNEW = 256,

        /// <summary>
        /// 四方海外仓全新系统
        /// </summary>
        [Display(Name = "4PX海外仓(新)")]
        FourPXOverseasNEW = 257,

        /// <summary>
        /// 俄航达国际
        /// </summary>
        [Display(Name = "俄航达")]
        EHDA=258,

        /// <summary>
        /// 恒易通
        /// </summary>
        [Display(Name = "恒易通")]
        HYT=260,

        /// <summary>
        /// 西班牙仓
        /// </summary>
        [Display(Name = "千象盒子西班牙仓")]
        QXHZ=261,

        /// <summary>
        /// 发去哪
        /// </summary>
        [Display(Name = "发去哪")]
        FQN=262,
        
        /// <summary>
        /// eBay交运
        /// </summary>
        [Display(Name = "Ebay橙联交运")]
        JIAOYUN=263,
        
        /// <summary>
        /// 易达全球 
        /// </summary>
        [Display(Name = "易达全球")]
        YDQQ = 264,

        /// <summary>
        /// IML中俄易仓
        /// </summary>
        [Display(Name = "IML中俄快递(易仓)")]
        IMLYC=265,


        /// <summary>
        /// 凯晟国际
        /// </summary>
        [Display(Name = "凯晟国际物流")]
        KCGJWL = 266,

        /// <summary>
        /// 启诚国际
        /// </summary>
        [Display(Name = "启诚国际")]
        QCGJ = 267,

        /// <summary>
        /// 中国邮政(系统公开)
        /// </summary>
        [Display(Name = "中国邮政(新)")]
        ChinaPostalNew = 268,

        /// <summary>
        /// 深圳雷翼国际物流
        /// </summary>
        [Display(Name = "深圳雷翼国际物流")]
        LYGJ = 269,

        /// <summary>
        /// 全一快递
        /// </summary>
        [Display(Name = "全一快递")]
        QYKD = 270,

        /// <summary>
        /// 世纪宏利
        /// </summary>
        [Display(Name = "世纪宏利")]
        SJHL = 271,

        /// <summary>
        /// 驿川巴西
        /// </summary>
        [Display(Name = "驿川巴西海外仓")]
        YCBXHWC = 272,

        /// <summary>
        /// 雷霆国际
        /// </summary>
        [Display(Name = "雷霆国际")]
        LLGJ = 273,

        /// <summary>
        /// GNS
        /// </summary>
        [Display(Name = "GNS")]
        STGJ = 274,

        /// <summary>
        /// 北京平达国际物流
        /// </summary>
        [Display(Name = "北京平达国际物流")]
        PDGJWL = 275,

        /// <summary>
        /// 急速快递
        /// </summary>
        [Display(Name = "急速快递")]
        JSKD = 276,

        /// <summary>
        /// 华亚运通
        /// </summary>
        [Display(Name = "华亚运通")]
        HYYT = 277,

        /// <summary>
        /// JSH嘉盛泓
        /// </summary>
        [Display(Name = "JSH嘉盛泓")]
        JSH = 278,

        /// <summary>
        /// 班雁国际物流
        /// </summary>
        [Display(Name = "斑头雁")]
        BTY = 279,

        /// <summary>
        /// 志腾物流
        /// </summary>
        [Display(Name = "志腾物流")]
        ZTGJ = 280,

        /// <summary>
        /// 斯德克
        /// </summary>
        [Display(Name = "斯德克")]
        LJYHC = 281,

        /// <summary>
        /// 亚联供应链
        /// </summary>
        [Display(Name = "ASIANUNION")]
        YLGJ = 282,

        /// <summary>
        /// 敦煌网广州仓
        /// </summary>
        [Display(Name = "敦煌网广州仓线下物流（乾和国际物流）")]
        QHGJ = 283,

        /// <summary>
        /// 飞鹰西班牙仓
        /// </summary>
        [Display(Name = "飞鹰西班牙仓")]
        FyXby = 284,

        /// <summary>
        /// 八方邮
        /// </summary>
        [Display(Name = "八方邮轻小件海外仓")]
        BFY = 285,

        /// <summary>
        /// 全邮物流
        /// </summary>
        [Display(Name = "全邮物流海外仓")]
        QYWL = 286,

        /// <summary>
        /// 联航国际
        /// </summary>
        [Display(Name = "联航国际")]
        LianHang = 287,

        /// <summary>
        /// 乐天速递
        /// </summary>
        [Display(Name = "乐天速递")]
        LTST = 288,

        /// <summary>
        /// 广州SHE
        /// </summary>
        [Display(Name = "广州SHE")]
        GZSS = 289,

        /// <summary>
        /// 拾诚国际
        /// </summary>
        [Display(Name = "拾诚国际")]
        SCGJ = 290,

        /// <summary>
        /// 通达国际
        /// </summary>
        [Display(Name = "通达国际")]
        TDGJ = 291,

        /// <summary>
        /// 雄九
        /// </summary>
        [Display(Name = "雄九")]
        XJWL = 292,

        /// <summary>
        /// 玖鼎通国际
        /// </summary>
        [Display(Name = "玖鼎通国际")]
        JDT = 293,

        /// <summary>
        /// DHL
        /// </summary>
        [Display(Name = "DHL ECOMMERCE")]
        DHL = 294,

        /// <summary>
        /// 纬狮物流
        /// </summary>
        [Display(Name = "纬狮物流")]
        WSWL = 295,

        /// <summary>
        /// 如易海外仓
        /// </summary>
        [Display(Name = "如易海外仓")]
        RYHWC = 296,

        /// <summary>
        /// 立派国际
        /// </summary>
        [Display(Name = "立派国际供应链")]
        LPGJ = 297,

        /// <summary>
        /// 京华达
        /// </summary>
        [Display(Name = "京华达")]
        JHD = 298,

        /// <summary>
        /// 广东欧亚兴
        /// </summary>
        [Display(Name = "广东欧亚兴")]
        OYX = 299,

        /// <summary>
        /// （绵阳）云港
        /// </summary>
        [Display(Name = "云港")]
        STQQCP = 300,

        /// <summary>
        /// 浙江金来国际物流
        /// </summary>
        [Display(Name = "浙江金来国际物流有限公司")]
        JLWL = 301,

        /// <summary>
        /// 恒巽国际
        /// </summary>
        [Display(Name = "恒巽国际物流")]
        HXGJ = 302,

        /// <summary>
        /// 贝加尔新仓
        /// </summary>
        [Display(Name = "贝加尔新仓")]
        BJE = 303,

        /// <summary>
        /// 享享达海外仓
        /// </summary>
        [Display(Name = "享享达")]
        XXD = 304,

        /// <summary>
        /// 凯尔凯乌克兰海外仓
        /// </summary>
        [Display(Name = "凯尔凯乌克兰海外仓")]
        KPK = 305,

        /// <summary>
        /// 浙江邮政
        /// </summary>
        [Display(Name = "浙江邮政")]
        ZZYZ = 306,

        /// <summary>
        /// 贝加尔海外仓正规系统
        /// </summary>
        [Display(Name = "贝加尔海外仓")]
        BJEHWC = 307,

        /// <summary>
        /// 谷仓
        /// </summary>
        [Display(Name = "谷仓海外仓")]
        GCHWC = 308,

        /// <summary>
        /// 永通物流海陆运
        /// </summary>
        [Display(Name = "莆田永通物流")]
        PTYT = 309,

        /// <summary>
        /// 极兔
        /// </summary>
        [Display(Name = "极兔国际")]
        JTGJ = 310,

        /// <summary>
        /// 广州安华国际
        /// </summary>
        [Display(Name = "广州安华国际")]
        AHGJ = 311,

        /// <summary>
        /// 华磊测试
        /// </summary>
        [Display(Name = "华磊测试")]
        HLCS = 312,

        // 物流组件(Factory)与各平台、各物流组件使用的物流公司
        ALSATOR,
        Aei,
        Aiem,
        AiyilueYMYT,
        AliWEHK,
        Alipay,
        AmazonYAnMing,
        AmeExpress,
        AnHonTaiMing,
        Arkmedia,
        AsendiaCn,
        Asiamap,
        Asupon,
        BFYWL,
        BJEMSE,
        BJEMSEUB,
        BJLP,
        BLGHK_I,
        BSDEXPRESS,
        BSWL,
        BTYEMS,
        BTaoThreeGlobal,
        BaoShunLogistics,
        Bdt,
        BeiDingdeng,
        BelvoTo,
        Bgn,
        Bsd,
        Btdair,
        CDPC,
        CDREETN,
        CHCZEXPords,
        CNE,
        CNEX,
        CNH,
        CNROCK,
        CPacket,
        CPacketSubmit,
        Cas,
        Cdek,
        China99,
        ChinaPost,
        Chinpost,
        ChuKou,
        CneXps,
        Cnpost,
        Commercial,
        CzsIceich,
        Czyt,
        DeepblueDebang,
        Dg56,
        DianXiong,
        Dmwl,
        DragonSky,
        Dstyr,
        DutchWebsterChange,
        Dwz56Hk,
        EPacket,
        ER,
        ETG,
        EUB,
        EUB_PUS,
        EVLENOR,
        EYOU,
        Ebaimail,
        EcShipper,
        Ecexpress,
        Ecs,
        EktYongjia,
        EktZhiliu,
        EktZhiliu56,
        Emmis,
        EmmisLkh,
        Emmsios,
        EmsHKGPost,
        Emslhj,
        Epdin,
        EtsLogistics,
        Evlenor,
        ExpresssnsCn,
        Eyoubao,
        FENBEVAN,
        FLYT,
        FastCN,
        FlyExpress,
        FourPx,
        FourPxGs,
        FourPxOverseasNEW,
        FourPxOverseasNEW29,
        FucangTky,
        GARDEVIA,
        GYYUNTONGEMS,
        Gdwl,
        Gjbsd,
        GlobalFastExpress,
        GlobalRoyal,
        Globtc,
        GoodLoop,
        Greentown,
        GuangzhouPost,
        HAIKUEMS,
        HJF1220,
        HKDHL,
        HXG,
        HYEXP,
        HbIceich,
        HhExpress,
        Hhex,
        Hhex2016,
        Hitek,
        Hjft,
        HkEslink88,
        Hrex,
        Hualei,
        HualeiFenlanor,
        Hualeis,
        Huiwin,
        Hytt,
        IEMS,
        Iceich,
        Idada,
        Itdex,
        Izi,
        JH852,
        JR56,
        JSBST,
        JSKDWLHZEMS,
        JYSD,
        JYWY,
        JhconceptHwsh,
        JiaChengWl,
        JiayouGYLSC,
        JiepaiMyle,
        Jjwl,
        Kcwl,
        Korestar,
        Kys,
        Kys2016,
        LC56,
        LJYH,
        Large,
        LcTky,
        LedXB,
        Lhre,
        LiangYaoHQC,
        LinChuEms,
        Lixu,
        Lp,
        Lqjms,
        Ludan,
        MXE56,
        MailChil,
        OMEC,
        OPS,
        OceanBridge,
        Oceanus,
        OhqlyHHEms,
        OhqlyYiweiEms,
        OnlineSend,
        PFCEXT,
        Prolog,
        PuJingHuiTong,
        QianShou,
        QingYangAoshi,
        QingYangBangLi,
        QingYangBeauty,
        QingYangBlack,
        QingYangBook,
        QingYangCSD,
        QingYangChengfeng,
        QingYangDey,
        QingYangEast,
        QingYangEasyLink,
        QingYangFXS,
        QingYangFangaoWL,
        QingYangFengxiangWL,
        QingYangGTI,
        QingYangGZFBZ,
        QingYangGreatest,
        QingYangGreng,
        QingYangGuju,
        QingYangHC,
        QingYangHe,
        QingYangHuaDian,
        QingYangHusonWL,
        QingYangJST,
        QingYangJYL,
        QingYangJYLogistictcs,
        QingYangJinYingYi,
        QingYangJingRui,
        QingYangJuJu,
        QingYangKuaisu,
        QingYangKyh,
        QingYangLMR,
        QingYangLingyun,
        QingYangMY,
        QingYangNZ,
        QingYangNZRYL,
        QingYangQQWL,
        QingYangQY5,
        QingYangQiyun,
        QingYangSDK,
        QingYangSJH,
        QingYangSJHL,
        QingYangSJWL,
        QingYangSL,
        QingYangSLWL,
        QingYangSZKY,
        QingYangShengaoCY,
        QingYangShengye,
        QingYangShenlong,
        QingYangShenlongWl,
        QingYangTAIJIN,
        QingYangTHQL,
        QingYangTT,
        QingYangTaishunkangda,
        QingYangTengRui,
        QingYangUnion,
        QingYangWLKJ,
        QingYangXR,
        QingYangXYSCM,
        QingYangYHGJWL,
        QingYangYLHJJ,
        QingYangYUXING,
        QingYangYinhe,
        QingYangYouTu,
        QingYangYuanTong,
        QingYangYuanda,
        QingYangYuexingEx,
        QingYangYusheng,
        QingYangZJCM,
        QingYangZJRB,
        QingYangZL,
        QingYangZLDZ,
        QingYangZhongKang,
        QingyangYinong,
        Qiyuan,
        QqpostEms,
        QtYanming,
        Qtzg,
        QysEms,
        Radar,
        Rapid,
        Rapid356,
        RedImport,
        RedLine,
        Ribon,
        RuibeiHcx,
        Runshor,
        Rushen,
        SDNingJian,
        SEMT,
        SF,
        SFCHouston,
        SFCShanwei,
        SFExpress,
        SFHHL,
        SFHHL_LMX,
        STAR,
        STDY,
        STGJWL,
        STQQ,
        SZGWDE,
        SZYYS,
        SZicelogistics,
        Saifeiwl,
        Seko,
        SelberiaExpress,
        Sgxd,
        Shengrun,
        Shengxianda,
        Shuangxiang,
        Sjky,
        Skypostal,
        SongSkFy,
        Songda,
        StandardExpress,
        Swe,
        Szanjhy,
        Tamall,
        TeaPost,
        TianmiaoSZ,
        Tintun,
        Tipl,
        Tmsd,
        Tmzx,
        Tongxinda,
        Tongxindabk,
        Topease,
        Transrush,
        Transsion,
        Ttkd,
        Tuoxinda,
        UDS,
        USG,
        USPS,
        VALTENEX,
        VELTARIX,
        WAPEX,
        WHT,
        WJOverSeas,
        WSTEMS,
        Wanbai,
        WinitQpost,
        XJEMSA,
        XNTD,
        XYAX,
        XiaoYaWL,
        Xinpinhui,
        XtPost,
        XuchangPost,
        XyLogistics,
        YANWEN,
        YDYHEMS,
        YLGJPXES,
        YLKD,
        YWZJ,
        YanWen,
        YangYanGJYYK,
        Ydbk,
        Ydyh,
        Yfhd,
        YiweiSZ,
        Ykgh2016,
        Ylexp,
        YongWang,
        Yqs,
        YuanCheng,
        Yunnex,
        Yw,
        YwaKys,
        YxExpress,
        YywEMS,
        ZGYZWLJC,
        ZHONGHUANYI,
        ZLYNorthSmail,
        ZLYSouthSmail,
        ZTE,
        ZZYZWH,
        ZalroRia,
        Zex,
        ZhenDaKt,
        Zhongchuang,
        Zhufu,
        Zhuoyue,
        Zity,
        Zyms,
        ZzhdgEms,
        ersan,
        ersanggo,
        其他,
        出口易专线,
        顺丰俄罗斯配置,

    }

    #endregion
}
