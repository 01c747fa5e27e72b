/*
 * Names one step of the multi-function pack run by its type, with a display name taken from that
 * type. The two-argument constructor adds a stock-check suffix: name X with true gives "X(验证库存)"
 * and with false gives "X(不验证库存)". The one-argument constructor adds no suffix.
 */
using System;
using System.ComponentModel;
using JSON.GTA.ComponentModel;

namespace JSON.GTA.Ali.Entity
{
    public class MutilFunctionField
    {
        public MutilFunctionField(MutilFunctionFieldType mutilFunctionFieldType, bool isCheckDelivery)
        {
            MutilFunctionFieldType = mutilFunctionFieldType;
            var checkStock = isCheckDelivery ? "验证库存" : "不验证库存";
            DisplayName = string.Format("{0}({1})", DisplayHelper.GetDisplayName(MutilFunctionFieldType), checkStock);
        }

        public MutilFunctionField(MutilFunctionFieldType mutilFunctionFieldType)
        {
            MutilFunctionFieldType = mutilFunctionFieldType;
            DisplayName = DisplayHelper.GetDisplayName(MutilFunctionFieldType);
        }
        public MutilFunctionFieldType MutilFunctionFieldType { get; private set; }
        public String DisplayName { get;  private set; }

    }
}
