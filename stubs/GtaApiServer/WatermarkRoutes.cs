// Part of GtaApiServer, the stand-in for the program's own API server, which can't be had (see Program.cs).
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GtaApiServer
{
    /// <summary>
    /// The member's watermark templates, marketing watermarks and their styles, the shops'
    /// default watermarks and the timed watermark tasks.
    /// </summary>
    public sealed partial class ApiServer
    {
        private void AddWatermarkRoutes()
        {
            Route("WatermarkTemplate/GetWatermarkSettings", (s, a) => All(s.Table("watermarkSettings")));
            Route("WatermarkTemplate/AddWatermarkSettings", (s, a) => Insert(s.Table("watermarkSettings"), a["setting"], "Id") != null);
            Route("WatermarkTemplate/UpdateWatermarkSettings", (s, a) => Update(s.Table("watermarkSettings"), a["setting"], "Id"));
            // WatermarkType 1 = a template (watermarkSettings), 2 = a marketing watermark
            Route("WatermarkTemplate/DeleteWatermarkSettings", (s, a) => a["templates"].Select(t => Delete(s.Table((int)t["WatermarkType"] == 2 ? "watermarkPromotions" : "watermarkSettings"), "Id", t["Id"])).ToList().All(ok => ok));
            Route("WatermarkTemplate/GetDefaultWatermarkSetting", (s, a) => Find(s.Table("watermarkDefaults"), "ShopId", a["shopId"]));
            Route("WatermarkTemplate/DefaultWatermarkSetting", (s, a) => { Delete(s.Table("watermarkDefaults"), "ShopId", a["setting"]["ShopId"]); return Add(s.Table("watermarkDefaults"), a["setting"]); });
            Route("WatermarkTemplate/MigrationSetting", (s, a) =>
            {
                var setting = (JObject)a["settingDefault"].DeepClone();
                setting["WatermarkTemplateId"] = Insert(s.Table("watermarkSettings"), a["setting"], "Id");
                setting["WatermarkType"] = 1;
                Delete(s.Table("watermarkDefaults"), "ShopId", setting["ShopId"]);
                return Add(s.Table("watermarkDefaults"), setting);
            });

            Route("MarketingWatermark/GetStyleList", (s, a) => All(Global("watermarkStyles")));
            Route("MarketingWatermark/AddStyleCount", (s, a) => { var style = Find(Global("watermarkStyles"), "Id", a["id"]); if (style == null) return false; style["Count"] = ((int?)style["Count"] ?? 0) + 1; return true; });
            Route("MarketingWatermark/GetList", (s, a) => All(s.Table("watermarkPromotions")));
            Route("MarketingWatermark/Save", (s, a) => Insert(s.Table("watermarkPromotions"), a["promotion"], "Id") != null);
            Route("MarketingWatermark/Update", (s, a) => Update(s.Table("watermarkPromotions"), a["promotion"], "Id"));
            Route("MarketingWatermark/Delete", (s, a) => Delete(s.Table("watermarkPromotions"), "Id", a["id"]));

            Route("TimeWatermark/GetTaskInfo", (s, a) => new JArray(s.Table("watermarkTasks").Where(t => Same(t["ShopId"], a["shopId"]))));
            Route("TimeWatermark/GetTaskDetails", (s, a) => Find(s.Table("watermarkTasks"), "Id", a["taskId"])?["Details"]);
            Route("TimeWatermark/Add", (s, a) => Insert(s.Table("watermarkTasks"), Stamp(a["task"], s), "Id") != null);
            Route("TimeWatermark/Update", (s, a) => Update(s.Table("watermarkTasks"), a["task"], "Id"));
            Route("TimeWatermark/Cancel", (s, a) => Delete(s.Table("watermarkTasks"), "Id", a["taskId"]));
            Route("TimeWatermark/Delete", (s, a) =>
            {
                var ids = a["taskDetailIds"] as JArray;
                if (ids == null || ids.Count == 0)
                    return Delete(s.Table("watermarkTasks"), "Id", a["taskId"]);
                var details = Find(s.Table("watermarkTasks"), "Id", a["taskId"])?["Details"] as JArray;
                return details != null && details.Where(d => ids.Any(id => Same(id, d["Id"]))).ToList().All(d => { d.Remove(); return true; });
            });
            Route("TimeWatermark/AddProduct", (s, a) =>
            {
                var task = Find(s.Table("watermarkTasks"), "Id", a["taskId"]);
                if (task == null)
                    return false;
                var details = task["Details"] as JArray ?? new JArray();
                foreach (var detail in a["taskDetails"])
                    details.Add(detail.DeepClone());
                task["Details"] = details;
                return true;
            });
            Route("TimeWatermark/GetWatermark", (s, a) => s.Table("watermarkTasks").Any(t => Same(t["WatermarkTemplatesId"], a["watermarkTemplateId"]) && Same(t["WatermarkType"], a["watermarkType"])));
            // status 0 = not run: the failed products are run again at the task's next time
            Route("TimeWatermark/ImmediatelyRestore", (s, a) => SetDetails(s, a, "ReductionStatus", 1, null));
            Route("TimeWatermark/RetryRestoreError", (s, a) => SetDetails(s, a, "ReductionStatus", (int?)a["status"] ?? 0, 2));
            Route("TimeWatermark/RetryPublishError", (s, a) => SetDetails(s, a, "ExecutionStatus", (int?)a["status"] ?? 0, 2));
        }

        /// <summary>
        /// Sets field on the task's products whose field is onlyWhen (all of them when null).
        /// </summary>
        private static bool SetDetails(Session session, JObject args, string field, int value, int? onlyWhen)
        {
            var task = Find(session.Table("watermarkTasks"), "Id", args["taskId"]);
            if (task == null)
                return false;
            foreach (var detail in (task["Details"] as JArray ?? new JArray()).OfType<JObject>())
                if (onlyWhen == null || ((int?)detail[field] ?? 0) == onlyWhen)
                    detail[field] = value;
            return true;
        }
    }
}
