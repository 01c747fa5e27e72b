/*
 * Product section an error belongs to; the members use Chinese identifiers, so ToString yields
 * those names.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    public enum ProductErrorType:int
    {
        None=0,
        基本信息=1,
        产品属性=2,
        规格属性=3,
        价格与库存=4,
        区域定价=5,
        详情描述=6,
        手机描述=7,
        营销图=8,
        产品视频=9,
        自定义信息=10,
        流量统计=11
    }
}
