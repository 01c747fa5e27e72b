/*
 * Configures a FourPXBaseBLL-derived carrier by overriding its endpoint settings: the base URI,
 * the service element name and a form-urlencoded UTF-8 content type, plus reporting that sender
 * details are supported.
 */
using System;
using System.Windows.Forms;
using System.Web;


using JSON.GTA.BLL;
using JSON.GTA.API.Contract;
using Newtonsoft.Json;
using JSON.GTA.Caching;

namespace JSON.GTA.Logistics
{
    public class TeaExpressLogisticsBLL : FourPXBaseBLL
    {
        public override bool HasSender
        {
            get { return true; }
        }

        public override string XmlType
        {
            // Despite the property name, the value is an HTTP content type for form-encoded posts.
            get { return "application/x-www-form-urlencoded;charset=utf-8"; }
        }

        public override string Uri
        {
            get
            {
                return "http://api.tea-post.com";
            }
        }

        public override string ElementServer
        {
            get
            {
                return "createAndPreAlertOrderService";
            }
        }


        /// <summary>
        /// 打印订单
        /// </summary>
        public override bool Print(PrintParameterBase printParameters, params LogisitcsQueryCondition[] conditions)
        {
            // Any call throws a plain Exception whose message says the carrier offers no print
            // interface.
            throw new Exception("亚欧快运未提供打印接口！");
        }



    }
}
