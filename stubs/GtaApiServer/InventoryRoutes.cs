// Part of GtaApiServer, the stand-in for the program's own API server, which can't be had (see Program.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GtaApiServer
{
    /// <summary>
    /// The inventory: products and categories, stock moved in (deposits) and out (packages),
    /// combined SKUs, purchase orders, stock-taking and sales figures taken from the packages.
    /// </summary>
    public sealed partial class ApiServer
    {
        private void AddInventoryRoutes()
        {
            Route("Inventory/GetProductList", (s, a) => Page(Products(s, (string)a["searchValue"]), a));
            Route("Inventory/GetProductBySku", (s, a) => ProductBySku(s, (string)a["sku"]));
            Route("Inventory/GetProductBySkuId", (s, a) => Find(s.Table("products"), "SkuId", a["skuId"]));
            Route("Inventory/GetProductsBySku", (s, a) => new JArray(a["skus"].Select(sku => ProductBySku(s, (string)sku)).Where(p => p != null)));
            Route("Inventory/GetDeclareProduct", (s, a) => ProductBySku(s, (string)a["sku"]));
            Route("Inventory/AddOrUpdateProduct", (s, a) => SaveProduct(s, (JObject)a["product"]) != null);
            Route("Inventory/DelProduct", (s, a) => Delete(s.Table("products"), "Id", a["productId"]));
            Route("Inventory/DelAllProduct", (s, a) => { s.Table("products").Clear(); return true; });
            Route("Inventory/MoveToCategory", (s, a) => a["productIds"].All(id => Set(s.Table("products"), "Id", id, "CategoryId", a["categoryId"])));
            Route("Inventory/GetAllProductExport", (s, a) => new JArray(s.Table("products").Where(p => !(bool)a["isSale"] || (bool?)p["OnSale"] == true)));
            Route("Inventory/IsExistSku", (s, a) => ProductBySku(s, (string)a["sku"]) != null);
            Route("Inventory/GetCategoryList", (s, a) => All(s.Table("categories")));
            Route("Inventory/AddCategory", (s, a) => Insert(s.Table("categories"), new JObject { ["Name"] = a["name"], ["Sort"] = a["sort"] }, "Id"));
            Route("Inventory/UpdateCategory", (s, a) => Set(s.Table("categories"), "Id", a["categoryId"], "Name", a["name"]) && Set(s.Table("categories"), "Id", a["categoryId"], "Sort", a["sort"]));
            Route("Inventory/DelCategory", (s, a) => Delete(s.Table("categories"), "Id", a["categoryId"]));

            Route("Inventory/Delivery", (s, a) => Delivery(s, (JObject)a["model"], (bool)a["isCheckQuantity"]));
            Route("Inventory/GetPackage", (s, a) => Find(s.Table("packages"), "Id", a["packageId"]));
            Route("Inventory/GetPackageList", (s, a) => Page(s.Table("packages").Where(p => Matches(p, (string)a["searchValue"], "PackageNo", "LogisticsNo")).OrderByDescending(p => (long)p["Id"]), a));
            Route("Inventory/GetPackageProductsByProductId", (s, a) => Page(s.Table("packages").SelectMany(p => p["PackageDetails"].OfType<JObject>()).Where(d => Same(d["ProductId"], a["productId"])), a));
            Route("Inventory/UpdatePackageCost", (s, a) => Set(s.Table("packages"), "LogisticsNo", a["logisticsNo"], "LogisticsCosts", a["logisticsCosts"]));
            Route("Inventory/DelPackages", (s, a) => a["packageIds"].Select(id => DeletePackage(s, Find(s.Table("packages"), "Id", id))).ToList().Any(ok => ok));
            Route("Inventory/DelPackageByPackageNo", (s, a) => a["packageNos"].Select(no => DeletePackage(s, Find(s.Table("packages"), "PackageNo", no))).ToList().Any(ok => ok));
            Route("Inventory/DelPackageProduct", (s, a) => DeletePackageProduct(s, a));

            Route("Inventory/MultiDeposit", (s, a) => a["inventorys"].Count(i => Deposit(s, (JObject)i, (bool?)a["storageConditions"]?["isReplaceQuantity"] == true)));
            Route("Inventory/ManualInventory", (s, a) => Deposit(s, (JObject)a["inventory"], false));
            Route("Inventory/ExistImportNo", (s, a) => s.Table("inventoryRecords").Any(r => Same(r["ImportNo"], a["importNo"])));
            Route("Inventory/GetInventoryRecord", (s, a) => Page(s.Table("inventoryRecords").Where(r => (a["productId"] == null || a["productId"].Type == JTokenType.Null || Same(r["ProductInfo"]?["Id"], a["productId"])) && Matches(r, (string)a["sku"], "Sku")).OrderByDescending(r => (long)r["Id"]), a));
            Route("Inventory/GetInventorySummary", (s, a) => Page(Summary(s, a), a));
            Route("Inventory/GetPurchaseOrder", (s, a) => "PO" + DateTime.Now.ToString("yyyyMMdd") + NextId().ToString("D6"));

            Route("Inventory/GetVirtualSkuList", (s, a) => new JArray(s.Table("virtualSkus").Where(v => Same(v["ProductId"], a["productId"]))));
            Route("Inventory/AddOrUpdateVirtualSku", (s, a) => Save(s.Table("virtualSkus"), a["sku"], "Id") != null);
            Route("Inventory/DelVirtualSku", (s, a) => Delete(s.Table("virtualSkus"), "Id", a["id"]));
            Route("Inventory/FindMixSkus", (s, a) => new JArray(s.Table("mixSkus").Where(v => a["id"] != null ? Same(v["Id"], a["id"]) : Same(v["Sku"], a["sku"]))));
            Route("Inventory/GetPrimarySkus", (s, a) => Page(s.Table("products").Where(p => (bool?)p["IsCombinationSku"] != true).Select(p => new JObject
            {
                ["Id"] = p["Id"], ["ProductId"] = p["Id"], ["Sku"] = p["Sku"], ["ImageUrl"] = p["ImageUrl"], ["IsPrimarySku"] = true,
            }), a));
            Route("Inventory/SaveMixSkuInfo", (s, a) => SaveMix(s, (JObject)a["virtualSku"], a["inventorys"]) && a["inventorys"].Where(i => ((int?)i["Quantity"] ?? 0) != 0).All(i => Deposit(s, (JObject)i, (bool)a["isReplaceQuantity"])));

            Route("Inventory/GetInvertoryPurchaseOrder", (s, a) => Page(s.Table("purchaseOrders").Where(o => (int?)a["condition"]?["Status"] == null || (int)a["condition"]["Status"] == 0 || Same(o["Status"], a["condition"]["Status"])), a));
            Route("Inventory/InsertInvertoryPurchaseOrder", (s, a) => Insert(s.Table("purchaseOrders"), Stamp(a["order"], s), "SeqId") != null);
            Route("Inventory/UpdateInvertoryPurchaseOrder", (s, a) => Update(s.Table("purchaseOrders"), a["order"], "SeqId") && Receive(s, (JObject)a["order"]));
            Route("Inventory/ImportInvertoryPurchaseOrder", (s, a) => Insert(s.Table("purchaseOrders"), Stamp(a["order"], s), "SeqId") != null && Receive(s, (JObject)a["order"]));
            Route("Inventory/ContinueInvertoryPurchaseOrder", (s, a) => Update(s.Table("purchaseOrders"), a["order"], "SeqId") && Receive(s, (JObject)a["order"]));
            Route("Inventory/AgainInvertoryPurchaseOrder", (s, a) => Set(s.Table("purchaseOrders"), "SeqId", a["seqId"], "Status", 1));
            Route("Inventory/GetPurchaseQuantity", (s, a) => Page(Products(s, (string)a["searchValue"]).Where(p => (int?)p["ShortageWarning"] != 1 && (int?)p["MinQuantity"] > ((int?)p["Quantity"] ?? 0)), a));
            Route("Inventory/SetPurchaseQuantity", (s, a) => Set(s.Table("products"), "Id", a["productId"], "ShortageWarning", a["shortageWarning"]));

            Route("Inventory/IsCountingInventory", (s, a) => s.Table("counting").Count > 0);
            Route("Inventory/SwitchIsCountingInventory", (s, a) => { s.Table("counting").Clear(); if ((bool)a["isCounting"]) s.Table("counting").Add(new JObject()); return true; });
            Route("Inventory/AddLiquidationTask", (s, a) => Insert(s.Table("liquidation"), a["task"], "SeqId") != null);
            Route("Inventory/GetLiquidationProducts", (s, a) => Page(s.Table("liquidation").Where(l => Matches(l, (string)a["searchValue"], "Sku")), a));
            Route("Inventory/DeleteLiquidationProduct", (s, a) => Delete(s.Table("liquidation"), "ProductId", a["productId"]));
            Route("Inventory/GetLiquidationProductsById", (s, a) => new JArray(s.Table("liquidation").Where(l => Same(l["SeqId"], a["seqId"]))));
            Route("Inventory/GetSalesReport", (s, a) => Page(Sales(s, a), a));
        }

        private IEnumerable<JObject> Products(Session s, string searchValue)
        {
            return s.Table("products").Where(p => Matches(p, searchValue, "Sku", "Name"));
        }

        private static bool Matches(JObject item, string searchValue, params string[] fields)
        {
            return string.IsNullOrWhiteSpace(searchValue)
                || fields.Any(f => item[f] != null && item[f].ToString().IndexOf(searchValue, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private JObject ProductBySku(Session s, string sku)
        {
            if (string.IsNullOrWhiteSpace(sku))
                return null;
            return s.Table("products").FirstOrDefault(p => Same(p["Sku"], sku)
                || (p["MoreSku"] is JArray && p["MoreSku"].Any(m => Same(m["SkuName"], sku))));
        }

        private JObject SaveProduct(Session s, JObject product)
        {
            if (product == null || string.IsNullOrWhiteSpace((string)product["Sku"]))
                throw new ApiError(1, "商家编码不能为空");
            var products = s.Table("products");
            var existing = Find(products, "Id", product["Id"]) ?? ProductBySku(s, (string)product["Sku"]);
            var copy = (JObject)Stamp(product, s);
            if (existing == null)
            {
                copy["Id"] = NextId();
                copy["SkuId"] = (int)(long)copy["Id"];
            }
            else
            {
                copy["Id"] = existing["Id"];
                copy["SkuId"] = existing["SkuId"];
                copy["CreateTime"] = existing["CreateTime"];
                products.Remove(existing);
            }
            products.Add(copy);
            return copy;
        }

        /// <summary>
        /// Saves a combination code with the products it stands for (one "mixSkus" row per linked
        /// product, with its ratio). A code of an ordinary product is kept among that product's
        /// virtual codes; any other code is a combination product of its own.
        /// </summary>
        private bool SaveMix(Session s, JObject mix, JToken links)
        {
            var sku = mix == null ? null : (string)mix["Sku"];
            if (string.IsNullOrWhiteSpace(sku))
                throw new ApiError(1, "商家编码不能为空");
            var id = (long?)mix["Id"] ?? 0;
            if (id <= 0)
                id = NextId();
            var owner = Find(s.Table("products"), "Id", mix["ProductId"]);
            var record = (JObject)mix.DeepClone();
            record["Id"] = id;
            if (owner != null && (bool?)owner["IsCombinationSku"] != true)
            {
                Delete(s.Table("virtualSkus"), "Id", id);
                s.Table("virtualSkus").Add(record);
            }
            else
            {
                var existing = ProductBySku(s, sku);
                var product = SaveProduct(s, new JObject
                {
                    ["Sku"] = sku, ["Remark"] = mix["Remark"], ["MoreSku"] = mix["MoreSku"],
                    ["IsCombinationSku"] = true, ["Quantity"] = existing == null ? 0 : existing["Quantity"],
                });
                record["ProductId"] = product["Id"];
            }
            Delete(s.Table("mixSkus"), "Id", id);
            foreach (JObject link in links ?? new JArray())
            {
                var info = link["ProductInfo"] as JObject;
                var linked = (info == null ? null : Find(s.Table("products"), "Id", info["Id"])) ?? ProductBySku(s, (string)link["Sku"]);
                if (linked == null)
                    throw new ApiError(1, "库存中没有商家编码：" + link["Sku"]);
                var row = (JObject)record.DeepClone();
                row["ProductId"] = linked["Id"];
                row["ConversionRatio"] = Math.Max(1, (int?)link["ConversionRatio"] ?? 1);
                row["ImageUrl"] = linked["ImageUrl"];
                row["IsPrimarySku"] = false;
                s.Table("mixSkus").Add(row);
            }
            return true;
        }

        /// <summary>
        /// Moves stock in (positive quantity) and records it; a new SKU becomes a new product.
        /// </summary>
        private bool Deposit(Session s, JObject entry, bool replaceQuantity)
        {
            var info = entry["ProductInfo"] as JObject;
            var sku = (string)entry["Sku"] ?? (info == null ? null : (string)info["Sku"]);
            var product = (info == null ? null : Find(s.Table("products"), "Id", info["Id"])) ?? ProductBySku(s, sku);
            if (product == null)
            {
                var created = info == null ? new JObject() : (JObject)info.DeepClone();
                created["Sku"] = sku;
                created["Quantity"] = 0;
                product = SaveProduct(s, created);
            }
            var ratio = Math.Max(1, (int?)entry["ConversionRatio"] ?? 1);
            var quantity = ((int?)entry["Quantity"] ?? 0) * ratio;
            product["Quantity"] = replaceQuantity ? quantity : ((int?)product["Quantity"] ?? 0) + quantity;
            if (entry["UnitCost"] != null && entry["UnitCost"].Type != JTokenType.Null)
                product["UnitCost"] = entry["UnitCost"];
            var record = (JObject)entry.DeepClone();
            record["Sku"] = product["Sku"];
            record["ProductInfo"] = new JObject { ["Id"] = product["Id"], ["Sku"] = product["Sku"], ["Name"] = product["Name"] };
            record["CreateTime"] = DateTime.Now;
            Insert(s.Table("inventoryRecords"), record, "Id");
            return true;
        }

        /// <summary>
        /// Ships a package: takes each detail's quantity out of stock (refused when short and the
        /// caller asks to check) and keeps the package with its orders.
        /// </summary>
        private bool Delivery(Session s, JObject model, bool checkQuantity)
        {
            var package = model == null ? null : model["Package"] as JObject;
            if (package == null)
                throw new ApiError(400, "缺少包裹");
            var details = package["PackageDetails"] as JArray ?? new JArray();
            var moves = new List<Tuple<JObject, int, JObject>>();
            foreach (JObject detail in details)
            {
                var product = ProductBySku(s, (string)detail["Sku"]);
                var quantity = ((int?)detail["Quantity"] ?? 0) * Math.Max(1, (int?)detail["ConversionRatio"] ?? 1);
                if (product == null)
                {
                    if (checkQuantity)
                        throw new ApiError(1, "库存中没有商家编码：" + detail["Sku"]);
                    continue;
                }
                if (checkQuantity && ((int?)product["Quantity"] ?? 0) < quantity)
                    throw new ApiError(1, string.Format("{0} 库存不足", product["Sku"]));
                moves.Add(Tuple.Create(product, quantity, detail));
            }
            var copy = (JObject)package.DeepClone();
            copy["Id"] = NextId();
            copy["CreateTime"] = DateTime.Now;
            copy["ShipOrders"] = model["ShipOrders"] == null ? new JArray() : model["ShipOrders"].DeepClone();
            var copiedDetails = new JArray();
            foreach (var move in moves)
            {
                move.Item1["Quantity"] = ((int?)move.Item1["Quantity"] ?? 0) - move.Item2;
                var detail = (JObject)move.Item3.DeepClone();
                detail["Id"] = NextId();
                detail["PackageId"] = copy["Id"];
                detail["ProductId"] = move.Item1["Id"];
                detail["CreateTime"] = copy["CreateTime"];
                copiedDetails.Add(detail);
            }
            copy["PackageDetails"] = copiedDetails;
            s.Table("packages").Add(copy);
            return true;
        }

        /// <summary>
        /// Removes a package and puts its products back in stock.
        /// </summary>
        private bool DeletePackage(Session s, JObject package)
        {
            if (package == null)
                return false;
            foreach (JObject detail in package["PackageDetails"] ?? new JArray())
                Restock(s, detail);
            return s.Table("packages").Remove(package);
        }

        private bool DeletePackageProduct(Session s, JObject a)
        {
            var package = Find(s.Table("packages"), "Id", a["packageId"]);
            var detail = package == null ? null : package["PackageDetails"].OfType<JObject>().FirstOrDefault(d => Same(d["Id"], a["packageProductId"]));
            if (detail == null)
                return false;
            Restock(s, detail);
            detail.Remove();
            return true;
        }

        private void Restock(Session s, JObject detail)
        {
            var product = Find(s.Table("products"), "Id", detail["ProductId"]);
            if (product != null)
                product["Quantity"] = ((int?)product["Quantity"] ?? 0) + ((int?)detail["Quantity"] ?? 0) * Math.Max(1, (int?)detail["ConversionRatio"] ?? 1);
        }

        /// <summary>
        /// A completed purchase order puts the quantity received into stock.
        /// </summary>
        private bool Receive(Session s, JObject order)
        {
            if ((int?)order["Status"] != 4)
                return true;
            return Deposit(s, new JObject
            {
                ["Sku"] = order["Sku"],
                ["ProductInfo"] = new JObject { ["Id"] = order["ProductId"], ["Sku"] = order["Sku"], ["Name"] = order["Name"] },
                ["Quantity"] = order["PracticalQuantity"] ?? order["PredictQuantity"] ?? 0,
                ["UnitCost"] = order["UnitCost"],
                ["RefOrderType"] = 1,
            }, false);
        }

        private IEnumerable<JObject> Summary(Session s, JObject a)
        {
            return s.Table("inventoryRecords")
                .Where(r => Matches(r, (string)a["sku"], "Sku") && (((long?)a["productId"] ?? 0) <= 0 || Same(r["ProductInfo"]["Id"], a["productId"])))
                .GroupBy(r => (string)r["ProductInfo"]["Id"])
                .Select(g => new JObject
                {
                    ["ProductId"] = g.First()["ProductInfo"]["Id"],
                    ["Sku"] = g.First()["Sku"],
                    ["Name"] = g.First()["ProductInfo"]["Name"],
                    ["InQuantity"] = g.Where(r => (int)r["Quantity"] > 0).Sum(r => (int)r["Quantity"]),
                    ["OutQuantity"] = -g.Where(r => (int)r["Quantity"] < 0).Sum(r => (int)r["Quantity"]),
                    ["Quantity"] = g.Sum(r => (int)r["Quantity"]),
                });
        }

        /// <summary>
        /// One row per shipped product between the two times, optionally for one product.
        /// </summary>
        private IEnumerable<JObject> Sales(Session s, JObject a)
        {
            DateTime start = (DateTime)a["timeStart"], end = (DateTime)a["timeEnd"];
            return s.Table("packages")
                .Where(p => (DateTime)p["CreateTime"] >= start && (DateTime)p["CreateTime"] <= end)
                .SelectMany(p => p["PackageDetails"].OfType<JObject>())
                .Where(d => a["productId"] == null || Same(d["ProductId"], a["productId"]))
                .Select(d =>
                {
                    var product = Find(s.Table("products"), "Id", d["ProductId"]);
                    decimal unitCost = (decimal?)product?["UnitCost"] ?? 0m, total = (decimal?)d["TotalPrice"] ?? 0m;
                    decimal escrow = (decimal?)d["EscrowFee"] ?? 0m, logistics = (decimal?)d["LogisticsCost"] ?? 0m;
                    int quantity = (int?)d["Quantity"] ?? 0;
                    return new JObject
                    {
                        ["ProductId"] = d["ProductId"],
                        ["Sku"] = d["Sku"],
                        ["DeliverDate"] = ((DateTime)d["CreateTime"]).Date,
                        ["Quantity"] = quantity,
                        ["TotalAmount"] = total,
                        ["EscrowFee"] = escrow,
                        ["SellerLogisticsCost"] = logistics,
                        ["UnitCost"] = unitCost,
                        ["Profit"] = total - escrow - logistics - unitCost * quantity,
                    };
                });
        }
    }
}
