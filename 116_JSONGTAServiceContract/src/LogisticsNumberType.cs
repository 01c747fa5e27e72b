/*
 * Defines a data-contract enum of three logistics number kinds, serialized as the strings "1" to
 * "3", each with a display name.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace JSON.GTA.Service.Contract
{
    [DataContract]
    public enum LogisticsNumberType
    {
        [EnumMember(Value = "1")]
        [Display(Name = "普通型")]
        General = 1,
        
        [EnumMember(Value = "2")]
        [Display(Name = "增强型")]
        Enhanced = 2,
        
        [EnumMember(Value = "3")]
        [Display(Name = "平常型")]
        Usually = 3
    }
}
