/*
 * Defines two byte-backed data-contract enums for service and clients: the licence states a check
 * can report, and the two ways a trial can be limited.
 */
using System;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public enum LicenseType : byte
    {
        [EnumMember]
        Unlicensed=0,                    //未授权

        [EnumMember]
        Licensed=1,                      //已授权

        [EnumMember]
        TrialCount=2,                    //试用次数

        [EnumMember]
        TrialDay=3,                      //试用天数

        /// <summary>
        /// Exception uses 255, the byte maximum, which keeps it apart from the small sequential
        /// status values.
        /// </summary>
        [EnumMember]
        Exception=255                    //验证授权异常
    }

    [DataContract]
    public enum TrialWay : byte
    {
        [EnumMember]
        Count=1,      //次数

        [EnumMember]
        Day=2        //天数
    }
}
