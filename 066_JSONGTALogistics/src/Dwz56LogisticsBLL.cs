/*
 * Gives the inherited EmmisBaseBLL client a different fixed service address; all other behaviour
 * is inherited unchanged.
 */
using JSON.GTA.API.Contract;
using JSON.GTA.Utilities;
using System;
namespace JSON.GTA.Logistics
{ 
    public class Dwz56LogisticsBLL : EmmisBaseBLL
    {
        /// <summary>
        /// 接口地址
        /// </summary>
        public override string Uri
        {
            get { return "http://open.dwz56.com"; }
        }
    }   
}
