/*
 * Message category by subject: product, order, member or store, numbered from zero.
 */
using System.ComponentModel.DataAnnotations;

namespace JSON.GTA.Ali.Entity
{
    /// <summary>
    /// 消息类型
    /// </summary>
    public enum MsgTypes : int
    {
        Product = 0,
        Order = 1,
        Member = 2,
        Store = 3
    }
}
