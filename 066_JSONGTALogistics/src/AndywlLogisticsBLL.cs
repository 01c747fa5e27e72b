/*
 * Gives the inherited EmmisBaseBLL client a fixed service address as Uri and overrides nothing
 * else.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
namespace JSON.GTA.Logistics
{ 
    public class AndywlLogisticsBLL : EmmisBaseBLL
    {
        /// <summary>
        /// 接口地址
        /// </summary>
        public override string Uri
        {
            get { return "http://116.204.11.149:8080"; }
        }
    }   
}
