/*
 * Creates and tracks warehouse orders whose shipping the platform handles. It asks the platform
 * for its domestic courier companies to build submit settings, and it offers a fixed list of
 * warehouse channels. It submits an order by checking the postcode, hand-building JSON for the
 * declared products and addresses, and posting them with the courier held in the submit settings.
 * It looks up an order's international logistics id by trade order number. Platform errors are
 * re-thrown as AliApiException tagged with the API method name, while account fields, account
 * checks and printing throw NotSupportedException.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Exceptions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace JSON.GTA.Logistics
{
    /// <summary>
    /// 平台代发物流方案
    /// </summary>
    class SmtOnlineDeliveryLogisticsBLL : LogisticsBLL
    {
        /// <summary>
        /// Default settings with an empty courier list. CreateSubmitParameters replaces this only
        /// when the courier query reports success; otherwise the field keeps whatever value it
        /// already had.
        /// </summary>
        private SmtOnlineDeliverySubmitParameter _smtOnlineDeliverySubmitParameter = new SmtOnlineDeliverySubmitParameter(new List<CnExpress>());

        /// <summary>
        /// Throws on every read, so this logistics type exposes no account fields; HasAccount below
        /// also returns false.
        /// </summary>
        public override LogisticsClientAccountFields ClientAccountFields
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Throws for any account passed in; there is no account check for this logistics type.
        /// </summary>
        protected override bool VeyifyAccount(LogisticsClientAccount account)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns plain base print parameters with no extra settings, although Print itself
        /// throws.
        /// </summary>
        public override PrintParameterBase CreatePrintParameters()
        {
            return new PrintParameterBase();
        }

        /// <summary>
        /// Builds submit settings by querying the platform for domestic courier companies. A
        /// response counts as success if either its "success" or its "isSuccess" flag is true. If
        /// neither is true, the method still returns a parameter object that wraps the still-empty
        /// list created here, and the field is left unchanged.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters()
        {
            List<CnExpress> cnExpress = new List<CnExpress>();
            SmtOnlineDeliverySubmitParameter smtOnlineDeliverySubmitParameter = new SmtOnlineDeliverySubmitParameter(cnExpress);

            //CnExpress (国内快递)
            string method = "api.qureyWlbDomesticLogisticsCompany";
            try
            {
                // No query parameters are sent and 3 is passed as the last helper argument. The
                // text is parsed with Json.NET and cast with "as", so only a JSON object is used
                // as the response.
                JObject qureyWlbDomesticLogisticsCompanyResult = JsonConvert.DeserializeObject(ApiHelper.DownloadString(AppContext.CurrentShop, method, null, 3)) as JObject;
                if (qureyWlbDomesticLogisticsCompanyResult.Value<bool>("success") || qureyWlbDomesticLogisticsCompanyResult.Value<bool>("isSuccess"))
                {
                    // The "result" token is turned back into text and parsed again as a JArray.
                    // This works when "result" holds an array directly and also when it holds a
                    // string that contains array text.
                    foreach (JToken logisticsCompany in JsonConvert.DeserializeObject<JArray>(qureyWlbDomesticLogisticsCompanyResult["result"].ToString()))
                    {
                        // A missing "name" leaves the name as an empty string rather than null.
                        string companyName = "";
                        if (logisticsCompany["name"] != null)
                        {
                            companyName = logisticsCompany["name"].ToString();
                        }

                        // A missing "companyId" stays 0. A present value is parsed with
                        // long.Parse, so "123" gives 123, but a non-numeric value throws
                        // FormatException. That exception is not caught here and ends the whole
                        // call.
                        long companyId = 0;
                        if (logisticsCompany["companyId"] != null)
                        {
                            companyId = long.Parse(logisticsCompany["companyId"].ToString());
                        }

                        // A missing "companyCode" leaves an empty string.
                        string companyCode = "";
                        if (logisticsCompany["companyCode"] != null)
                        {
                            companyCode = logisticsCompany["companyCode"].ToString();
                        }

                        // Each response entry becomes one CnExpress, in response order, with no
                        // check for duplicates.
                        CnExpress c = new CnExpress(companyId, companyName, companyCode);
                        cnExpress.Add(c);
                    }

                    // Rebuilt around the same list object that was just filled, so the returned
                    // settings list every company read above.
                    smtOnlineDeliverySubmitParameter = new SmtOnlineDeliverySubmitParameter(cnExpress);

                    // The field gets the same instance that is returned, and only on success.
                    _smtOnlineDeliverySubmitParameter = smtOnlineDeliverySubmitParameter;
                }
            }
            catch (AliApiException ex)
            {
                // Only AliApiException is caught. It is re-thrown with this API method name so the
                // error shows which call failed; other exceptions pass through unchanged.
                string errorMessage = ex.ErrorMessage;
                throw new AliApiException(method, ex.ErrorCode, errorMessage);
            }

            // Holds either the filled courier list or, after a failure flag, the empty one.
            return smtOnlineDeliverySubmitParameter;
        }
        /// <summary>
        /// Rebuilds the settings from the JSON text given using Json.NET; no courier query happens
        /// on this path.
        /// </summary>
        public override SubmitParameterBase CreateSubmitParameters(string jsonStr)
        {
            return JsonConvert.DeserializeObject<SmtOnlineDeliverySubmitParameter>(jsonStr);
        }

        /// <summary>
        /// Returns a fixed catalogue with no network request. A new array is built on every call,
        /// in the order written. Each entry gets a bracketed label, a code and an address string.
        /// </summary>
        public override LogisticsChannel[] GetChannels()
        {

            return new LogisticsChannel[]{
				new LogisticsChannel("[东莞]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXDG","广东省东莞市南城区宏图路69号精英名都D30-D31号铺"),
				new LogisticsChannel("[佛山]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXFS","佛山市南海区桂城南平西路B625"),
				new LogisticsChannel("[福州]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXFZ","福州市仓山区盖山投资区高台路7号"),
				new LogisticsChannel("[广州]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXGZ","广州市白云区鹤龙一路（皮博诚后面）18号凯升大夏B栋1楼"),
				new LogisticsChannel("[青岛]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXQD","青岛市李沧区黑龙江中路398号中艺1688创意产业园D2座105-108"),
				new LogisticsChannel("[泉州]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXQZ","泉州市丰泽区泉秀路金帝花园之董埭路29-30号"),
				new LogisticsChannel("[深圳]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXSS","广东省深圳市宝安区深圳国际机场机场四道国内航空货站201-221 四方邮局"),
				new LogisticsChannel("[汕头]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXST","汕头市龙湖区春泽庄中区信基明珠豪庭2栋楼下104B"),
				new LogisticsChannel("[香港]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXXG","香港九龍觀塘海濱道167-169號地下"),
				new LogisticsChannel("[厦门]AliExpress 无忧物流-标准","CAINIAO_STANDARD_FPXXM","厦门市湖里区湖里大道2号哈曼尼广场第二座第一层"),
				new LogisticsChannel("[北京]AliExpress 无忧物流-标准","CAINIAO_STANDARD_YANWENBJ","北京市朝阳区万红路5号蓝涛中心A101（库房操作A区）"),
				new LogisticsChannel("[杭州]AliExpress 无忧物流-标准","CAINIAO_STANDARD_YANWENHZ","杭州市 滨江区 工业园区 茂源大厦 聚园路12号5号楼105室"),
				new LogisticsChannel("[宁波]AliExpress 无忧物流-标准","CAINIAO_STANDARD_YANWENNB","宁波市泰安中路456号盈升大厦1楼东侧"),
				new LogisticsChannel("[上海]AliExpress 无忧物流-标准","CAINIAO_STANDARD_YANWENSH","上海市闸北区平陆路397弄1号-燕文物流（靠近永和路）"),
				new LogisticsChannel("[义乌]AliExpress 无忧物流-标准","CAINIAO_STANDARD_YANWENYW","义乌市凯吉路208号5号楼1楼"),
				new LogisticsChannel("[保定]中国邮政挂号小包","CPAM_BG","保定市七一东路民营科技园恒升路188号邮区中心局"),
				new LogisticsChannel("[成都]中国邮政挂号小包","CPAM_CD","四川省成都市火车东客站西广场中铁快运斜对面"),
				new LogisticsChannel("[重庆]中国邮政挂号小包","CPAM_CQ","重庆市南岸区大石桥16号"),
				new LogisticsChannel("[长沙]中国邮政挂号小包","CPAM_CS","湖南省长沙星沙开发区开元东路长沙邮政中心局国际邮件处理中心"),
				new LogisticsChannel("[佛山]中国邮政挂号小包","CPAM_FS","广东省佛山市禅城区江湾一路27号4楼"),
				new LogisticsChannel("[合肥]中国邮政挂号小包","CPAM_HF","安徽省合肥市庐阳区阜阳北路与耀远路交口中辰创富产业园F栋合肥邮政跨境电商运营中心"),
				new LogisticsChannel("[葫芦岛]中国邮政挂号小包","CPAM_HLD","辽宁省葫芦岛市兴城市温泉街道川北路22甲-1E"),
				new LogisticsChannel("[泉州]中国邮政挂号小包","CPAM_JJ","泉州市晋江市灵源邮政局后面包件局"),
				new LogisticsChannel("[江门]中国邮政挂号小包","CPAM_JM","广东省江门市蓬江区白沙大道西31号包裹业务局国际小包处理中心"),
				new LogisticsChannel("[昆明]中国邮政挂号小包","CPAM_KM","云南省昆明市官渡区站前路355号"),
				new LogisticsChannel("[龙岩]中国邮政挂号小包","CPAM_LY","福建省龙岩市新罗区莲庄路2号邮政大楼1楼处理中心"),
				new LogisticsChannel("[南昌]中国邮政挂号小包","CPAM_NC","江西省南昌市西湖区洛阳路70号南昌市邮政分公司包裹快递局国际业务中心"),
				new LogisticsChannel("[苏州]中国邮政挂号小包","CPAM_NN","南宁市兴宁区苏州路4号商投中心"),
				new LogisticsChannel("[南通]中国邮政挂号小包","CPAM_NT","江苏省南通市港闸区城港路68号邮区中心局仓储区4楼"),
				new LogisticsChannel("[莆田]中国邮政挂号小包","CPAM_PT","福建省莆田市城厢区莆阳东路736号天溢嘉园2号楼1层（小包处理中心）"),
				new LogisticsChannel("[青岛]中国邮政挂号小包","CPAM_QD","青岛市辽阳东路3号邮政包裹局（进入大门左拐到头右拐，车间的西北角斜坡处）"),
				new LogisticsChannel("[泉州]中国邮政挂号小包","CPAM_QZ","福建省泉州市泉州出口加工区6号楼泉州跨境电商物流仓储中心"),
				new LogisticsChannel("[泉州]中国邮政挂号小包","CPAM_SS","福建省泉州市石狮市金盛花园酒店旁"),
				new LogisticsChannel("[汕头]中国邮政挂号小包","CPAM_ST","广东省汕头市金环路50号邮区中心局"),
				new LogisticsChannel("[苏州]中国邮政挂号小包","CPAM_SZ1","江苏省苏州市姑苏区虎池路8号(中国邮政集团公司苏州分公司包件业务局)"),
				new LogisticsChannel("[天津]中国邮政挂号小包","CPAM_TJ","天津市东丽区津北公路699号天津邮区中心局院内"),
				new LogisticsChannel("[泰州]中国邮政挂号小包","CPAM_TZ","江苏省泰州市梅兰西路9号标准厂房A区6号楼"),
				new LogisticsChannel("[武汉]中国邮政挂号小包","CPAM_WH","湖北省武汉市江汉区汉口火车站邮政东院国际小包处理车间"),
				new LogisticsChannel("[威海]中国邮政挂号小包","CPAM_WH1","山东省威海市高区丹东路82号"),
				new LogisticsChannel("[北京]中国邮政挂号小包","CPAM_WLB_CPAMBJ","北京市东城区站前街1号"),
				new LogisticsChannel("[东莞]中国邮政挂号小包","CPAM_WLB_CPAMDG","广东省东莞市东城区下桥水果街邮件处理中心2楼"),
				new LogisticsChannel("[福州]中国邮政挂号小包","CPAM_WLB_CPAMFZ","福州市晋安区新店镇新店直街137号新慧嘉苑1号楼店面（邮政仓储中心）"),
				new LogisticsChannel("[广州]中国邮政挂号小包","CPAM_WLB_CPAMGZ","广州市越秀区站南路4-6号广州流花邮政大院3号楼3楼小包运营中心"),
				new LogisticsChannel("[杭州]中国邮政挂号小包","CPAM_WLB_CPAMHZ","杭州市下城区长城街22号中国跨境贸易电子商务产业园"),
				new LogisticsChannel("[金华]中国邮政挂号小包","CPAM_WLB_CPAMJH","浙江省金华市金港大道西2011号"),
				new LogisticsChannel("[宁波]中国邮政挂号小包","CPAM_WLB_CPAMNB","宁波市江北区长兴路158号丰华企业，邮政电商园区，北楼一楼"),
				new LogisticsChannel("[南京]中国邮政挂号小包","CPAM_WLB_CPAMNJ","江苏省南京市玄武区龙蟠路121号国际小包收寄中心五楼"),
				new LogisticsChannel("[上海]中国邮政挂号小包","CPAM_WLB_CPAMSH","上海市徐汇区百色路1218号办公楼1层仓库"),
				new LogisticsChannel("[深圳]中国邮政挂号小包","CPAM_WLB_CPAMSZ","广东省深圳市福田区福强路金地工业区129栋1楼"),
				new LogisticsChannel("[义乌]中国邮政挂号小包","CPAM_WLB_CPAMYW","浙江省义乌市后宅街道新火车站旁邮政邮件处理中心二楼"),
				new LogisticsChannel("[无锡]中国邮政挂号小包","CPAM_WX","江苏省无锡市崇安区兴源北路819号"),
				new LogisticsChannel("[温州]中国邮政挂号小包","CPAM_WZ","浙江省温州市火车站旁邮政邮件处理中心3楼"),
				new LogisticsChannel("[许昌]中国邮政挂号小包","CPAM_XC","许昌市北环路宏伟纸业院内许昌邮政邮件处理中心"),
				new LogisticsChannel("[厦门]中国邮政挂号小包","CPAM_XM","福建省厦门市思明区仙岳路458号松柏邮政大楼3楼（建行楼梯上）"),
				new LogisticsChannel("[烟台]中国邮政挂号小包","CPAM_YT","山东省烟台市芝罘区环海路1号烟台市邮政公司"),
				new LogisticsChannel("[中山]中国邮政挂号小包","CPAM_ZS","广东省中山市西区富华道35号邮政大楼2楼邮件处理中心"),
				new LogisticsChannel("[漳州]中国邮政挂号小包","CPAM_ZZ","福建省漳州市蓝田开发区景檀路30号"),
				new LogisticsChannel("[郑州]中国邮政挂号小包","CPAM_ZZ1","河南省郑州市管城区商都路与贾陈街北500米邮件处理中心二楼"),
				new LogisticsChannel("[保定]中国邮政平常小包+","CPOSPP_BG","保定市七一东路民营科技园恒升路188号邮区中心局"),
				new LogisticsChannel("[成都]中国邮政平常小包+","CPOSPP_CD","四川省成都市火车东客站西广场中铁快运斜对面"),
				new LogisticsChannel("[重庆]中国邮政平常小包+","CPOSPP_CQ","重庆市南岸区大石桥16号"),
				new LogisticsChannel("[长沙]中国邮政平常小包+","CPOSPP_CS","湖南省长沙星沙开发区开元东路长沙邮政中心局国际邮件处理中心"),
				new LogisticsChannel("[佛山]中国邮政平常小包+","CPOSPP_FS","广东省佛山市禅城区江湾一路27号4楼"),
				new LogisticsChannel("[合肥]中国邮政平常小包+","CPOSPP_HF","安徽省合肥市庐阳区阜阳北路与耀远路交口中辰创富产业园F栋合肥邮政跨境电商运营中心"),
				new LogisticsChannel("[葫芦岛]中国邮政平常小包+","CPOSPP_HLD","辽宁省葫芦岛市兴城市温泉街道川北路22甲-1E"),
				new LogisticsChannel("[泉州]中国邮政平常小包+","CPOSPP_JJ","泉州市晋江市灵源邮政局后面包件局"),
				new LogisticsChannel("[江门]中国邮政平常小包+","CPOSPP_JM","广东省江门市蓬江区白沙大道西31号包裹业务局国际小包处理中心"),
				new LogisticsChannel("[昆明]中国邮政平常小包+","CPOSPP_KM","云南省昆明市官渡区站前路355号"),
				new LogisticsChannel("[龙岩]中国邮政平常小包+","CPOSPP_LY","福建省龙岩市新罗区莲庄路2号邮政大楼1楼处理中心"),
				new LogisticsChannel("[南昌]中国邮政平常小包+","CPOSPP_NC","江西省南昌市西湖区洛阳路70号南昌市邮政分公司包裹快递局国际业务中心"),
				new LogisticsChannel("[苏州]中国邮政平常小包+","CPOSPP_NN","南宁市兴宁区苏州路4号商投中心"),
				new LogisticsChannel("[南通]中国邮政平常小包+","CPOSPP_NT","江苏省南通市港闸区城港路68号邮区中心局仓储区4楼"),
				new LogisticsChannel("[莆田]中国邮政平常小包+","CPOSPP_PT","福建省莆田市城厢区莆阳东路736号天溢嘉园2号楼1层（小包处理中心）"),
				new LogisticsChannel("[青岛]中国邮政平常小包+","CPOSPP_QD","青岛市辽阳东路3号邮政包裹局（进入大门左拐到头右拐，车间的西北角斜坡处）"),
				new LogisticsChannel("[泉州]中国邮政平常小包+","CPOSPP_QZ","福建省泉州市泉州出口加工区6号楼泉州跨境电商物流仓储中心"),
				new LogisticsChannel("[泉州]中国邮政平常小包+","CPOSPP_SS","福建省泉州市石狮市金盛花园酒店旁"),
				new LogisticsChannel("[汕头]中国邮政平常小包+","CPOSPP_ST","广东省汕头市金环路50号邮区中心局"),
				new LogisticsChannel("[天津]中国邮政平常小包+","CPOSPP_TJ","天津市东丽区津北公路699号天津邮区中心局院内"),
				new LogisticsChannel("[泰州]中国邮政平常小包+","CPOSPP_TZ","江苏省泰州市梅兰西路9号标准厂房A区6号楼"),
				new LogisticsChannel("[武汉]中国邮政平常小包+","CPOSPP_WH","湖北省武汉市江汉区汉口火车站邮政东院国际小包处理车间"),
				new LogisticsChannel("[威海]中国邮政平常小包+","CPOSPP_WH1","山东省威海市高区丹东路82号"),
				new LogisticsChannel("[无锡]中国邮政平常小包+","CPOSPP_WX","江苏省无锡市崇安区兴源北路819号"),
				new LogisticsChannel("[许昌]中国邮政平常小包+","CPOSPP_XC","许昌市北环路宏伟纸业院内许昌邮政邮件处理中心"),
				new LogisticsChannel("[烟台]中国邮政平常小包+","CPOSPP_YT","山东省烟台市芝罘区环海路1号烟台市邮政公司"),
				new LogisticsChannel("[中山]中国邮政平常小包+","CPOSPP_ZS","广东省中山市西区富华道35号邮政大楼2楼邮件处理中心"),
				new LogisticsChannel("[漳州]中国邮政平常小包+","CPOSPP_ZZ","福建省漳州市蓝田开发区景檀路30号"),
				new LogisticsChannel("[郑州]中国邮政平常小包+","CPOSPP_ZZ1","河南省郑州市管城区商都路与贾陈街北500米邮件处理中心二楼"),
				new LogisticsChannel("[北京]中俄航空 Ralvivan","HRB_WLB_RUSTONBJ","北京市朝阳区万红路5号蓝涛中心A101（库房操作A区）"),
				new LogisticsChannel("[杭州]中俄航空 Ralvivan","HRB_WLB_RUSTONHZ","杭州市 滨江区 工业园区 茂源大厦 聚园路12号5号楼105室"),
				new LogisticsChannel("[宁波]中俄航空 Ralvivan","HRB_WLB_RUSTONNB","宁波市泰安中路456号盈升大厦1楼东侧"),
				new LogisticsChannel("[深圳]中俄航空 Ralvivan","HRB_WLB_RUSTONSZ","深圳市宝安区西乡街道水库路111号星宏科技园D栋一层"),
				new LogisticsChannel("[温州]中俄航空 Ralvivan","HRB_WLB_RUSTONWZ","温州市鹿城区炬光园工业区炬光园西路25号"),
				new LogisticsChannel("[义乌]中俄航空 Ralvivan","HRB_WLB_RUSTONYW","义乌市凯吉路208号5号楼1楼"),
				new LogisticsChannel("[广州]中俄航空 Ralvivan","HRB_WLB_ZTOGZ","广州市白云区江夏北二路3号（云商易城）B116-B122"),
				new LogisticsChannel("[上海]中俄航空 Ralvivan","HRB_WLB_ZTOSH","上海市闸北区平陆路397弄1号-燕文物流（靠近永和路）"),
				new LogisticsChannel("[北京]速优宝芬邮挂号小包","ITELLA_WLB_YANWENBJ_ITELLA","北京市朝阳区万红路5号蓝涛中心A101（库房操作A区）"),
				new LogisticsChannel("[北京]速优宝芬邮经济小包","ITELLA_WLB_YANWENBJ_ITELLA_PY","北京市朝阳区万红路5号蓝涛中心北京燕文物流库房操作A区"),
				new LogisticsChannel("[北京]中俄快递-SPSR","ITELLA_WLB_YANWENBJ_SPSR_CN","北京市朝阳区万红路5号蓝涛中心A101（库房操作A区）"),
				new LogisticsChannel("[广州]速优宝芬邮挂号小包","ITELLA_WLB_YANWENGZ_ITELLA","广州市白云区江夏北二路3号（云商易城）B116-B122"),
				new LogisticsChannel("[广州]速优宝芬邮经济小包","ITELLA_WLB_YANWENGZ_ITELLA_PY","广州市白云区江夏北二路3号（云商易城）B116-B122"),
				new LogisticsChannel("[广州]中俄快递-SPSR","ITELLA_WLB_YANWENGZ_SPSR_CN","广州市白云区江夏北二路3号（云商易城）B116-B122"),
				new LogisticsChannel("[杭州]速优宝芬邮挂号小包","ITELLA_WLB_YANWENHZ_ITELLA","杭州市 滨江区 工业园区 茂源大厦 聚园路12号5号楼105室"),
				new LogisticsChannel("[杭州]速优宝芬邮经济小包","ITELLA_WLB_YANWENHZ_ITELLA_PY","杭州市 滨江区 工业园区 茂源大厦 聚园路12号5号楼105室"),
				new LogisticsChannel("[杭州]中俄快递-SPSR","ITELLA_WLB_YANWENHZ_SPSR_CN","杭州市 滨江区 工业园区 茂源大厦 聚园路12号5号楼105室"),
				new LogisticsChannel("[宁波]速优宝芬邮挂号小包","ITELLA_WLB_YANWENNB_ITELLA","宁波市泰安中路456号盈升大厦1楼东侧"),
				new LogisticsChannel("[宁波]速优宝芬邮经济小包","ITELLA_WLB_YANWENNB_ITELLA_PY","宁波市泰安中路456号盈升大厦1楼东侧"),
				new LogisticsChannel("[宁波]中俄快递-SPSR","ITELLA_WLB_YANWENNB_SPSR_CN","宁波市泰安中路456号盈升大厦1楼东侧"),
				new LogisticsChannel("[上海]速优宝芬邮挂号小包","ITELLA_WLB_YANWENSH_ITELLA","上海市闸北区平陆路397弄1号-燕文物流（靠近永和路）"),
				new LogisticsChannel("[上海]速优宝芬邮经济小包","ITELLA_WLB_YANWENSH_ITELLA_PY","上海市闸北区平陆路397弄1号-燕文物流（靠近永和路）"),
				new LogisticsChannel("[上海]中俄快递-SPSR","ITELLA_WLB_YANWENSH_SPSR_CN","上海市闸北区平陆路397弄1号-燕文物流（靠近永和路）"),
				new LogisticsChannel("[深圳]速优宝芬邮挂号小包","ITELLA_WLB_YANWENSZ_ITELLA","深圳市宝安区西乡街道水库路111号星宏科技园D栋一层"),
				new LogisticsChannel("[深圳]速优宝芬邮经济小包","ITELLA_WLB_YANWENSZ_ITELLA_PY","深圳市宝安区西乡街道水库路111号星宏科技园D栋一层"),
				new LogisticsChannel("[深圳]中俄快递-SPSR","ITELLA_WLB_YANWENSZ_SPSR_CN","深圳市宝安区西乡街道水库路111号星宏科技园D栋一层"),
				new LogisticsChannel("[温州]速优宝芬邮挂号小包","ITELLA_WLB_YANWENWZ_ITELLA","温州市鹿城区炬光园工业区炬光园西路25号"),
				new LogisticsChannel("[温州]速优宝芬邮经济小包","ITELLA_WLB_YANWENWZ_ITELLA_PY","温州市鹿城区炬光园工业区炬光园西路25号"),
				new LogisticsChannel("[温州]中俄快递-SPSR","ITELLA_WLB_YANWENWZ_SPSR_CN","温州市鹿城区炬光园工业区炬光园西路25号"),
				new LogisticsChannel("[义乌]速优宝芬邮挂号小包","ITELLA_WLB_YANWENYW_ITELLA","义乌市凯吉路208号5号楼1楼"),
				new LogisticsChannel("[义乌]速优宝芬邮经济小包","ITELLA_WLB_YANWENYW_ITELLA_PY","义乌市凯吉路208号5号楼1楼"),
				new LogisticsChannel("[义乌]中俄快递-SPSR","ITELLA_WLB_YANWENYW_SPSR_CN","义乌市凯吉路208号5号楼1楼"),
				new LogisticsChannel("[东莞]4PX新邮经济小包","SGP_OMP_FPXDG","广东省东莞市南城区宏图路69号精英名都D30-D31号铺"),
				new LogisticsChannel("[佛山]4PX新邮经济小包","SGP_OMP_FPXFS","佛山市南海区桂城南平西路B625"),
				new LogisticsChannel("[福州]4PX新邮经济小包","SGP_OMP_FPXFZ","福州市仓山区盖山投资区高台路7号"),
				new LogisticsChannel("[广州]4PX新邮经济小包","SGP_OMP_FPXGZ","广州市白云区鹤龙一路（皮博诚后面）18号凯升大夏B栋1楼"),
				new LogisticsChannel("[青岛]4PX新邮经济小包","SGP_OMP_FPXQD","青岛市李沧区黑龙江中路398号中艺1688创意产业园D2座105-108"),
				new LogisticsChannel("[泉州]4PX新邮经济小包","SGP_OMP_FPXQZ","泉州市丰泽区泉秀路金帝花园之董埭路29-30号"),
				new LogisticsChannel("[汕头]4PX新邮经济小包","SGP_OMP_FPXST","汕头市龙湖区洋南街57号"),
				new LogisticsChannel("[深圳]4PX新邮经济小包","SGP_OMP_FPXSZ","广东省深圳市宝安区深圳国际机场机场四道国内航空货站201-221 四方邮局"),
				new LogisticsChannel("[香港]4PX新邮经济小包","SGP_OMP_FPXXG","香港九龍觀塘海濱道167-169號地下"),
				new LogisticsChannel("[厦门]4PX新邮经济小包","SGP_OMP_FPXXM","厦门市湖里区湖里大道2号哈曼尼广场第二座第一层")};
        }

        /// <summary>
        /// Printing is not supported for this logistics type; every call throws.
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Looks up a submitted order by its trade order number and returns its international
        /// logistics id, or null.
        /// </summary>
        public override LogisticsSubmitReslut Query(LogisitcsQueryCondition condition)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The condition's Number is sent as the platform's orderId.
            parameters.Add("orderId", condition.Number);

            string method = "api.getOnlineLogisticsInfo";
            try
            {
                // Passes 3 as the last helper argument, as the courier query does, and casts the
                // parsed response to JObject.
                JObject submitResult = JsonConvert.DeserializeObject(ApiHelper.DownloadString(AppContext.CurrentShop, method, parameters, 3)) as JObject;

                if (submitResult.Value<bool>("success") || submitResult.Value<bool>("isSuccess"))
                {
                    // Value<JArray> returns null when "result" is missing, which the check below
                    // handles.
                    JArray result = submitResult.Value<JArray>("result");
                    if (result != null && result.Count > 0)
                    {
                        // Only the first record's "internationallogisticsId" is used, so if there
                        // are two records the second is ignored. Every other field is filled with
                        // an empty string, zero or LogisticsCompany.None.
                        return new LogisticsSubmitReslut(
                                    result[0].Value<string>("internationallogisticsId"), "", LogisticsCompany.None,
                                    0, 0,
                                    "", "", "");
                    }
                }

                // Null is returned when neither success flag is set or the result array is missing
                // or empty, so callers must handle null.
                return null;
            }
            catch (AliApiException ex)
            {
                string errorMessage = ex.ErrorMessage;
                throw new AliApiException(method, ex.ErrorCode, errorMessage);
            }
        }

        /// <summary>
        /// Checks the postcode for two countries, then builds the warehouse order request from the
        /// order and its submit settings and uploads it. On success it returns the platform's
        /// warehouse order id together with the platform logistics rule values.
        /// </summary>
        public override LogisticsSubmitReslut Sumbit(LogisticsOrder logisticsOrder)
        {
            //验证物流单信息
            if (logisticsOrder.Country == "RU")
            {
                //验证俄罗斯邮编的完整性
                if (!String.IsNullOrEmpty(logisticsOrder.Postcode) && logisticsOrder.Postcode.Length != 6)
                {
                    // Reached only for country "RU" with a non-empty postcode whose length is not
                    // 6. For example, "12345" throws, while a null or empty postcode skips the
                    // check.
                    throw new Exception("俄罗斯邮编必须是6位数字！");
                }
            }
            else if (logisticsOrder.Country == "UA")
            {
                //验证乌克兰邮编的完整性
                if (!String.IsNullOrEmpty(logisticsOrder.Postcode) && logisticsOrder.Postcode.Length != 5)
                {
                    // Same rule for "UA" with a required length of 5. For example, "123456"
                    // throws, and other countries are not checked at all.
                    throw new Exception("乌克兰邮编必须是5位数字！");
                }
            }

            string method = "api.createWarehouseOrder";
            // The submit parameters must be an SmtOnlineDeliverySubmitParameter; any other type
            // makes this cast throw InvalidCastException.
            SmtOnlineDeliverySubmitParameter _setting = (SmtOnlineDeliverySubmitParameter)logisticsOrder.SubmitParameters;

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            // The trade order Number is sent as tradeOrderId and, on success, is also converted to
            // a long for the result.
            parameters["tradeOrderId"] = logisticsOrder.Number;
            parameters["tradeOrderFrom"] = "ESCROW";
            parameters["warehouseCarrierService"] = logisticsOrder.LogisticsWay;
            // Reads the Id and Name of the chosen CnExpress, so a courier must be selected before
            // submitting.
            parameters["domesticLogisticsCompanyId"] = _setting.CnExpress.Id.ToString();
            parameters["domesticLogisticsCompany"] = _setting.CnExpress.Name;
            // The tracking number goes through the same escaping used inside the hand-built JSON.
            parameters["domesticTrackingNo"] = JavaScriptStringEncode(logisticsOrder.TrackingNumber);
            // Sent as JSON array text; an order with no products sends "[]".
            parameters["declareProductDTOs"] = GetDeclareProductsJson(logisticsOrder.ProductList);
            // When IsPickup is set, the pickup address is added to the address JSON as well as the
            // sender.
            if (_setting.IsPickup)
            {
                parameters["addressDTOs"] = GetAddressDTOsData(logisticsOrder, logisticsOrder.Sender, logisticsOrder.Pickup);
            }
            else
            {
                parameters["addressDTOs"] = GetAddressDTOsData(logisticsOrder, logisticsOrder.Sender);
            }
            try
            {
                // This call uses UploadData with 1 as the last argument, unlike the download
                // calls, which pass 3.
                string rJson = ApiHelper.UploadData(AppContext.CurrentShop, method, parameters, 1);
                JObject submitResult = JsonConvert.DeserializeObject(rJson) as JObject;
                if (submitResult.Value<bool>("success") || submitResult.Value<bool>("isSuccess"))
                {
                    // Reads result.warehouseOrderId as a long and returns it as text in the
                    // result's first field.
                    string internationallogisticsId = submitResult["result"].Value<long>("warehouseOrderId").ToString();
                    // Convert.ToInt64 requires a numeric order Number. A value such as "A1" throws
                    // FormatException, which the AliApiException catch below does not handle.
                    return new LogisticsSubmitReslut(internationallogisticsId
                            , logisticsOrder.LogisticsWay, logisticsOrder.Company, -1, Convert.ToInt64(logisticsOrder.Number)
                            , LogisticsRule.PlatformLogisticsWay
                            , LogisticsRule.PlatformTrackingWebsite
                            , LogisticsRule.PlatformLogisticsRemark);
                }
                // A response without a success flag is thrown as an AliApiException carrying the
                // raw response text. The catch below receives it straight away and re-wraps it in
                // the same way as API errors.
                throw new AliApiException(method, string.Empty, rJson);

            }
            catch (AliApiException ex)
            {
                // A case-sensitive substring search of the exception Message. A match is turned
                // into NotSignedShippingFeeAgreementException so callers can tell an unsigned
                // agreement apart from other failures.
                if (ex.Message.IndexOf("please signing the Shipping Fee agreement!") != -1)
                {
                    throw new NotSignedShippingFeeAgreementException();//未签署运费先付协议
                }
                // Every other API failure is re-thrown with this method name, keeping the original
                // error code and message.
                throw new AliApiException(method, ex.ErrorCode, ex.ErrorMessage);
            }

        }
        /// <summary>
        /// 获取申报产品Json格式
        /// </summary>
        /// <param name="declareProducts"></param>
        /// <returns></returns>
        private string GetDeclareProductsJson(System.Collections.ObjectModel.ObservableCollection<LogisticsOrderProduct> declareProducts)
        {
            if (declareProducts == null || declareProducts.Count == 0)
            {
                // A null or empty collection gives an empty JSON array instead of throwing.
                return "[]";
            }
            StringBuilder builder = new StringBuilder();

            builder.Append("[");
            // Counts the items written so a comma is added between objects but not after the last
            // one. With three products, commas follow only the first and second.
            int count = 0;
            foreach (LogisticsOrderProduct product in declareProducts)
            {
                count++;
                builder.Append("{");
                builder.AppendFormat("\"categoryCnDesc\":\"{0}\",", JavaScriptStringEncode(product.TradeNameCn));
                builder.AppendFormat("\"categoryEnDesc\":\"{0}\",", JavaScriptStringEncode(product.TradeNameEn));
                // Any battery type other than NoBattery is sent as 1, and NoBattery is sent as 0.
                builder.AppendFormat("\"isContainsBattery\":{0},", product.BatteryIncludeType == BatteryIncludeType.NoBattery ? 0 : 1);
                // These two flags are always sent as 0, whatever the product data.
                builder.AppendFormat("\"isAneroidMarkup\":{0},", 0);
                builder.AppendFormat("\"isOnlyBattery\":{0},", 0);
                // The "0.##" format writes up to two decimals and drops trailing zeros, so 12.5
                // becomes 12.5 and 3 becomes 3.
                builder.AppendFormat("\"productDeclareAmount\":{0:0.##},", product.DeclareValue);
                // Product id and quantity are written as bare JSON numbers without quotes.
                builder.AppendFormat("\"productId\":{0},", product.ProductId);
                builder.AppendFormat("\"productNum\":{0},", product.Quantity);
                builder.AppendFormat("\"hsCode\":\"{0}\",", product.HSCode);
                // The "0.###" format allows up to three decimals, so 0.1234 becomes 0.123. This is
                // the last key, so no comma follows it.
                builder.AppendFormat("\"productWeight\":{0:0.###}", product.DeclareWeight);
                builder.Append("}");
                if (count < declareProducts.Count)
                {
                    builder.Append(",");
                }
            }
            builder.Append("]");
            return builder.ToString();
        }
        /// <summary>
        /// 获取地址Json格式
        /// </summary>
        /// <param name="receiver"></param>
        /// <param name="sender"></param>
        /// <param name="pickup"></param>
        /// <returns></returns>
        private string GetAddressDTOsData(LogisticsOrder receiver, LogisticsAddress sender, LogisticsAddress pickup = null)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("{");
            builder.Append("\"receiver\":{");
            // Receiver text fields are escaped. Fax and trademanageId are always empty strings,
            // and only Street1 is sent as the street address.
            builder.AppendFormat("\"city\":\"{0}\",", JavaScriptStringEncode(receiver.City));
            builder.AppendFormat("\"country\":\"{0}\",", JavaScriptStringEncode(receiver.Country));
            builder.AppendFormat("\"email\":\"{0}\",", JavaScriptStringEncode(receiver.Email));
            builder.AppendFormat("\"fax\":\"{0}\",", "");
            builder.AppendFormat("\"mobile\":\"{0}\",", JavaScriptStringEncode(receiver.Mobile));
            builder.AppendFormat("\"name\":\"{0}\",", JavaScriptStringEncode(receiver.Name));
            builder.AppendFormat("\"phone\":\"{0}\",", JavaScriptStringEncode(receiver.Tel));
            builder.AppendFormat("\"postcode\":\"{0}\",", JavaScriptStringEncode(receiver.Postcode));
            builder.AppendFormat("\"province\":\"{0}\",", JavaScriptStringEncode(receiver.Province));
            builder.AppendFormat("\"streetAddress\":\"{0}\",", JavaScriptStringEncode(receiver.Street1));
            builder.AppendFormat("\"trademanageId\":\"{0}\"", "");
            builder.Append("},");

            builder.Append("\"sender\":{");
            // The sender block holds only its addressId, written as a bare number.
            builder.AppendFormat("\"addressId\":{0}", sender.AddressId);
            // With pickup, the sender block is closed first, so the output is
            // {"receiver":{...},"sender":{"addressId":5},"pickup":{"addressId":7}}. Without pickup
            // it ends at "sender":{"addressId":5}}.
            if (pickup != null)
            {
                builder.Append("},");
                builder.Append("\"pickup\":{");
                builder.AppendFormat("\"addressId\":{0}", pickup.AddressId);
            }
            // This brace closes whichever block is still open, sender or pickup, and the next one
            // closes the outer object.
            builder.Append("}");
            builder.Append("}");
            string str = builder.ToString();
            return str;
        }

        /// <summary>
        /// Returns false, which matches ClientAccountFields and VeyifyAccount both throwing.
        /// </summary>
        public override bool HasAccount
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true; Sumbit passes the order's Pickup address only when the submit settings ask
        /// for it.
        /// </summary>
        public override bool HasPackup
        {
            get { return true; }
        }

        /// <summary>
        /// Returns true; every submit sends the sender's addressId.
        /// </summary>
        public override bool HasSender
        {
            get { return true; }
        }

        /// <summary>
        /// Escapes a value so it can sit inside the quoted JSON strings built by hand above.
        /// </summary>
        private string JavaScriptStringEncode(string value)
        {
            return HttpUtility.JavaScriptStringEncode(value).Replace("\u00A0", " ").Replace("&", "\\u0026");
        }

    }
}
