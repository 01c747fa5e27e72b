// Part of the stand-in for the AliExpress open API gateway, which can't be had (see AliServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AliExpressServer
{
    /// <summary>
    /// The shop's CaiNiao handovers (big bags handed to the consolidation warehouse). shops.json
    /// "handoverParcels": [{tracking_number, warehouse_code, warehouse_name, can_bag, handover_type}]
    /// are the shop's parcels the warehouse knows. A commit bags known, still unbagged parcels into a
    /// new handover (status "committed", its small packs "init"), batch appointments add slave big
    /// bags, a cancel sets "canceled" and frees the parcels; the PDF is a small text document naming
    /// the handover and its parcels.
    /// </summary>
    public sealed partial class AliServer
    {
        public partial class Shop
        {
            public readonly List<JObject> HandoverParcels = new List<JObject>();
            public readonly List<JObject> Handovers = new List<JObject>();
        }

        private void AddHandoverRoutes()
        {
            _routes["cainiao.global.handover.commit"] = CommitHandover;
            _routes["cainiao.global.handover.content.subbag.add"] = AddHandoverSubbags;
            _routes["cainiao.global.handover.parcel.query"] = QueryHandoverParcel;
            _routes["cainiao.global.handover.cancel"] = CancelHandover;
            _routes["cainiao.global.handover.content.query"] = QueryHandoverContent;
            _routes["cainiao.global.handover.pdf.get"] = HandoverPdf;
        }

        private static void LoadHandoverData(Shop shop, JToken data)
        {
            shop.HandoverParcels.AddRange((data["handoverParcels"] as JArray ?? new JArray()).OfType<JObject>());
        }

        private JObject FindParcel(Shop shop, string trackingNumber)
        {
            var parcel = shop.HandoverParcels.FirstOrDefault(p => string.Equals((string)p["tracking_number"], trackingNumber, StringComparison.OrdinalIgnoreCase));
            if (parcel == null)
                throw new ApiError("PARCEL_ORDER_DATA_IS_NULL", "parcel " + trackingNumber + " not found");
            return parcel;
        }

        private JObject CommitHandover(Shop shop, Dictionary<string, string> parameters)
        {
            var codes = JArray.Parse(Get(parameters, "order_code_list") ?? "[]").Select(c => (string)c).ToList();
            if (codes.Count == 0)
                throw new ApiError("isv.invalid-parameter", "order_code_list is empty");
            var parcels = codes.Select(c => FindParcel(shop, c)).ToList();
            var bagged = parcels.FirstOrDefault(p => !((bool?)p["can_bag"] ?? false));
            if (bagged != null)
                throw new ApiError("PARCEL_ALREADY_BAGGED", "parcel " + bagged["tracking_number"] + " can not be bagged");
            foreach (var parcel in parcels)
                parcel["can_bag"] = false;
            long id = Interlocked.Increment(ref _nextId);
            var handover = new JObject
            {
                { "handover_order_id", id },
                { "handover_content_id", id + 1 },
                { "handover_content_code", "LP" + id },
                { "status", "committed" },
                { "estimate_weight", Get(parameters, "weight") ?? "0" },
                { "weight_unit", Get(parameters, "weight_unit") ?? "g" },
                { "tracking_number", "" },
                { "order_code", "LP" + id },
                { "small_packs", new JArray(codes.Select(c => new JObject { { "order_code", c }, { "status", "init" } })) },
                { "slave_bigbags", new JArray() },
            };
            shop.Handovers.Add(handover);
            return new JObject { { "data", new JObject { { "handover_order_id", id }, { "handover_content_id", id + 1 }, { "handover_content_code", "LP" + id } } } };
        }

        private JObject FindHandover(Shop shop, string key, JToken value)
        {
            var handover = shop.Handovers.FirstOrDefault(h => JToken.DeepEquals(h[key], value) || (string)h[key] == (string)value);
            if (handover == null)
                throw new ApiError("PARCEL_ORDER_DATA_IS_NULL", "handover " + value + " not found");
            return handover;
        }

        private JObject AddHandoverSubbags(Shop shop, Dictionary<string, string> parameters)
        {
            var handover = FindHandover(shop, "handover_content_code", Get(parameters, "handover_content_code"));
            var bags = (JArray)handover["slave_bigbags"];
            for (long i = 0; i < Long(parameters, "number"); i++)
                bags.Add(new JObject { { "order_code", handover["handover_content_code"] + "-" + (bags.Count + 1) }, { "order_content_id", handover["handover_content_id"] }, { "status", "committed" } });
            return new JObject { { "success", true } };
        }

        private JObject QueryHandoverParcel(Shop shop, Dictionary<string, string> parameters)
        {
            var parcel = FindParcel(shop, Get(parameters, "tracking_number"));
            return new JObject { { "data", new JObject { { "warehouse_code", parcel["warehouse_code"] }, { "warehouse_name", parcel["warehouse_name"] }, { "can_bag", (bool?)parcel["can_bag"] ?? false }, { "handover_type", parcel["handover_type"] } } } };
        }

        private JObject CancelHandover(Shop shop, Dictionary<string, string> parameters)
        {
            var handover = FindHandover(shop, "handover_order_id", Long(parameters, "handover_order_id"));
            handover["status"] = "canceled";
            foreach (var pack in handover["small_packs"].OfType<JObject>())
            {
                pack["status"] = "canceled";
                var parcel = shop.HandoverParcels.FirstOrDefault(p => (string)p["tracking_number"] == (string)pack["order_code"]);
                if (parcel != null)
                    parcel["can_bag"] = true;
            }
            return new JObject { { "success", true } };
        }

        private JObject QueryHandoverContent(Shop shop, Dictionary<string, string> parameters)
        {
            return new JObject { { "data", FindHandover(shop, "handover_content_code", Get(parameters, "order_code")).DeepClone() } };
        }

        private JObject HandoverPdf(Shop shop, Dictionary<string, string> parameters)
        {
            var handover = FindHandover(shop, "handover_content_id", Long(parameters, "handover_content_id"));
            // The real call returns a printable label. These bytes hold only a PDF header, one
            // comment line and the end marker, with no pages, so a PDF viewer cannot render them.
            string text = "%PDF-1.4\n% handover " + handover["handover_content_code"] + ": " + string.Join(",", handover["small_packs"].Select(p => (string)p["order_code"])) + "\n%%EOF\n";
            return new JObject { { "data", new JObject { { "pdf", Convert.ToBase64String(Encoding.ASCII.GetBytes(text)) } } } };
        }
    }
}
