/*
 * Reads order rules from the OrderRules table in the settings database, filtered by state and name
 * and sorted by Priority. Each rule gets the filter, from the caller's list, whose Id text equals
 * the rule's ConditionsID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;

namespace JSON.GTA.Ali.DAL
{
    /// <summary>
    /// 订单规则（Setting.db 的 OrderRules 表，044 建表）。
    /// </summary>
    public interface IOrderRulesDAL
    {
        /// <summary>
        /// 按状态（All 为全部）和名称（空为全部，否则包含）取规则，按优先级排列；
        /// 规则的条件取 filters 中 Id 等于其 ConditionsID 的一个。
        /// </summary>
        AliOrderRules[] GetOrdertRuless(OrderRulesState state, string name, List<OrderFilter> filters);
    }

    public class OrderRulesDAL : IOrderRulesDAL
    {
        public AliOrderRules[] GetOrdertRuless(OrderRulesState state, string name, List<OrderFilter> filters)
        {
            var result = new List<AliOrderRules>();
            using (var connection = new SQLiteConnection(DatabaseInfo.SettingDB.ConnectionString))
            {
                connection.Open();
                // A state cast to 0 turns off the state filter, and an empty name turns off the
                // name filter. Any other name matches as a substring through LIKE, so % or _ in
                // the name act as wildcards.
                using (var command = new SQLiteCommand("select * from OrderRules where (@State = 0 or State = @State) and (@Name = '' or Name like @Like) order by Priority", connection))
                {
                    command.Parameters.AddWithValue("@State", (int)state);
                    command.Parameters.AddWithValue("@Name", name ?? string.Empty);
                    command.Parameters.AddWithValue("@Like", "%" + (name ?? string.Empty) + "%");
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var rule = new AliOrderRules
                            {
                                ID = Convert.ToInt32(reader["OrderRulesID"]),
                                Name = reader["Name"] as string,
                                State = (OrderRulesState)Convert.ToByte(reader["State"] is DBNull ? 0 : reader["State"]),
                                Priority = reader["Priority"] is DBNull ? 0 : Convert.ToInt32(reader["Priority"]),
                                Notes = reader["Notes"] as string,
                            };
                            if (!(reader["CreateTime"] is DBNull))
                                rule.CreateTime = Convert.ToDateTime(reader["CreateTime"]);
                            string conditionsId = reader["ConditionsID"] as string;
                            // Ids are compared as text with Id.ToString(). When there is no list,
                            // no match or a null ConditionsID, OrderFilter stays unset, and among
                            // duplicate ids the first one wins.
                            var filter = filters == null ? null : filters.FirstOrDefault(f => f.Id.ToString() == conditionsId);
                            if (filter != null)
                                rule.OrderFilter = filter;
                            result.Add(rule);
                        }
                    }
                }
            }
            return result.ToArray();
        }
    }
}
