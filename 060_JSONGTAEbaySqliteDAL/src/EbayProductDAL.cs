/*
 * Stores and loads eBay listing data for one shop in SQLite. A listing is one row in
 * EbayItemBusinessProduct, with child rows for variations, variation pictures, picture details,
 * return policy, package and shipping; shipping in turn has domestic and international service
 * options, and shipping templates live in their own tables. Writes build parameterized REPLACE
 * statements, read the new row id back with last_insert_rowid, and pass that id down as the
 * foreign key for child inserts, all inside one SQLiteTransaction per public call. Reads send
 * several semicolon-separated SELECTs into one DataSet through Helper.GetDataSet, map each row by
 * hand, and join children with DataTable.Select. Updates reload the stored product, replace its
 * main row, delete its children with a generated script and re-insert them, and CurrentShop must
 * be set first because it picks the connection, the image helper and the per-shop lock.
 */
using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using JSON.GTA.Ebay.Entity;
using JSON.GTA.Ebay.IDAL;
using JSON.GTA.Entity;
using System.Collections.Generic;
using System.Data.SQLite;

namespace JSON.GTA.Ebay.SqliteDAL
{
    /// <summary>
    /// Implements IEbayProductDAL on top of the shop's SQLite product database. An instance is tied
    /// to one shop through CurrentShop. Apart from the image helper and lock handle that the setter
    /// derives from the shop, it keeps no state between calls, and each public method opens and
    /// closes its own connection.
    /// </summary>
    public class EbayProductDAL : IEbayProductDAL
    {
        /// <summary>
        /// Per-shop AutoResetEvent obtained from Helper.GetCurrentDBLock when CurrentShop is
        /// assigned. The locking methods below fetch a handle for the same shop name again and pair
        /// WaitOne with Set in a finally block, so every wait they make is matched by a release.
        /// </summary>
        private AutoResetEvent DBLock;
        /// <summary>
        /// Image helper built for the current shop. ReplaceItemParam and GetProudct pass
        /// Description through its ProccessDetailImage, with the flag false on save and true on
        /// load. GetProductBasicInfo uses its GetAbsolutePath to turn a stored FullURL into
        /// PicturesUrl.
        /// </summary>
        private EbayImageDAL _imageDAL;
        /// <summary>
        /// Backing field of CurrentShop. Every method that opens a connection or fetches the shop
        /// lock reads it, so it must be non-null before any data call.
        /// </summary>
        private ONLINE_SHOP _currentShop;
        /// <summary>
        /// Assigns through the property rather than the field, so the image helper and lock are
        /// created together with the shop. Passing null leaves both unset. Later calls that read
        /// CurrentShop.SHOP_NAME then throw a NullReferenceException.
        /// </summary>
        public EbayProductDAL(ONLINE_SHOP currentShop)
        {
            CurrentShop = currentShop;
        }

        public ONLINE_SHOP CurrentShop
        {
            get { return _currentShop; }
            // Replacing the shop builds a new image helper and fetches the lock for the new shop
            // name. Assigning null stores null but keeps the helper and lock of the previous shop
            // in place.
            set
            {
                _currentShop = value;
                if (value != null)
                {
                    _imageDAL = new EbayImageDAL(_currentShop);
                    DBLock = Helper.GetCurrentDBLock(value.SHOP_NAME);
                }
            }
        }

        #region IEbayProductDAL 成员

        /// <summary>
        /// Returns a summary of every listing from one round trip of four SELECTs: the listing
        /// columns, each listing's PictureURL id list, the whole EbayPictures table, and every
        /// variation's StatrPrice. The three side tables are loaded in full and filtered per
        /// listing in GetProductBasicInfo, so the work grows with the total size of those tables
        /// rather than with one query per listing. This method does not wait on the shop lock.
        /// </summary>
        public EbayProductBasicInfo[] GetEbayAllProduct()
        {
            var sb = new StringBuilder();
            // The four statements go to SQLite as one command text. Only the columns that
            // GetProductBasicInfo reads are selected, so a new summary property needs both a
            // column here and a mapping there.
            sb.Append(
                "select ProLoadSeqID,ItemID,Title,StartTime,EndTime,Quantity,StartPrice,Site,BuyItNowPrice,LocalStatus,ListingStatus,ErrorMessage,ListingType,Currency,SKU,QuantityAvailable from EbayItemBusinessProduct;");
            // PictureURL holds a comma-separated list of EbayPictures SeqIDs, as written by
            // InsertPictureDetails. It is read for all listings at once and matched per listing
            // later.
            sb.Append("select PictureURL,ProLoadSeqID from EbayItemPictureDetails;");
            // EbayPictures is read in full. GetProductBasicInfo looks up the first picture id of
            // each listing here to get that file's FullURL.
            sb.Append("select FullURL,SeqID from EbayPictures;");
            // Only the listing id and StatrPrice are needed to compute each listing's price range.
            // The column name keeps the spelling that InsertItemVariation writes.
            sb.Append("select ProLoadSeqID,StatrPrice from EbayItemVariation;");
            // The connection is closed in finally and disposed by the using block, so it is
            // released on both a normal return and an exception.
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                try
                {
                    using (SQLiteCommand Command = Connection.CreateCommand())
                    {
                        // GetDataSet returns one table per statement in statement order. Tables[0]
                        // to Tables[3] therefore correspond to the four SELECTs above, and
                        // reordering the SQL requires reordering these lookups.
                        using (DataSet set = Helper.GetDataSet(sb.ToString(), Command, null, CommandType.Text))
                        {
                            using (DataTable table1 = set.Tables[0])
                            {
                                using (DataTable table2 = set.Tables[1])
                                {
                                    using (DataTable table3 = set.Tables[2])
                                    {
                                        using (DataTable table4 = set.Tables[3])
                                        {
                                            var list = new List<EbayProductBasicInfo>();
                                            // One summary is built per listing row, in the order
                                            // SQLite returns the rows. An empty listing table
                                            // gives an empty array, not null.
                                            foreach (DataRow dr in table1.Rows)
                                            {
                                                list.Add(GetProductBasicInfo(dr, table2, table3, table4));
                                            }
                                            return list.ToArray();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Maps one listing row to EbayProductBasicInfo, then joins three lookups: the picture id
        /// list, the picture file, and the variation prices. Numeric, date and enum columns are
        /// guarded against DBNull before conversion. Text columns are read through ToString, and
        /// because DBNull.ToString() returns an empty string, their != null tests pass for every
        /// value.
        /// </summary>
        private EbayProductBasicInfo GetProductBasicInfo(DataRow dr, DataTable proPictureTable, DataTable picturesTable, DataTable variationTable)
        {
            var productInfo = new EbayProductBasicInfo();
            // ProLoadSeqID becomes SeqID, which the picture and variation filters below compare
            // against. If it is NULL, SeqID keeps its default.
            if ((dr["ProLoadSeqID"] != DBNull.Value))
                productInfo.SeqID = Convert.ToInt32(dr["ProLoadSeqID"]);
            // ItemID and Title are copied as text. A NULL arrives as an empty string rather than
            // null, since the test only rules out a null string.
            if ((dr["ItemID"].ToString() != null))
                productInfo.ItemID = (dr["ItemID"].ToString());
            if ((dr["Title"].ToString() != null))
                productInfo.Title = (dr["Title"].ToString());
            // Times are parsed only when the column is present and non-empty, because
            // Convert.ToDateTime rejects an empty string. A missing time leaves the property at
            // its default.
            if (dr["StartTime"] != DBNull.Value && dr["StartTime"].ToString() != "")
                productInfo.StartTime = (Convert.ToDateTime(dr["StartTime"]));
            if (dr["EndTime"] != DBNull.Value && dr["EndTime"].ToString() != "")
                productInfo.EndTime = (Convert.ToDateTime(dr["EndTime"]));
            // Quantity, StartPrice and BuyItNowPrice are converted only when not NULL. StartPrice
            // may be overwritten further down by the lowest variation price.
            if ((dr["Quantity"] != DBNull.Value))
                productInfo.Quantity = (Convert.ToInt32(dr["Quantity"]));
            if ((dr["StartPrice"] != DBNull.Value))
                productInfo.StartPrice = (Convert.ToDouble(dr["StartPrice"]));
            if ((dr["Site"].ToString() != null))
                productInfo.Site = (dr["Site"].ToString());
            if ((dr["BuyItNowPrice"] != DBNull.Value))
                productInfo.BuyItNowPrice = (Convert.ToDouble(dr["BuyItNowPrice"]));
            // LocalStatus is stored as a number (ReplaceItemParam writes it as a byte), so it is
            // parsed as an int and cast to the enum. ListingStatus is stored by name and goes
            // through Enum.Parse, which throws on a name that ProductOnLineStatus does not define.
            if (dr["LocalStatus"] != DBNull.Value)
                productInfo.LocalStatus = (ProductLocalStatus)(int.Parse(dr["LocalStatus"].ToString()));
            if (dr["ListingStatus"] != DBNull.Value)
                productInfo.ListingStatus =
                    ((ProductOnLineStatus)
                     (Enum.Parse(typeof(ProductOnLineStatus), dr["ListingStatus"].ToString())));
            if ((dr["ErrorMessage"] != DBNull.Value && !string.IsNullOrWhiteSpace(dr["ErrorMessage"].ToString())))
                productInfo.ErrorMessage = (dr["ErrorMessage"].ToString());
            // ListingType is parsed by enum name only when the text is not blank. A blank or NULL
            // column leaves ListingType unchanged instead of letting Enum.Parse throw.
            if (dr["ListingType"] != DBNull.Value && !string.IsNullOrWhiteSpace(dr["ListingType"].ToString()))
                productInfo.ListingType = (
                    (EbayListingTypeCode)
                    Enum.Parse(typeof(EbayListingTypeCode), dr["ListingType"].ToString()));
            // Currency and SKU are set only when they hold non-blank text. A NULL reads as an
            // empty string and is skipped the same way.
            if (!string.IsNullOrWhiteSpace(dr["Currency"].ToString()))
                productInfo.Currency = (dr["Currency"].ToString());
            if (!string.IsNullOrWhiteSpace(dr["SKU"].ToString()))
                productInfo.Sku = (dr["SKU"].ToString());
            // A NULL or blank QuantityAvailable skips Convert.ToInt32, since the blank test runs
            // first and DBNull reads as an empty string.
            if (!string.IsNullOrWhiteSpace(dr["QuantityAvailable"].ToString()) && dr["QuantityAvailable"] != DBNull.Value)
                productInfo.QuantityAvailable = (Convert.ToInt32((dr["QuantityAvailable"])));
            // Finds the picture-details rows of this listing. If several match, pic ends up
            // holding the PictureURL of the last one.
            var dataRows =
                proPictureTable.Select("ProLoadSeqID = " + productInfo.SeqID);
            string pic = string.Empty;
            foreach (DataRow row in dataRows)
            {
                if ((row["PictureURL"].ToString() != null))
                    pic = (row["PictureURL"].ToString());
            }
            // Only the first id in the list is used as the listing's picture. Example: PictureURL
            // "12,15,20" splits into "12", "15" and "20", EbayPictures is searched with
            // "SeqID=12", and that row's FullURL goes through the image helper. A first entry that
            // is not a number makes Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(pic))
            {
                string[] picArray = pic.Split(',');
                DataRow[] rows =
                    picturesTable.Select("SeqID=" + Convert.ToInt32(picArray[0]));
                foreach (DataRow row in rows)
                {
                    // If several EbayPictures rows match the id, the path from the last one is
                    // kept.
                    if ((row["FullURL"].ToString() != null))
                        productInfo.PicturesUrl = _imageDAL.GetAbsolutePath(row["FullURL"].ToString());
                }
            }

            // When the listing has variations, their StatrPrice values give a price range that
            // replaces the row's own StartPrice: StartPrice becomes the lowest and HighPrice the
            // highest. Example: variations at 9.99, 12.50 and 15.00 give StartPrice 9.99 and
            // HighPrice 15.00. With no variations, HighPrice stays at its default.
            var variationDr = variationTable.Select("ProLoadSeqID = " + productInfo.SeqID);
            if (variationDr != null && variationDr.Length > 0)
            {
                productInfo.HighPrice = Convert.ToDouble(variationDr.Max(v => v["StatrPrice"].ToDouble()));
                productInfo.StartPrice = Convert.ToDouble(variationDr.Min(v => v["StatrPrice"].ToDouble()));
            }

            return productInfo;
        }

        /// <summary>
        /// Inserts one listing and all its child records atomically. The transaction is begun, then
        /// the shop lock is awaited, and InsertEbayProduct runs every statement on that
        /// transaction. Any exception rolls everything back and is rethrown. The lock is released
        /// in finally whether or not the commit happened. On success, item.ProLoadSeqID holds the
        /// id read back from SQLite.
        /// </summary>
        public void SaveEbayProduct(EbayItemBusinessProduct item)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    // The lock is taken after BeginTransaction, so the wait happens while this
                    // connection already has a transaction open. The Set in finally lets the next
                    // writer waiting on this shop's handle continue, since an AutoResetEvent
                    // releases one waiter per Set.
                    var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
                    locakHandel.WaitOne();
                    try
                    {
                        // All inserts use this transaction's connection, so none of the rows
                        // become visible to other connections until Commit.
                        InsertEbayProduct(item, Transaction);
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        locakHandel.Set();
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Works like SaveEbayProduct for an array, in a single transaction. One failing product
        /// rolls back every product of the call, including those inserted before it. An empty array
        /// commits an empty transaction. A null array throws inside the try, and the exception is
        /// rethrown after the rollback.
        /// </summary>
        public void SaveEbayProducts(EbayItemBusinessProduct[] item)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
                    locakHandel.WaitOne();
                    try
                    {
                        // Products are inserted in array order, and each one gets its new id
                        // written back into its own ProLoadSeqID.
                        foreach (var product in item)
                        {
                            InsertEbayProduct(product, Transaction);
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        locakHandel.Set();
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the listing row, then its children if SQLite returned a positive id. The id is
        /// stored into item.ProLoadSeqID before SaveOtherData runs, so every child row receives it
        /// as its foreign key, and callers see the new id on the object they passed in.
        /// </summary>
        private EbayItemBusinessProduct InsertEbayProduct(EbayItemBusinessProduct item, SQLiteTransaction transaction)
        {
            try
            {
                StringBuilder sb;
                SQLiteParameter[] param;
                // ReplaceItemParam hands back both the SQL text and the parameter array, so the
                // update path can reuse the exact same statement.
                ReplaceItemParam(item, out sb, out param);
                using (var Command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(Command, param);
                    // ExecuteScalar returns the first value of the last_insert_rowid() select that
                    // ReplaceItemParam appends after the REPLACE. The code takes that value as the
                    // listing's ProLoadSeqID.
                    item.ProLoadSeqID = Convert.ToInt32(Command.ExecuteScalar());
                }
                // A zero id skips every child insert without raising an error. The main row write
                // is still part of the transaction.
                if (item.ProLoadSeqID > 0)
                {
                    SaveOtherData(item, transaction);
                }
                return item;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Inserts the child data of a listing under item.ProLoadSeqID, which the caller must
        /// already have set. Null children are skipped, and so are empty variation collections.
        /// InsertEbayProduct uses it for new listings and updateProduct uses it to re-create
        /// children after deleting them. Each child insert takes only the listing id. Shipping
        /// writes its own service options after its row, inside InsertShippingDetails.
        /// </summary>
        private void SaveOtherData(EbayItemBusinessProduct item, SQLiteTransaction transaction)
        {
            if (item.VariationSpecificPicture != null && item.VariationSpecificPicture.Count() > 0)
            {
                foreach (var picture in item.VariationSpecificPicture)
                {
                    InsertSpecificPicture(picture, transaction, item.ProLoadSeqID);
                }
            }
            // Each variation becomes one EbayItemVariation row keyed by the listing id.
            // GetProductBasicInfo later reads their StatrPrice values to compute the price range.
            if (item.Variation != null && item.Variation.Count() > 0)
            {
                foreach (EbayItemVariation variation in item.Variation)
                {
                    InsertItemVariation(variation, transaction, item.ProLoadSeqID);
                }
            }
            // The single-object children are written only when present. A listing saved without
            // ShippingDetails loads back with ShippingDetails unset, and DeleteProduct reads
            // ShippingDetails.SeqID.
            if (item.PictureDetails != null)
                InsertPictureDetails(item.PictureDetails, transaction, item.ProLoadSeqID);
            if (item.ReturnPolicy != null)
                InsertReturnPolicyDetails(item.ReturnPolicy, transaction, item.ProLoadSeqID);
            if (item.ShippingPackageDetails != null)
                InsertPackageDetails(item.ShippingPackageDetails, transaction, item.ProLoadSeqID);
            if (item.ShippingDetails != null)
                InsertShippingDetails(item.ShippingDetails, transaction, item.ProLoadSeqID);
        }

        private void ReplaceItemParam(EbayItemBusinessProduct item, out StringBuilder sb, out SQLiteParameter[] param)
        {
            sb = new StringBuilder();
            sb.Append("replace into EbayItemBusinessProduct(");
            sb.Append("ProLoadSeqID,ItemName,ItemID,Title,SubTitle,Currency,AutoPay,LinkedPayPalAccount,DisableBuyerRequirements,MaximumBuyerPolicyViolationsCount,MaximumBuyerPolicyViolationsPeriod,MaximumItemCount,MaximumItemMinimumFeedbackScore,MaximumUnpaidItemStrikesInfoCount,MaximumUnpaidItemStrikesInfoPeriod,MinimumFeedbackScore,ShipToRegistrationCountry,VerifiedMinimumFeedbackScore,VerifiedUser,ZeroFeedbackScore,BuyItNowPrice,CeilingPrice,FloorPrice,ConditionID,ConditionDisplayName,ConditionDescription,Country,Description,DispatchTimeMax,HitCount,HitCounter,IntegratedMerchantCreditCardEnabled,BestOfferAutoAcceptPrice,MinimumBestOfferPrice,StartTime,EndTime,ViewItemURL,ListingDuration,ListingEnhancement,ListingType,Location,PostalCode,LotSize,PaymentMethods,PayPalEmailAddress,PrimaryCategoryId,PrimaryCategoryName,SecondaryCategoryID,SecondaryCategoryName,PrivateListing,PrivateNotes,SellerVacationNote,Quantity,QuantityAvailable,MinimumRemnantSet,MaximumQuantity,QuantityAvailableHint,StartPrice,ReservePrice,ReviseStatus,ScheduleTime,GetItFast,ShipToLocations,Site,SKU,timeLeft,TopRatedListing,UpdateReturnPolicy,UUID,WatchCount,OutOfStockControl,DaysToFullPayment,SellerProvidedTitle,SkypeContactOption,SkypeEnabled,SkypeID,TaxCategory,ItemSpecifics,VariationSpecificsSet,UseRecommendedProduct,UseTaxTable,UploadMessage,LocalUpdateTime,TotalFee,StoreCategory2ID,StoreCategoryID,SiteID,AdminEnded,BidCount,BidderCount,BidIncrement,ConvertedCurrentPrice,CurrentPrice,FinalValueFee,HighBidder,LeadCount,ListingStatus,MinimumToBid,QuantitySold,SoldAsBin,QuantitySoldByPickupInStore,ReserveMet,SecondChanceEligible,PromotionalOriginalPrice,PromotionalStartTime,PromotionalEndTime,LocalStatus,ErrorMessage,BestOfferEnabled");
            sb.Append(") values(");
            sb.Append("@ProLoadSeqID,@ItemName,@ItemID,@Title,@SubTitle,@Currency,@AutoPay,@LinkedPayPalAccount,@DisableBuyerRequirements,@MaximumBuyerPolicyViolationsCount,@MaximumBuyerPolicyViolationsPeriod,@MaximumItemCount,@MaximumItemMinimumFeedbackScore,@MaximumUnpaidItemStrikesInfoCount,@MaximumUnpaidItemStrikesInfoPeriod,@MinimumFeedbackScore,@ShipToRegistrationCountry,@VerifiedMinimumFeedbackScore,@VerifiedUser,@ZeroFeedbackScore,@BuyItNowPrice,@CeilingPrice,@FloorPrice,@ConditionID,@ConditionDisplayName,@ConditionDescription,@Country,@Description,@DispatchTimeMax,@HitCount,@HitCounter,@IntegratedMerchantCreditCardEnabled,@BestOfferAutoAcceptPrice,@MinimumBestOfferPrice,@StartTime,@EndTime,@ViewItemURL,@ListingDuration,@ListingEnhancement,@ListingType,@Location,@PostalCode,@LotSize,@PaymentMethods,@PayPalEmailAddress,@PrimaryCategoryId,@PrimaryCategoryName,@SecondaryCategoryID,@SecondaryCategoryName,@PrivateListing,@PrivateNotes,@SellerVacationNote,@Quantity,@QuantityAvailable,@MinimumRemnantSet,@MaximumQuantity,@QuantityAvailableHint,@StartPrice,@ReservePrice,@ReviseStatus,@ScheduleTime,@GetItFast,@ShipToLocations,@Site,@SKU,@timeLeft,@TopRatedListing,@UpdateReturnPolicy,@UUID,@WatchCount,@OutOfStockControl,@DaysToFullPayment,@SellerProvidedTitle,@SkypeContactOption,@SkypeEnabled,@SkypeID,@TaxCategory,@ItemSpecifics,@VariationSpecificsSet,@UseRecommendedProduct,@UseTaxTable,@UploadMessage,@LocalUpdateTime,@TotalFee,@StoreCategory2ID,@StoreCategoryID,@SiteID,@AdminEnded,@BidCount,@BidderCount,@BidIncrement,@ConvertedCurrentPrice,@CurrentPrice,@FinalValueFee,@HighBidder,@LeadCount,@ListingStatus,@MinimumToBid,@QuantitySold,@SoldAsBin,@QuantitySoldByPickupInStore,@ReserveMet,@SecondChanceEligible,@PromotionalOriginalPrice,@PromotionalStartTime,@PromotionalEndTime,@LocalStatus,@ErrorMessage,@BestOfferEnabled");
            sb.Append(");");
            // last_insert_rowid() is read on the same connection right after the REPLACE.
            // Selecting it from the table yields one copy per table row, and ExecuteScalar keeps
            // the first.
            sb.Append("select last_insert_rowid() from EbayItemBusinessProduct;");
            // ProLoadSeqID is sent as NULL when it is not positive. A positive value is written as
            // the row's ProLoadSeqID, so REPLACE targets the row stored under it. Enum properties
            // are stored by their ToString names, string arrays as comma-joined text (a null array
            // stays null), and LocalStatus as a byte, matching how the readers parse each one
            // back.
            param = new[]
                        {
                            new SQLiteParameter("@ProLoadSeqID", DbType.Int32){Value = item.ProLoadSeqID > 0 ? (object)item.ProLoadSeqID : DBNull.Value},
                            new SQLiteParameter("@ItemName",DbType.String,80){Value =item.ItemName},
                            new SQLiteParameter("@ItemID",DbType.String,38){Value =item.ItemID},
                            new SQLiteParameter("@Title",DbType.String,80){Value =item.Title},
                            new SQLiteParameter("@SubTitle",DbType.String,55){Value =item.SubTitle},
                            new SQLiteParameter("@Currency",DbType.String,10){Value =item.Currency.ToString()},
                            new SQLiteParameter("@AutoPay",DbType.Boolean){Value =item.AutoPay},
                            new SQLiteParameter("@LinkedPayPalAccount",DbType.Boolean){Value =item.LinkedPayPalAccount},
                            new SQLiteParameter("@DisableBuyerRequirements",DbType.Boolean){Value =item.DisableBuyerRequirements},
                            new SQLiteParameter("@MaximumBuyerPolicyViolationsCount",DbType.Int32){Value =item.MaximumBuyerPolicyViolationsCount},
                            new SQLiteParameter("@MaximumBuyerPolicyViolationsPeriod",DbType.String,10){Value =item.MaximumBuyerPolicyViolationsPeriod.ToString()},
                            new SQLiteParameter("@MaximumItemCount",DbType.Int32){Value =item.MaximumItemCount},
                            new SQLiteParameter("@MaximumItemMinimumFeedbackScore",DbType.Int32){Value =item.MaximumItemMinimumFeedbackScore},
                            new SQLiteParameter("@MaximumUnpaidItemStrikesInfoCount",DbType.Int32){Value =item.MaximumUnpaidItemStrikesInfoCount},
                            new SQLiteParameter("@MaximumUnpaidItemStrikesInfoPeriod",DbType.String,10){Value =item.MaximumUnpaidItemStrikesInfoPeriod.ToString()},
                            new SQLiteParameter("@MinimumFeedbackScore",DbType.Int32){Value =item.MinimumFeedbackScore},
                            new SQLiteParameter("@ShipToRegistrationCountry",DbType.Boolean){Value =item.ShipToRegistrationCountry},
                            new SQLiteParameter("@VerifiedMinimumFeedbackScore",DbType.Int32){Value =item.VerifiedMinimumFeedbackScore},
                            new SQLiteParameter("@VerifiedUser",DbType.Boolean){Value =item.VerifiedUser},
                            new SQLiteParameter("@ZeroFeedbackScore",DbType.Boolean){Value =item.ZeroFeedbackScore},
                            new SQLiteParameter("@BuyItNowPrice",DbType.Double){Value =item.BuyItNowPrice},
                            new SQLiteParameter("@CeilingPrice",DbType.Double){Value =item.CeilingPrice},
                            new SQLiteParameter("@FloorPrice",DbType.Double){Value =item.FloorPrice},
                            new SQLiteParameter("@ConditionID",DbType.Int32){Value =item.ConditionID},
                            new SQLiteParameter("@ConditionDisplayName",DbType.String,50){Value =item.ConditionDisplayName},
                            new SQLiteParameter("@ConditionDescription",DbType.String,1000){Value =item.ConditionDescription},
                            new SQLiteParameter("@Country",DbType.String,2){Value =item.Country},
                            new SQLiteParameter("@Description",DbType.String){Value =_imageDAL.ProccessDetailImage(item.Description,false)},
                            new SQLiteParameter("@DispatchTimeMax",DbType.Int32){Value =item.DispatchTimeMax},
                            new SQLiteParameter("@HitCount",DbType.Int32){Value =item.HitCount},
                            new SQLiteParameter("@HitCounter",DbType.String,20){Value =item.HitCounter.ToString()},
                            new SQLiteParameter("@IntegratedMerchantCreditCardEnabled",DbType.Boolean){Value =item.IntegratedMerchantCreditCardEnabled},
                            new SQLiteParameter("@BestOfferAutoAcceptPrice",DbType.Double){Value =item.BestOfferAutoAcceptPrice},
                            new SQLiteParameter("@MinimumBestOfferPrice",DbType.Double){Value =item.MinimumBestOfferPrice},
                            new SQLiteParameter("@StartTime",DbType.DateTime){Value =item.StartTime},
                            new SQLiteParameter("@EndTime",DbType.DateTime){Value =item.EndTime},
                            new SQLiteParameter("@VariationSpecificsSet",DbType.String,3000){Value =Helper.ItemAttr(item.VariationSpecificsSet)},
                            new SQLiteParameter("@ViewItemURL",DbType.String,255){Value =item.ViewItemURL},
                            new SQLiteParameter("@ListingDuration",DbType.String,20){Value =item.ListingDuration},
                            new SQLiteParameter("@ListingEnhancement",DbType.String,25){Value =item.ListingEnhancement == null?null:string.Join(",",item.ListingEnhancement)},
                            new SQLiteParameter("@ListingType",DbType.String,20){Value =item.ListingType.ToString()},
                            new SQLiteParameter("@Location",DbType.String,45){Value =item.Location},
                            new SQLiteParameter("@PostalCode",DbType.String,32){Value =item.PostalCode},
                            new SQLiteParameter("@ItemSpecifics",DbType.String,2000){Value =Helper.ItemAttr(item.ItemSpecifics)},
                            new SQLiteParameter("@LotSize",DbType.Int32){Value =item.LotSize},
                            new SQLiteParameter("@PaymentMethods",DbType.String,50){Value =item.PaymentMethods == null?null:string.Join(",",item.PaymentMethods)},
                            new SQLiteParameter("@PayPalEmailAddress",DbType.String,255){Value =item.PayPalEmailAddress},
                            new SQLiteParameter("@PrimaryCategoryId",DbType.String,10){Value =item.PrimaryCategoryId},
                            new SQLiteParameter("@PrimaryCategoryName",DbType.String,255){Value =item.PrimaryCategoryName},
                            new SQLiteParameter("@SecondaryCategoryID",DbType.String,10){Value =item.SecondaryCategoryID},
                            new SQLiteParameter("@SecondaryCategoryName",DbType.String,255){Value =item.SecondaryCategoryName},
                            new SQLiteParameter("@PrivateListing",DbType.Boolean){Value =item.PrivateListing},
                            new SQLiteParameter("@PrivateNotes",DbType.String,500){Value =item.PrivateNotes},
                            new SQLiteParameter("@SellerVacationNote",DbType.String,500){Value =item.SellerVacationNote},
                            new SQLiteParameter("@Quantity",DbType.Int32){Value =item.Quantity},
                            new SQLiteParameter("@QuantityAvailable",DbType.Int32){Value =item.QuantityAvailable},
                            new SQLiteParameter("@MinimumRemnantSet",DbType.Int32){Value =item.MinimumRemnantSet},
                            new SQLiteParameter("@MaximumQuantity",DbType.Int32){Value =item.MaximumQuantity},
                            new SQLiteParameter("@QuantityAvailableHint",DbType.String,50){Value =item.QuantityAvailableHint.ToString()},
                            new SQLiteParameter("@StartPrice",DbType.Double){Value =item.StartPrice},
                            new SQLiteParameter("@ReservePrice",DbType.Double){Value =item.ReservePrice},
                            new SQLiteParameter("@ReviseStatus",DbType.Boolean){Value =item.ReviseStatus},
                            new SQLiteParameter("@ScheduleTime",DbType.DateTime){Value =item.ScheduleTime},
                            new SQLiteParameter("@GetItFast",DbType.Boolean){Value =item.GetItFast},
                            new SQLiteParameter("@ShipToLocations",DbType.String,1000){Value =item.ShipToLocations == null?null:string.Join(",",item.ShipToLocations)},
                            new SQLiteParameter("@Site",DbType.String,15){Value =item.Site.ToString()},
                            new SQLiteParameter("@SKU",DbType.String,50){Value =item.SKU},
                            new SQLiteParameter("@timeLeft",DbType.String,50){Value =item.TimeLeft},
                            new SQLiteParameter("@TopRatedListing",DbType.Boolean){Value =item.TopRatedListing},
                            new SQLiteParameter("@UpdateReturnPolicy",DbType.Boolean){Value =item.UpdateReturnPolicy},
                            new SQLiteParameter("@UUID",DbType.String,32){Value =item.UUID},
                            new SQLiteParameter("@WatchCount",DbType.Int32){Value =item.WatchCount},
                            new SQLiteParameter("@OutOfStockControl",DbType.Boolean){Value =item.OutOfStockControl},
                            new SQLiteParameter("@DaysToFullPayment",DbType.Int32){Value =item.DaysToFullPayment},
                            new SQLiteParameter("@SellerProvidedTitle",DbType.String,80){Value =item.SellerProvidedTitle},
                            new SQLiteParameter("@SkypeContactOption",DbType.String,10){Value =item.SkypeContactOption == null?null:string.Join(",",item.SkypeContactOption)},
                            new SQLiteParameter("@SkypeEnabled",DbType.Boolean){Value =item.SkypeEnabled},
                            new SQLiteParameter("@SkypeID",DbType.String,32){Value =item.SkypeID},
                            new SQLiteParameter("@TaxCategory",DbType.String,100){Value =item.TaxCategory},
                            new SQLiteParameter("@UseRecommendedProduct",DbType.Boolean){Value =item.UseRecommendedProduct},
                            new SQLiteParameter("@UseTaxTable",DbType.Boolean){Value =item.UseTaxTable},
                            new SQLiteParameter("@UploadMessage",DbType.String,500){Value =item.UploadMessage.ToString()},
                            new SQLiteParameter("@LocalUpdateTime",DbType.DateTime){Value =item.LocalUpdateTime},
                            new SQLiteParameter("@TotalFee",DbType.Double){Value =item.TotalFee},
                            new SQLiteParameter("@StoreCategory2ID",DbType.Int64){Value =item.StoreCategory2ID},
                            new SQLiteParameter("@StoreCategoryID",DbType.Int64){Value =item.StoreCategoryID},
                            new SQLiteParameter("@SiteID",DbType.Int32){Value =item.SiteID},
                            new SQLiteParameter("@AdminEnded",DbType.Boolean){Value =item.AdminEnded},
                            new SQLiteParameter("@BidCount",DbType.Int32){Value =item.BidCount},
                            new SQLiteParameter("@BidderCount",DbType.Int64){Value =item.BidderCount},
                            new SQLiteParameter("@BidIncrement",DbType.Double){Value =item.BidIncrement},
                            new SQLiteParameter("@ConvertedCurrentPrice",DbType.Double){Value =item.ConvertedCurrentPrice},
                            new SQLiteParameter("@CurrentPrice",DbType.Double){Value =item.CurrentPrice},
                            new SQLiteParameter("@FinalValueFee",DbType.Double){Value =item.FinalValueFee},
                            new SQLiteParameter("@HighBidder",DbType.String,255){Value =item.HighBidder},
                            new SQLiteParameter("@LeadCount",DbType.Int32){Value =item.LeadCount},
                            new SQLiteParameter("@ListingStatus",DbType.String,100){Value =item.ListingStatus.ToString()},
                            new SQLiteParameter("@MinimumToBid",DbType.Double){Value =item.MinimumToBid},
                            new SQLiteParameter("@QuantitySold",DbType.Int32){Value =item.QuantitySold},
                            new SQLiteParameter("@SoldAsBin",DbType.Boolean){Value =item.SoldAsBin},
                            new SQLiteParameter("@QuantitySoldByPickupInStore",DbType.Int32){Value =item.QuantitySoldByPickupInStore},
                            new SQLiteParameter("@ReserveMet",DbType.Boolean){Value =item.ReserveMet},
                            new SQLiteParameter("@SecondChanceEligible",DbType.Boolean){Value =item.SecondChanceEligible},
                            new SQLiteParameter("@PromotionalOriginalPrice",DbType.Double){Value =item.PromotionalOriginalPrice},
                            new SQLiteParameter("@PromotionalStartTime",DbType.DateTime){Value =item.PromotionalStartTime},
                            new SQLiteParameter("@PromotionalEndTime",DbType.DateTime){Value =item.PromotionalEndTime},
                            new SQLiteParameter("@LocalStatus",DbType.Byte){Value =(byte)item.LocalStatus},
                            new SQLiteParameter("@ErrorMessage",DbType.String,1000){Value =item.ErrorMessage},
                            new SQLiteParameter("@BestOfferEnabled",DbType.Boolean){Value =item.BestOfferEnabled}

                        };
        }

        /// <summary>
        /// Writes one variation-picture header row for a listing, then the header's picture sets,
        /// using the header's new row id as their SpPictureID. VariationSpecificPictureSet is
        /// iterated without a null check, so it must be non-null.
        /// </summary>
        private void InsertSpecificPicture(EbayItemVariationSpecificPicture item, SQLiteTransaction transaction, int proLoadSeqID)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("replace into EbayItemVariationSpecificPicture(");
                sb.Append("VariationSpecificName,ProLoadSeqID");
                sb.Append(") values(");
                sb.Append("@VariationSpecificName,@ProLoadSeqID");
                sb.Append(");");
                // This select has no FROM clause. The table name therefore acts only as a column
                // alias, and the query returns exactly one row holding the id of the header just
                // written.
                sb.Append("select last_insert_rowid() EbayItemVariationSpecificPicture;");
                var param = new[]
                                {
                                    new SQLiteParameter("@VariationSpecificName", DbType.String, 40)
                                        {
                                            Value = item.VariationSpecificName
                                        },
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = proLoadSeqID}
                                };
                int speSeqId;
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    speSeqId = Convert.ToInt32(command.ExecuteScalar());
                }
                // When no positive id comes back, the picture sets are not written, and no error
                // is raised.
                if (speSeqId > 0)
                {
                    foreach (var pictureSet in item.VariationSpecificPictureSet)
                    {
                        InsertVariationSpecificPicture(pictureSet, transaction, speSeqId);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one value-to-pictures row under the header id passed as spPictureID. The pictures
        /// are stored as the comma-joined SeqIDs of their EbayPictures rows, not as URLs. On
        /// reading, GetVarPicture puts this text into URL, and DeleteProduct later parses it back
        /// into ids with ToIdList.
        /// </summary>
        private void InsertVariationSpecificPicture(EbayVariationSpecificPictureSet item, SQLiteTransaction transaction, int spPictureID)
        {
            try
            {
                var sb = new StringBuilder();
                sb.Append("replace into EbayVariationSpecificPictureSet(");
                sb.Append("SpPictureID,VariationSpecificValue,PictureURL");
                sb.Append(") values(");
                sb.Append("@SpPictureID,@VariationSpecificValue,@PictureURL");
                sb.Append(");");
                // Example: a value whose Picture list has SeqIDs 4 and 7 stores PictureURL "4,7".
                // A null Picture list stores NULL.
                var param = new[]
                                {
                                    new SQLiteParameter("@SpPictureID", DbType.Int32) {Value = spPictureID},
                                    new SQLiteParameter("@VariationSpecificValue", DbType.String, 50)
                                        {
                                            Value = item.VariationSpecificValue
                                        },
                                    new SQLiteParameter("@PictureURL", DbType.String, 2000)
                                        {
                                            Value = item.Picture == null ? null : string.Join(",", item.Picture.Select(p => p.SeqID))
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one variation row keyed by the listing id. Delete is an SQL keyword, so that
        /// column is bracketed in the column list. StatrPrice keeps the same spelling in column,
        /// parameter and property, and GetEbayAllProduct and GetVariation read it under that name.
        /// VariationSpecifics is serialized by Helper.ItemAttr, and GetVariation parses it back
        /// with the overload that takes the product.
        /// </summary>
        private void InsertItemVariation(EbayItemVariation item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayItemVariation(");
                sb.Append("ProLoadSeqID,[Delete],Quantity,QuantitySold,SKU,SoldOffeBay,SoldOneBay,OriginalRetailPrice,MinimumAdvertisedPriceExposure,MinimumAdvertisedPrice,MadeForOutletComparisonPrice,StatrPrice,VariationSpecifics");
                sb.Append(") values(");
                sb.Append("@ProLoadSeqID,@Delete,@Quantity,@QuantitySold,@SKU,@SoldOffeBay,@SoldOneBay,@OriginalRetailPrice,@MinimumAdvertisedPriceExposure,@MinimumAdvertisedPrice,@MadeForOutletComparisonPrice,@StatrPrice,@VariationSpecifics");
                sb.Append(");");
                var param = new[]
                                {
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@Delete", DbType.Boolean) {Value = item.Delete},
                                    new SQLiteParameter("@Quantity", DbType.Int32) {Value = item.Quantity},
                                    new SQLiteParameter("@QuantitySold", DbType.Int32) {Value = item.QuantitySold},
                                    new SQLiteParameter("@SKU", DbType.String, 40) {Value = item.SKU},
                                    new SQLiteParameter("@SoldOffeBay", DbType.Boolean) {Value = item.SoldOffeBay},
                                    new SQLiteParameter("@SoldOneBay", DbType.Boolean) {Value = item.SoldOneBay},
                                    new SQLiteParameter("@OriginalRetailPrice", DbType.Double)
                                        {
                                            Value = item.OriginalRetailPrice
                                        },
                                    new SQLiteParameter("@MinimumAdvertisedPriceExposure", DbType.String, 30)
                                        {
                                            Value = item.MinimumAdvertisedPriceExposure.ToString()
                                        },
                                    new SQLiteParameter("@MinimumAdvertisedPrice", DbType.Double)
                                        {
                                            Value = item.MinimumAdvertisedPrice
                                        },
                                    new SQLiteParameter("@MadeForOutletComparisonPrice", DbType.Double)
                                        {
                                            Value = item.MadeForOutletComparisonPrice
                                        },
                                    new SQLiteParameter("@StatrPrice", DbType.Double) {Value = item.StatrPrice},
                                    new SQLiteParameter("@VariationSpecifics", DbType.String, 200)
                                        {
                                            Value = Helper.ItemAttr(item.VariationSpecifics)
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// Writes the listing's picture-details row. PictureURL holds the comma-joined SeqIDs of
        /// the Picture list, for example "12,15,20". GetProductBasicInfo takes the first id for the
        /// summary picture, and DeleteProduct removes the EbayPictures rows for all of them.
        /// </summary>
        private void InsertPictureDetails(EbayItemPictureDetails item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayItemPictureDetails(");
                sb.Append("ProLoadSeqID,GalleryDuration,GalleryErrorInfo,GalleryStatus,GalleryType,GalleryURL,PhotoDisplay,PictureSource,PictureURL");
                sb.Append(") values(");
                sb.Append("@ProLoadSeqID,@GalleryDuration,@GalleryErrorInfo,@GalleryStatus,@GalleryType,@GalleryURL,@PhotoDisplay,@PictureSource,@PictureURL");
                sb.Append(");");
                // GalleryDuration, GalleryType and PhotoDisplay are stored by enum name.
                // GetPicutureDetails parses them back with Enum.Parse, so renaming those enum
                // members breaks rows that are already stored.
                var param = new[]
                                {
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@GalleryDuration", DbType.String, 15)
                                        {
                                            Value = item.GalleryDuration.ToString()
                                        },
                                    new SQLiteParameter("@GalleryErrorInfo", DbType.String, 500)
                                        {
                                            Value = item.GalleryErrorInfo
                                        },
                                    new SQLiteParameter("@GalleryStatus", DbType.String, 35)
                                        {
                                            Value = item.GalleryStatus
                                        },
                                    new SQLiteParameter("@GalleryType", DbType.String, 15)
                                        {
                                            Value = item.GalleryType.ToString()
                                        },
                                    new SQLiteParameter("@GalleryURL", DbType.String, 1024) {Value = item.GalleryURL},
                                    new SQLiteParameter("@PhotoDisplay", DbType.String, 32)
                                        {
                                            Value = item.PhotoDisplay.ToString()
                                        },
                                    new SQLiteParameter("@PictureSource", DbType.String, 10)
                                        {
                                            Value = item.PictureSource
                                        },
                                    new SQLiteParameter("@PictureURL", DbType.String, 500)
                                        {
                                            Value = item.Picture == null ? null : string.Join(",", item.Picture.Select(p => p.SeqID))
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one return-policy row under seqID. SaveReturnPolicy passes 0 to mark a reusable
        /// policy that belongs to no listing, and GetReturnPolicyDetails selects exactly the rows
        /// with ProLoadSeqID 0. All values are stored as the text given, with no enum conversion.
        /// </summary>
        private void InsertReturnPolicyDetails(EbayItemReturnPolicyDetails item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayItemReturnPolicyDetails(");
                sb.Append("ProLoadSeqID,ReturnPolicyName,Description,EAN,Refund,RefundOption,ReturnsWithin,ReturnsWithinOption,ShippingCostPaidBy,ShippingCostPaidByOption,RestockingFeeValue,RestockingFeeValueOption,ReturnsAccepted,ReturnsAcceptedOption,WarrantyDurationOption,WarrantyOfferedOption,WarrantyTypeOption");
                sb.Append(") values(");
                sb.Append("@ProLoadSeqID,@ReturnPolicyName,@Description,@EAN,@Refund,@RefundOption,@ReturnsWithin,@ReturnsWithinOption,@ShippingCostPaidBy,@ShippingCostPaidByOption,@RestockingFeeValue,@RestockingFeeValueOption,@ReturnsAccepted,@ReturnsAcceptedOption,@WarrantyDurationOption,@WarrantyOfferedOption,@WarrantyTypeOption");
                sb.Append(");");
                var param = new[]
                                {
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ReturnPolicyName", DbType.String, 80)
                                        {
                                            Value = item.ReturnPolicyName
                                        },
                                    new SQLiteParameter("@Description", DbType.String, 5000)
                                        {
                                            Value = item.Description
                                        },
                                    new SQLiteParameter("@EAN", DbType.String, 50) {Value = item.EAN},
                                    new SQLiteParameter("@Refund", DbType.String, 100) {Value = item.Refund},
                                    new SQLiteParameter("@RefundOption", DbType.String, 100)
                                        {
                                            Value = item.RefundOption
                                        },
                                    new SQLiteParameter("@ReturnsWithin", DbType.String, 50)
                                        {
                                            Value = item.ReturnsWithin
                                        },
                                    new SQLiteParameter("@ReturnsWithinOption", DbType.String, 50)
                                        {
                                            Value = item.ReturnsWithinOption
                                        },
                                    new SQLiteParameter("@ShippingCostPaidBy", DbType.String, 15)
                                        {
                                            Value = item.ShippingCostPaidBy
                                        },
                                    new SQLiteParameter("@ShippingCostPaidByOption", DbType.String, 15)
                                        {
                                            Value = item.ShippingCostPaidByOption
                                        },
                                    new SQLiteParameter("@RestockingFeeValue", DbType.String, 15)
                                        {
                                            Value = item.RestockingFeeValue
                                        },
                                    new SQLiteParameter("@RestockingFeeValueOption", DbType.String, 15)
                                        {
                                            Value = item.RestockingFeeValueOption
                                        },
                                    new SQLiteParameter("@ReturnsAccepted", DbType.String, 50)
                                        {
                                            Value = item.ReturnsAccepted
                                        },
                                    new SQLiteParameter("@ReturnsAcceptedOption", DbType.String, 50)
                                        {
                                            Value = item.ReturnsAcceptedOption
                                        },
                                    new SQLiteParameter("@WarrantyDurationOption", DbType.String, 15)
                                        {
                                            Value = item.WarrantyDurationOption
                                        },
                                    new SQLiteParameter("@WarrantyOfferedOption", DbType.String, 50)
                                        {
                                            Value = item.WarrantyOfferedOption
                                        },
                                    new SQLiteParameter("@WarrantyTypeOption", DbType.String, 50)
                                        {
                                            Value = item.WarrantyTypeOption
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the package dimensions and weight row under the listing id. MeasurementUnit is
        /// stored by enum name, and GetPackageDetails reads it back with Enum.Parse without an
        /// empty check, so the column must always hold a valid name.
        /// </summary>
        private void InsertPackageDetails(EbayItemPackageDetails item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayItemPackageDetails(");
                sb.Append("ProLoadSeqID,MeasurementUnit,PackageDepth,PackageLength,PackageWidth,ShippingIrregular,ShippingPackage,WeightMajor,WeightMinor");
                sb.Append(") values(");
                sb.Append("@ProLoadSeqID,@MeasurementUnit,@PackageDepth,@PackageLength,@PackageWidth,@ShippingIrregular,@ShippingPackage,@WeightMajor,@WeightMinor");
                sb.Append(");");
                var param = new[]
                                {
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@MeasurementUnit", DbType.String, 15)
                                        {
                                            Value = item.MeasurementUnit.ToString()
                                        },
                                    new SQLiteParameter("@PackageDepth", DbType.Decimal) {Value = item.PackageDepth},
                                    new SQLiteParameter("@PackageLength", DbType.Decimal) {Value = item.PackageLength},
                                    new SQLiteParameter("@PackageWidth", DbType.Decimal) {Value = item.PackageWidth},
                                    new SQLiteParameter("@ShippingIrregular", DbType.Boolean)
                                        {
                                            Value = item.ShippingIrregular
                                        },
                                    new SQLiteParameter("@ShippingPackage", DbType.String, 50)
                                        {
                                            Value = item.ShippingPackage
                                        },
                                    new SQLiteParameter("@WeightMajor", DbType.Decimal) {Value = item.WeightMajor},
                                    new SQLiteParameter("@WeightMinor", DbType.Decimal) {Value = item.WeightMinor}
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes the shipping row, reads its new id into item.SeqID, then writes each domestic and
        /// international service option with that id as ShippingSeqID. Because the id is written
        /// back onto the caller's object, a loaded product's ShippingDetails.SeqID is what
        /// DeleteProduct uses to find those options. seqID is the listing id, or 0 when
        /// SaveShipping stores a standalone record.
        /// </summary>
        private void InsertShippingDetails(EbayItemShippingDetails item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // ShippingSeqID is not in the column list. Child rows use the value returned by
                // the last_insert_rowid select appended below, and GetShippingDetail reads the
                // stored ShippingSeqID column back as SeqID.
                sb.Append("replace into EbayItemShippingDetails(");
                sb.Append("ProLoadSeqID,ShippingName,ApplyShippingDiscount,CODCost,ExcludeShipToLocation,GlobalShipping,SellerExcludeShipToLocationsPreference,ShippingType,InsuranceFee,InsuranceOption,InternationalPromotionalShippingDiscount,InternationalPackagingHandlingCosts,MeasurementUnit,OriginatingPostalCode,PackageDepth,PackageLength,PackageWidth,PackagingHandlingCosts,ShippingIrregular,ShippingPackage,WeightMajor,WeightMinor,PaymentInstructions,PromotionalShippingDiscount,DomesticRateTable,InternationalRateTable,SalesTaxPercent,SalesTaxState,ShippingIncludedInTax,ShippingDiscountProfileID");
                sb.Append(") values(");
                sb.Append("@ProLoadSeqID,@ShippingName,@ApplyShippingDiscount,@CODCost,@ExcludeShipToLocation,@GlobalShipping,@SellerExcludeShipToLocationsPreference,@ShippingType,@InsuranceFee,@InsuranceOption,@InternationalPromotionalShippingDiscount,@InternationalPackagingHandlingCosts,@MeasurementUnit,@OriginatingPostalCode,@PackageDepth,@PackageLength,@PackageWidth,@PackagingHandlingCosts,@ShippingIrregular,@ShippingPackage,@WeightMajor,@WeightMinor,@PaymentInstructions,@PromotionalShippingDiscount,@DomesticRateTable,@InternationalRateTable,@SalesTaxPercent,@SalesTaxState,@ShippingIncludedInTax,@ShippingDiscountProfileID");
                sb.Append(");");
                sb.Append("select last_insert_rowid() from EbayItemShippingDetails;");
                var param = new[]
                                {
                                    new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ShippingName", DbType.String, 80)
                                        {
                                            Value = item.ShippingName
                                        },
                                    new SQLiteParameter("@ApplyShippingDiscount", DbType.Boolean)
                                        {
                                            Value = item.ApplyShippingDiscount
                                        },
                                    new SQLiteParameter("@CODCost", DbType.Double) {Value = item.CODCost},
                                    new SQLiteParameter("@ExcludeShipToLocation", DbType.String, 500)
                                        {
                                            Value = item.ExcludeShipToLocation == null ? null : string.Join(",",item.ExcludeShipToLocation)
                                        },
                                    new SQLiteParameter("@GlobalShipping", DbType.Boolean)
                                        {
                                            Value = item.GlobalShipping
                                        },
                                    new SQLiteParameter("@SellerExcludeShipToLocationsPreference", DbType.Boolean)
                                        {
                                            Value = item.SellerExcludeShipToLocationsPreference
                                        },
                                    new SQLiteParameter("@ShippingType", DbType.String, 50)
                                        {
                                            Value = item.ShippingType.ToString()
                                        },
                                    new SQLiteParameter("@InsuranceFee", DbType.Double) {Value = item.InsuranceFee},
                                    new SQLiteParameter("@InsuranceOption", DbType.String, 50)
                                        {
                                            Value = item.InsuranceOption.ToString()
                                        },
                                    new SQLiteParameter("@InternationalPromotionalShippingDiscount", DbType.Boolean)
                                        {
                                            Value = item.InternationalPromotionalShippingDiscount
                                        },
                                    new SQLiteParameter("@InternationalPackagingHandlingCosts", DbType.Double)
                                        {
                                            Value = item.InternationalPackagingHandlingCosts
                                        },
                                    new SQLiteParameter("@MeasurementUnit", DbType.String, 20)
                                        {
                                            Value = item.MeasurementUnit.ToString()
                                        },
                                    new SQLiteParameter("@OriginatingPostalCode", DbType.String, 32)
                                        {
                                            Value = item.OriginatingPostalCode
                                        },
                                    new SQLiteParameter("@PackageDepth", DbType.Decimal) {Value = item.PackageDepth},
                                    new SQLiteParameter("@PackageLength", DbType.Decimal) {Value = item.PackageLength},
                                    new SQLiteParameter("@PackageWidth", DbType.Decimal) {Value = item.PackageWidth},
                                    new SQLiteParameter("@PackagingHandlingCosts", DbType.Double)
                                        {
                                            Value = item.PackagingHandlingCosts
                                        },
                                    new SQLiteParameter("@ShippingIrregular", DbType.Boolean)
                                        {
                                            Value = item.ShippingIrregular
                                        },
                                    new SQLiteParameter("@ShippingPackage", DbType.String, 50)
                                        {
                                            Value = item.ShippingPackage
                                        },
                                    new SQLiteParameter("@WeightMajor", DbType.Decimal) {Value = item.WeightMajor},
                                    new SQLiteParameter("@WeightMinor", DbType.Decimal) {Value = item.WeightMinor},
                                    new SQLiteParameter("@PaymentInstructions", DbType.String, 1000)
                                        {
                                            Value = item.PaymentInstructions
                                        },
                                    new SQLiteParameter("@PromotionalShippingDiscount", DbType.Boolean)
                                        {
                                            Value = item.PromotionalShippingDiscount
                                        },
                                    new SQLiteParameter("@DomesticRateTable", DbType.String, 50)
                                        {
                                            Value = item.DomesticRateTable
                                        },
                                    new SQLiteParameter("@InternationalRateTable", DbType.String, 50)
                                        {
                                            Value = item.InternationalRateTable
                                        },
                                    new SQLiteParameter("@SalesTaxPercent", DbType.Double)
                                        {
                                            Value = item.SalesTaxPercent
                                        },
                                    new SQLiteParameter("@SalesTaxState", DbType.String, 100)
                                        {
                                            Value = item.SalesTaxState
                                        },
                                    new SQLiteParameter("@ShippingIncludedInTax", DbType.Boolean)
                                        {
                                            Value = item.ShippingIncludedInTax
                                        },
                                    new SQLiteParameter("@ShippingDiscountProfileID", DbType.String, 100)
                                        {
                                            Value = item.ShippingDiscountProfileID
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    // ExecuteScalar returns the first row of the appended last_insert_rowid
                    // select. Storing it on item makes it available to the option inserts that
                    // follow.
                    item.SeqID = Convert.ToInt32(command.ExecuteScalar());
                }
                // Options are written only when a positive id came back. A null option array is
                // skipped, and an empty one inserts nothing.
                if (item.SeqID > 0)
                {
                    if (item.ShippingServiceOptions != null)
                    {
                        foreach (var service in item.ShippingServiceOptions)
                        {
                            InsertShippingServiceOptions(service, transaction, item.SeqID);
                        }
                    }
                    if (item.InternationalShippingServiceOption != null)
                    {
                        foreach (var temp in item.InternationalShippingServiceOption)
                        {
                            InsertInternationalShipping(temp, transaction, item.SeqID);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one domestic service option under the shipping row's id (ShippingSeqID), not
        /// under the listing id. GetShippingServices later finds these rows by that id, and
        /// DeleteProduct removes them by the same key.
        /// </summary>
        private void InsertShippingServiceOptions(EbayItemShippingServiceOptions item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayShippingServiceOptions(");
                sb.Append("ShippingSeqID,ExpeditedService,FreeShipping,ImportCharge,LocalPickup,ShippingInsuranceCost,ShippingService,ShippingServiceAdditionalCost,ShippingServiceCost,ShippingServicePriority,ShippingSurcharge,ShippingTimeMax,ShippingTimeMin");
                sb.Append(") values(");
                sb.Append("@ShippingSeqID,@ExpeditedService,@FreeShipping,@ImportCharge,@LocalPickup,@ShippingInsuranceCost,@ShippingService,@ShippingServiceAdditionalCost,@ShippingServiceCost,@ShippingServicePriority,@ShippingSurcharge,@ShippingTimeMax,@ShippingTimeMin");
                sb.Append(");");
                var param = new[]
                                {
                                    new SQLiteParameter("@ShippingSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ExpeditedService", DbType.Boolean)
                                        {
                                            Value = item.ExpeditedService
                                        },
                                    new SQLiteParameter("@FreeShipping", DbType.Boolean)
                                        {
                                            Value = item.FreeShipping
                                        },
                                    new SQLiteParameter("@ImportCharge", DbType.Double) {Value = item.ImportCharge},
                                    new SQLiteParameter("@LocalPickup", DbType.Boolean) {Value = item.LocalPickup},
                                    new SQLiteParameter("@ShippingInsuranceCost", DbType.Double)
                                        {
                                            Value = item.ShippingInsuranceCost
                                        },
                                    new SQLiteParameter("@ShippingService", DbType.String, 225)
                                        {
                                            Value = item.ShippingService
                                        },
                                    new SQLiteParameter("@ShippingServiceAdditionalCost", DbType.Double)
                                        {
                                            Value = item.ShippingServiceAdditionalCost
                                        },
                                    new SQLiteParameter("@ShippingServiceCost", DbType.Double)
                                        {
                                            Value = item.ShippingServiceCost
                                        },
                                    new SQLiteParameter("@ShippingServicePriority", DbType.Int32)
                                        {
                                            Value = item.ShippingServicePriority
                                        },
                                    new SQLiteParameter("@ShippingSurcharge", DbType.Double)
                                        {
                                            Value = item.ShippingSurcharge
                                        },
                                    new SQLiteParameter("@ShippingTimeMax", DbType.Int32)
                                        {
                                            Value = item.ShippingTimeMax
                                        },
                                    new SQLiteParameter("@ShippingTimeMin", DbType.Int32)
                                        {
                                            Value = item.ShippingTimeMin
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one international service option under the shipping row's id. ShipToLocation is
        /// flattened to its ShippingLocation strings joined by commas, so locations "A" and "B"
        /// become "A,B". GetInternationShipping splits that text back into one
        /// EbayShippingLocationDetails per entry.
        /// </summary>
        private void InsertInternationalShipping(EbayItemInternationalShippingServiceOptions item, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into InternationalShippingServiceOption(");
                sb.Append("ShippingSeqID,ImportCharge,ShippingInsuranceCost,ShippingService,ShippingServiceAdditionalCost,ShippingServiceCost,ShippingServicePriority,ShipToLocation");
                sb.Append(") values(");
                sb.Append("@ShippingSeqID,@ImportCharge,@ShippingInsuranceCost,@ShippingService,@ShippingServiceAdditionalCost,@ShippingServiceCost,@ShippingServicePriority,@ShipToLocation");
                sb.Append(");");
                var param = new[]
                                {
                                    new SQLiteParameter("@ShippingSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ImportCharge", DbType.Double) {Value = item.ImportCharge},
                                    new SQLiteParameter("@ShippingInsuranceCost", DbType.Double)
                                        {
                                            Value = item.ShippingInsuranceCost
                                        },
                                    new SQLiteParameter("@ShippingService", DbType.String, 225)
                                        {
                                            Value = item.ShippingService
                                        },
                                    new SQLiteParameter("@ShippingServiceAdditionalCost", DbType.Double)
                                        {
                                            Value = item.ShippingServiceAdditionalCost
                                        },
                                    new SQLiteParameter("@ShippingServiceCost", DbType.Double)
                                        {
                                            Value = item.ShippingServiceCost
                                        },
                                    new SQLiteParameter("@ShippingServicePriority", DbType.Int32)
                                        {
                                            Value = item.ShippingServicePriority
                                        },
                                    new SQLiteParameter("@ShipToLocation", DbType.String, 2000)
                                        {
                                            Value = item.ShipToLocation == null ? null :
                                                    string.Join(",", item.ShipToLocation.Select(val => val.ShippingLocation))
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Rewrites one listing and all its children in one locked transaction and returns the same
        /// product object, whose LocalUpdateTime updateProduct has set to the current time. On any
        /// failure the transaction is rolled back and the exception rethrown. The lock is released
        /// in finally.
        /// </summary>
        public EbayItemBusinessProduct UpdateEbayProduct(EbayItemBusinessProduct product)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    // The lock is fetched by shop name and awaited after the transaction begins,
                    // the same order the save methods use.
                    var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
                    locakHandel.WaitOne();
                    try
                    {
                        updateProduct(product, Transaction);
                        Transaction.Commit();
                        return product;
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        locakHandel.Set();
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// First loads the stored version of the product, because the delete script must target the
        /// child rows and picture ids that exist in the database, not those on the incoming object.
        /// It then REPLACEs the main row from the incoming product, runs the delete script built
        /// from the stored version, and re-inserts the incoming children. The product must already
        /// exist, since GetProduct returns null for an unknown ProLoadSeqID and DeleteProduct reads
        /// members of its argument.
        /// </summary>
        private void updateProduct(EbayItemBusinessProduct product, SQLiteTransaction transaction)
        {
            // The time is stamped before ReplaceItemParam reads the product, so the stored
            // LocalUpdateTime is the time of this update.
            product.LocalUpdateTime = DateTime.Now;
            var isRecreate = false;
            // The stored version is read before the REPLACE, so its child ids are captured before
            // anything changes in this transaction. GetShippAndVarTable supplies the full option
            // and picture-set tables that GetProduct joins against.
            var DBProduct =
                GetProduct(product.ProLoadSeqID, transaction.Connection,
                           GetShippAndVarTable(transaction.Connection));
            StringBuilder sb;
            SQLiteParameter[] param;
            // The main row is rewritten from the incoming product through the same statement the
            // insert path uses. With a positive ProLoadSeqID, REPLACE targets the row already
            // stored under that id.
            ReplaceItemParam(product, out sb, out param);
            using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                Helper.AddParameter(command, param);
                // The returned id is not read afterwards. The product keeps the ProLoadSeqID it
                // came with, and SaveOtherData uses that as the foreign key.
                var seqId = Convert.ToInt32(command.ExecuteScalar());
            }
            {
                // The script deletes the stored children and the picture rows they reference, but
                // not the main row just written. isRecreate is true when ExecuteNonQuery reports
                // more than zero affected rows.
                var deleteSql = DeleteProduct(DBProduct);
                using (var command = new SQLiteCommand(deleteSql.ToString(), transaction.Connection, transaction))
                {
                    isRecreate = command.ExecuteNonQuery() > 0;
                }
                if (isRecreate)
                {
                    // The incoming children are inserted only when the delete reported affected
                    // rows. They go in under the product's existing ProLoadSeqID.
                    SaveOtherData(product, transaction);
                }
            }
        }

        /// <summary>
        /// Updates several listings in one locked transaction, in array order. A failure on any
        /// product rolls back the whole batch, including the products updated before it.
        /// </summary>
        public void UpdateEbayProducts(EbayItemBusinessProduct[] products)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
                    locakHandel.WaitOne();
                    try
                    {
                        foreach (var product in products)
                        {
                            updateProduct(product, Transaction);
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        locakHandel.Set();
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Updates only ListingStatus, LocalUpdateTime and EndTime of one listing, matched by its
        /// SeqID against ProLoadSeqID. There is no transaction, and child rows are untouched. The
        /// lock is acquired before the connection opens and released in finally. An unknown SeqID
        /// updates no row and raises no error.
        /// </summary>
        public void UpdateEbayOnlyProduct(EbayProductBasicInfo product)
        {
            var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            locakHandel.WaitOne();
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    // The caller's object gets the same timestamp that is written as
                    // LocalUpdateTime, so it matches the stored row afterwards.
                    product.UpdateTime = DateTime.Now;
                    StringBuilder sb = new StringBuilder();
                    sb.Append("update EbayItemBusinessProduct set ");
                    sb.Append("ListingStatus=@ListingStatus,");
                    sb.Append("LocalUpdateTime=@LocalUpdateTime,");
                    sb.Append("EndTime=@EndTime ");
                    sb.Append(" where ProLoadSeqID=@ProLoadSeqID;");
                    // ListingStatus is stored by enum name, the same form ReplaceItemParam writes
                    // and GetProductBasicInfo parses.
                    var param = new[]
                                    {
                                        new SQLiteParameter("@ListingStatus", DbType.String, 100)
                                            {Value = product.ListingStatus.ToString()},
                                        new SQLiteParameter("@LocalUpdateTime", DbType.DateTime)
                                            {
                                                Value = product.UpdateTime
                                            },
                                        new SQLiteParameter("@EndTime", DbType.DateTime) {Value =product.EndTime},
                                        new SQLiteParameter("@ProLoadSeqID", DbType.Int32) {Value = product.SeqID}
                                    };
                    using (var command = conn.CreateCommand())
                    {
                        command.CommandType = CommandType.Text;
                        command.CommandText = sb.ToString();
                        Helper.AddParameter(command, param);
                        command.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    locakHandel.Set();
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Turns a comma-separated id string into a comma-separated list of parsed integers,
        /// dropping blanks and anything int.TryParse rejects. Example: " 3, x,5" gives "3,5", and
        /// null or empty input gives an empty string. DeleteProduct splices the result into IN
        /// lists, so only parsed integers from these stored strings reach the SQL text.
        /// </summary>
        private static string ToIdList(string ids)
        {
            var list = new List<int>();
            if (!string.IsNullOrEmpty(ids))
            {
                foreach (var part in ids.Split(','))
                {
                    int id;
                    // Trim lets entries with spaces around them, such as " 3", still parse as
                    // numbers.
                    if (int.TryParse(part.Trim(), out id))
                        list.Add(id);
                }
            }
            return string.Join(",", list);
        }

        /// <summary>
        /// Builds, without executing, a script that deletes a listing's child rows and the
        /// EbayPictures rows they reference. The main listing row is not part of it. It relies on a
        /// product as loaded by GetProduct: PictureDetails.URL and each picture set's URL hold the
        /// stored id lists, and ShippingDetails.SeqID keys the service options. ShippingDetails
        /// must be non-null because its SeqID is read unconditionally. All ids are integers
        /// formatted into the text, so no parameters are needed.
        /// </summary>
        private static StringBuilder DeleteProduct(EbayItemBusinessProduct product)
        {
            StringBuilder sb = new StringBuilder();
            // Variation picture headers, their picture sets, and the pictures those sets reference
            // are deleted only for listings whose ListingType is Chinese. For other types these
            // rows are left in place.
            if (product.ListingType == EbayListingTypeCode.Chinese)
            {
                sb.AppendFormat("delete from EbayItemVariationSpecificPicture where ProLoadSeqID={0};", product.ProLoadSeqID);
                if (product.VariationSpecificPicture != null && product.VariationSpecificPicture.Count() > 0)
                {
                    // The header SeqIDs form the IN list for the picture sets; for example,
                    // headers 5 and 8 give "in(5,8)". A header collection that exists but is empty
                    // skips this block.
                    var speSeqId = string.Join(",", product.VariationSpecificPicture.Select(v => v.SeqID));
                    sb.AppendFormat(
                        "delete from EbayVariationSpecificPictureSet where SpPictureID in({0});",
                        speSeqId);
                    foreach (var sp in product.VariationSpecificPicture)
                    {
                        // Each set's URL is the id text that GetVarPicture loaded, and ToIdList
                        // reduces it to parsed integers before it enters the SQL.
                        foreach (var pic in sp.VariationSpecificPictureSet)
                        {
                            sb.AppendFormat("delete from EbayPictures where SeqID in({0});", ToIdList(pic.URL));
                        }
                    }
                }
            }
            // The listing's own picture files are deleted for every listing type, using the id
            // string that InsertPictureDetails stored in PictureURL.
            if (product.PictureDetails != null)
                sb.AppendFormat("delete from EbayPictures where SeqID in({0});", ToIdList(product.PictureDetails.URL));
            // These child tables are keyed directly by the listing id, so no loaded child ids are
            // needed to delete them.
            sb.AppendFormat("delete from EbayItemVariation where ProLoadSeqID={0};", product.ProLoadSeqID);
            sb.AppendFormat("delete from EbayItemPictureDetails where ProLoadSeqID={0};", product.ProLoadSeqID);
            sb.AppendFormat("delete from EbayItemReturnPolicyDetails where ProLoadSeqID={0};", product.ProLoadSeqID);
            sb.AppendFormat("delete from EbayItemPackageDetails where ProLoadSeqID={0};", product.ProLoadSeqID);
            // Service options are keyed by the shipping row's id, not the listing id. That is why
            // they are deleted by ShippingDetails.SeqID before the shipping row itself is removed.
            sb.AppendFormat("delete from EbayShippingServiceOptions where ShippingSeqID={0};",
                            product.ShippingDetails.SeqID);
            sb.AppendFormat("delete from InternationalShippingServiceOption where ShippingSeqID={0};",
                            product.ShippingDetails.SeqID);
            sb.AppendFormat("delete from EbayItemShippingDetails where ProLoadSeqID={0};", product.ProLoadSeqID);
            return sb;
        }

        /// <summary>
        /// Deletes one listing and its children in one transaction, using the ids carried by the
        /// given object. It does not reload the product, so URL lists and ShippingDetails.SeqID
        /// must already be populated, as they are on objects from GetOneItem or
        /// GetDetailProductList. It does not take the shop lock.
        /// </summary>
        public void DeleteEbayProduct(EbayItemBusinessProduct item)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (var Transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        // The main-row delete is appended after the child deletes, so children and
                        // parent go in one ExecuteNonQuery and one transaction.
                        StringBuilder sb = DeleteProduct(item);
                        sb.AppendFormat("delete from EbayItemBusinessProduct where ProLoadSeqID={0};",
                                        item.ProLoadSeqID);
                        using (var command = new SQLiteCommand(sb.ToString(), Transaction.Connection, Transaction))
                        {
                            command.CommandType = CommandType.Text;
                            command.ExecuteNonQuery();
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Deletes several listings given as summaries, all in one transaction. Each summary's
        /// SeqID is reloaded through GetProduct to get the child ids DeleteProduct needs, and the
        /// main-row delete is appended to each script. A SeqID with no stored row makes GetProduct
        /// return null, and the call then fails and rolls back.
        /// </summary>
        public void DeleteEbayProduct(EbayProductBasicInfo[] item)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var ebayItem in item)
                        {
                            // The shared option and picture-set tables are re-read for every
                            // summary. Each read runs on the transaction's connection, so it sees
                            // rows deleted earlier in this loop.
                            var proudct =
                                GetProduct(ebayItem.SeqID, Connection, GetShippAndVarTable(Transaction.Connection));
                            var sb = DeleteProduct(proudct);
                            sb.AppendFormat("delete from EbayItemBusinessProduct where ProLoadSeqID={0};", proudct.ProLoadSeqID);
                            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), Transaction.Connection, Transaction))
                            {
                                command.CommandType = CommandType.Text;
                                command.ExecuteNonQuery();
                            }
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 保存运输
        /// </summary>
        /// <param name="shipping">运输</param>
        public void SaveShipping(EbayItemShippingDetails shipping)
        {
            // Stores the record with ProLoadSeqID 0, the marker GetShippingDetails filters on,
            // which keeps it apart from listing shipping rows. InsertShippingDetails writes the
            // new row id into shipping.SeqID. If an insert fails, the transaction is disposed by
            // its using block without a commit.
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                try
                {
                    using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                    {
                        // Passing 0 as the listing id makes this a standalone record. Its service
                        // options still receive the new shipping id.
                        InsertShippingDetails(shipping, Transaction, 0);
                        Transaction.Commit();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// 保存退货政策
        /// </summary>
        /// <param name="returnPolicy">退货政策</param>
        public void SaveReturnPolicy(EbayItemReturnPolicyDetails returnPolicy)
        {
            // Stores the policy with ProLoadSeqID 0 so GetReturnPolicyDetails lists it among the
            // standalone policies. If the insert fails, the transaction is disposed by its using
            // block without a commit.
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                try
                {
                    using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                    {
                        InsertReturnPolicyDetails(returnPolicy, Transaction, 0);
                        Transaction.Commit();
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    Connection.Close();
                }
            }
        }

        /// <summary>
        /// Loads every standalone shipping record (ProLoadSeqID 0) with its domestic and
        /// international options while holding the shop lock. Both option tables are read in full
        /// and matched to each record by ShippingSeqID in GetShippingDetail. Returns an empty array
        /// when no standalone record exists.
        /// </summary>
        public EbayItemShippingDetails[] GetShippingDetails()
        {
            var locakHandel = Helper.GetCurrentDBLock(CurrentShop.SHOP_NAME);
            locakHandel.WaitOne();
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (var command = conn.CreateCommand())
                    {
                        var sb = new StringBuilder();
                        // Only the first query is filtered. The option queries return the options
                        // of every shipping row, including those that belong to listings.
                        sb.Append("select * from EbayItemShippingDetails where ProLoadSeqID=0;");
                        sb.Append("select * from EbayShippingServiceOptions;");
                        sb.Append("select * from InternationalShippingServiceOption;");
                        using (var set = Helper.GetDataSet(sb.ToString(), command, null, CommandType.Text))
                        {
                            using (var top = set.Tables[0])
                            {
                                using (var itemtable = set.Tables[1])
                                {
                                    using (var intetable = set.Tables[2])
                                    {
                                        var shippingList = new List<EbayItemShippingDetails>();
                                        foreach (DataRow dr in top.Rows)
                                        {
                                            shippingList.Add(GetShippingDetail(dr, itemtable, intetable));
                                        }
                                        return shippingList.ToArray();
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    locakHandel.Set();
                    conn.Close();
                }
            }
        }

        private EbayItemShippingDetails GetShippingDetail(DataRow dr, DataTable inlandTable,
                                                                 DataTable internationTable)
        {
            var shipping = new EbayItemShippingDetails();
            if ((dr["ApplyShippingDiscount"].ToString() != "" && dr["ApplyShippingDiscount"] != DBNull.Value))
                shipping.ApplyShippingDiscount = (Convert.ToBoolean(dr["ApplyShippingDiscount"]));
            if ((dr["CODCost"].ToString() != null))
                shipping.CODCost = (Convert.ToDouble(dr["CODCost"]));
            if ((dr["DomesticRateTable"].ToString() != null))
                shipping.DomesticRateTable = (dr["DomesticRateTable"].ToString());
            // ExcludeShipToLocation is split back on commas only when the text is non-empty, so a
            // NULL or empty column leaves the array unset, mirroring the null check used when it
            // is written.
            if ((dr["ExcludeShipToLocation"].ToString() != null && dr["ExcludeShipToLocation"].ToString() != ""))
                shipping.ExcludeShipToLocation =
                    (dr["ExcludeShipToLocation"].ToString().Split(new[] { ',' }));
            if ((dr["GlobalShipping"].ToString() != "" && dr["GlobalShipping"] != DBNull.Value))
                shipping.GlobalShipping = (Convert.ToBoolean(dr["GlobalShipping"]));
            if ((dr["InsuranceFee"].ToString() != null))
                shipping.InsuranceFee = (Convert.ToDouble(dr["InsuranceFee"]));
            // InsuranceOption, MeasurementUnit and ShippingType are stored by enum name and parsed
            // with Enum.Parse, which throws on an empty string. These columns must therefore hold
            // a member name of the matching enum.
            if ((dr["InsuranceOption"].ToString() != null))
                shipping.InsuranceOption =
                    ((InsuranceOptionCodeType)
                     (Enum.Parse(typeof(InsuranceOptionCodeType), dr["InsuranceOption"].ToString())));
            if ((dr["InternationalPackagingHandlingCosts"].ToString() != null))
                shipping.InternationalPackagingHandlingCosts =
                    (Convert.ToDouble(dr["InternationalPackagingHandlingCosts"]));
            if ((dr["InternationalPromotionalShippingDiscount"] != DBNull.Value &&
                 dr["InternationalPromotionalShippingDiscount"].ToString() != ""))
                shipping.InternationalPromotionalShippingDiscount =
                    (Convert.ToBoolean(dr["InternationalPromotionalShippingDiscount"]));
            if ((dr["InternationalRateTable"].ToString() != null))
                shipping.InternationalRateTable = (dr["InternationalRateTable"].ToString());
            if ((dr["MeasurementUnit"].ToString() != null))
                shipping.MeasurementUnit =
                    ((EbayMeasurementSystemCode)
                     (Enum.Parse(typeof(EbayMeasurementSystemCode), dr["MeasurementUnit"].ToString())));
            if ((dr["OriginatingPostalCode"].ToString() != null))
                shipping.OriginatingPostalCode = (dr["OriginatingPostalCode"].ToString());
            if ((dr["PackageDepth"].ToString() != null))
                shipping.PackageDepth = (Convert.ToDecimal(dr["PackageDepth"]));
            if ((dr["PackageLength"].ToString() != null))
                shipping.PackageLength = (Convert.ToDecimal(dr["PackageLength"]));
            if ((dr["PackageWidth"].ToString() != null))
                shipping.PackageWidth = (Convert.ToDecimal(dr["PackageWidth"]));
            if ((dr["PackagingHandlingCosts"].ToString() != null))
                shipping.PackagingHandlingCosts = (Convert.ToDouble(dr["PackagingHandlingCosts"]));
            if ((dr["PaymentInstructions"].ToString() != null))
                shipping.PaymentInstructions = (dr["PaymentInstructions"].ToString());
            if ((dr["PromotionalShippingDiscount"].ToString() != "" && dr["PromotionalShippingDiscount"] != DBNull.Value))
                shipping.PromotionalShippingDiscount =
                    (Convert.ToBoolean(dr["PromotionalShippingDiscount"]));
            if ((dr["SalesTaxPercent"].ToString() != null))
                shipping.SalesTaxPercent = (Convert.ToDouble(dr["SalesTaxPercent"]));
            if ((dr["SalesTaxState"].ToString() != null))
                shipping.SalesTaxState = (dr["SalesTaxState"].ToString());
            if ((dr["SellerExcludeShipToLocationsPreference"].ToString() != "" &&
                 dr["SellerExcludeShipToLocationsPreference"] != DBNull.Value))
                shipping.SellerExcludeShipToLocationsPreference =
                    (Convert.ToBoolean(dr["SellerExcludeShipToLocationsPreference"]));
            // ShippingSeqID is the shipping row's own id. Its option rows reference it, and the
            // option lookups below filter on it.
            if ((dr["ShippingSeqID"].ToString() != null))
                shipping.SeqID = (Convert.ToInt32(dr["ShippingSeqID"]));
            if ((dr["ShippingDiscountProfileID"].ToString() != null))
                shipping.ShippingDiscountProfileID = (dr["ShippingDiscountProfileID"].ToString());
            if ((dr["ShippingIncludedInTax"].ToString() != "" && dr["ShippingIncludedInTax"] != DBNull.Value))
                shipping.ShippingIncludedInTax = (Convert.ToBoolean(dr["ShippingIncludedInTax"]));
            if ((dr["ShippingIrregular"].ToString() != null && dr["ShippingIrregular"] !=DBNull.Value))
                shipping.ShippingIrregular = (Convert.ToBoolean(dr["ShippingIrregular"]));
            if ((dr["ShippingName"].ToString() != null))
                shipping.ShippingName = (dr["ShippingName"].ToString());
            if ((dr["ShippingPackage"].ToString() != "" && dr["ShippingPackage"] != DBNull.Value))
                shipping.ShippingPackage = (dr["ShippingPackage"].ToString());
            if ((dr["ShippingType"].ToString() != null))
                shipping.ShippingType =
                    ((EbayShippingTypeCode)
                     (Enum.Parse(typeof(EbayShippingTypeCode), dr["ShippingType"].ToString())));
            if ((dr["WeightMajor"].ToString() != null))
                shipping.WeightMajor = (Convert.ToDecimal(dr["WeightMajor"]));
            if ((dr["WeightMinor"].ToString() != null))
                shipping.WeightMinor = (Convert.ToDecimal(dr["WeightMinor"]));
            // Options are looked up only for a non-zero id. Otherwise both option arrays stay at
            // their defaults.
            if (shipping.SeqID != 0)
            {
                GetShippingServices(inlandTable, shipping);
                GetInternationShippings(internationTable, shipping);
            }
            return shipping;
        }

        /// <summary>
        /// Filters the preloaded domestic option table to the rows whose ShippingSeqID equals
        /// shipping.SeqID; SeqID 42, for example, gives the filter "ShippingSeqID = 42". An array
        /// is assigned either way, empty when nothing matches.
        /// </summary>
        private void GetShippingServices(DataTable inlandTable, EbayItemShippingDetails shipping)
        {
            IList<EbayItemShippingServiceOptions> list = new List<EbayItemShippingServiceOptions>();
            DataRow[] foundRows =
                inlandTable.Select("ShippingSeqID = " + shipping.SeqID);
            foreach (DataRow dr in foundRows)
            {
                list.Add(GetShippingService(dr));
            }
            shipping.ShippingServiceOptions = list.ToArray();
        }

        /// <summary>
        /// Same join as GetShippingServices, against the international option table. No matching
        /// rows leaves an empty array.
        /// </summary>
        private void GetInternationShippings(DataTable internationTable, EbayItemShippingDetails shipping)
        {
            IList<EbayItemInternationalShippingServiceOptions> list =
                new List<EbayItemInternationalShippingServiceOptions>();
            DataRow[] foundRows =
                internationTable.Select("ShippingSeqID=" + shipping.SeqID);
            foreach (DataRow dr in foundRows)
            {
                list.Add(GetInternationShipping(dr));
            }
            shipping.InternationalShippingServiceOption = (list.ToArray());
        }

        /// <summary>
        /// Maps one international option row. Numeric columns must hold values, since their != null
        /// tests pass for NULL too.
        /// </summary>
        private EbayItemInternationalShippingServiceOptions GetInternationShipping(DataRow dr)
        {
            var options = new EbayItemInternationalShippingServiceOptions();
            if ((dr["ImportCharge"].ToString() != null))
                options.ImportCharge = (Convert.ToDouble(dr["ImportCharge"]));
            if ((dr["ShippingInsuranceCost"].ToString() != null))
                options.ShippingInsuranceCost = (Convert.ToDouble(dr["ShippingInsuranceCost"]));
            if ((dr["ShippingService"].ToString() != null))
                options.ShippingService = (dr["ShippingService"].ToString());
            if ((dr["ShippingServiceAdditionalCost"].ToString() != null))
                options.ShippingServiceAdditionalCost =
                    (Convert.ToDouble(dr["ShippingServiceAdditionalCost"]));
            if ((dr["ShippingServiceCost"].ToString() != null))
                options.ShippingServiceCost = (Convert.ToDouble(dr["ShippingServiceCost"]));
            if ((dr["ShippingServicePriority"].ToString() != null))
                options.ShippingServicePriority = (Convert.ToInt32(dr["ShippingServicePriority"]));
            // A NULL or empty ShipToLocation passes this test and splits into a single entry
            // holding an empty string. "A,B" gives two locations.
            if ((dr["ShipToLocation"].ToString() != null))
            {
                List<EbayShippingLocationDetails> loctionList = new List<EbayShippingLocationDetails>();
                foreach (var loc in dr["ShipToLocation"].ToString().Split(','))
                {
                    loctionList.Add(new EbayShippingLocationDetails(){ShippingLocation = loc});
                }
                options.ShipToLocation = loctionList.ToArray();
            }

            return options;
        }

        /// <summary>
        /// Maps one domestic option row. The three boolean flags are guarded against DBNull, while
        /// the cost, priority and time columns are converted unconditionally and must hold numbers.
        /// </summary>
        private EbayItemShippingServiceOptions GetShippingService(DataRow dr)
        {
            var options = new EbayItemShippingServiceOptions();
            if ((dr["ExpeditedService"].ToString() != null && dr["ExpeditedService"] != DBNull.Value))
                options.ExpeditedService = (Convert.ToBoolean(dr["ExpeditedService"]));
            if ((dr["FreeShipping"].ToString() != null && dr["FreeShipping"] != DBNull.Value))
                options.FreeShipping = (Convert.ToBoolean(dr["FreeShipping"]));
            if ((dr["ImportCharge"].ToString() != null))
                options.ImportCharge = (Convert.ToDouble(dr["ImportCharge"]));
            if ((dr["LocalPickup"].ToString() != null && dr["LocalPickup"] != DBNull.Value))
                options.LocalPickup = (Convert.ToBoolean(dr["LocalPickup"]));
            if ((dr["ShippingInsuranceCost"].ToString() != null))
                options.ShippingInsuranceCost = (Convert.ToDouble(dr["ShippingInsuranceCost"]));
            if ((dr["ShippingService"].ToString() != null))
                options.ShippingService = (dr["ShippingService"].ToString());
            if ((dr["ShippingServiceAdditionalCost"].ToString() != null))
                options.ShippingServiceAdditionalCost =
                    (Convert.ToDouble(dr["ShippingServiceAdditionalCost"]));
            if ((dr["ShippingServiceCost"].ToString() != null))
                options.ShippingServiceCost = (Convert.ToDouble(dr["ShippingServiceCost"]));
            if ((dr["ShippingServicePriority"].ToString() != null))
                options.ShippingServicePriority = (Convert.ToInt32(dr["ShippingServicePriority"]));
            if ((dr["ShippingSurcharge"].ToString() != null))
                options.ShippingSurcharge = (Convert.ToDouble(dr["ShippingSurcharge"]));
            if ((dr["ShippingTimeMax"].ToString() != null))
                options.ShippingTimeMax = (Convert.ToInt32(dr["ShippingTimeMax"]));
            if ((dr["ShippingTimeMin"].ToString() != null))
                options.ShippingTimeMin = (Convert.ToInt32(dr["ShippingTimeMin"]));
            return options;
        }

        /// <summary>
        /// Loads every standalone return policy, meaning the rows stored with ProLoadSeqID 0 by
        /// SaveReturnPolicy. It takes no lock and returns an empty array when none exist.
        /// </summary>
        public EbayItemReturnPolicyDetails[] GetReturnPolicyDetails()
        {
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (var command = conn.CreateCommand())
                    {
                        string sql = @"select * from EbayItemReturnPolicyDetails where ProLoadSeqID=0";
                        using (var set = Helper.GetDataSet(sql, command, null, CommandType.Text))
                        {
                            using (var tab = set.Tables[0])
                            {
                                var list = new List<EbayItemReturnPolicyDetails>();
                                foreach (DataRow dr in tab.Rows)
                                {
                                    list.Add(GetPolicy(dr));
                                }
                                return list.ToArray();
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Maps one return-policy row. Text columns are copied when not NULL. EAN,
        /// RestockingFeeValueOption and the three warranty options are also skipped when empty,
        /// leaving those properties unchanged instead of set to an empty string. GetProudct calls
        /// it for a listing's own policy as well.
        /// </summary>
        public EbayItemReturnPolicyDetails GetPolicy(DataRow dr)
        {
            var policy = new EbayItemReturnPolicyDetails();
            if ((dr["Description"] != DBNull.Value && dr["Description"].ToString() != null))
                policy.Description = (dr["Description"].ToString());
            if ((dr["EAN"] != DBNull.Value && dr["EAN"].ToString() != ""))
                policy.EAN = (dr["EAN"].ToString());
            if ((dr["Refund"] != DBNull.Value && dr["Refund"].ToString() != null))
                policy.Refund = (dr["Refund"].ToString());
            if ((dr["RefundOption"] != DBNull.Value && dr["RefundOption"].ToString() != null))
                policy.RefundOption = (dr["RefundOption"].ToString());
            if ((dr["RestockingFeeValue"] != DBNull.Value && dr["RestockingFeeValue"].ToString() != null))
                policy.RestockingFeeValue = (dr["RestockingFeeValue"].ToString());
            if ((dr["RestockingFeeValueOption"] != DBNull.Value && dr["RestockingFeeValueOption"].ToString() != ""))
                policy.RestockingFeeValueOption = (dr["RestockingFeeValueOption"].ToString());
            if ((dr["ReturnPolicyName"] != DBNull.Value && dr["ReturnPolicyName"].ToString() != null))
                policy.ReturnPolicyName = (dr["ReturnPolicyName"].ToString());
            if ((dr["ReturnsAccepted"] != DBNull.Value && dr["ReturnsAccepted"].ToString() != null))
                policy.ReturnsAccepted = (dr["ReturnsAccepted"].ToString());
            if ((dr["ReturnsAcceptedOption"] != DBNull.Value && dr["ReturnsAcceptedOption"].ToString() != null))
                policy.ReturnsAcceptedOption = (dr["ReturnsAcceptedOption"].ToString());
            if ((dr["ReturnsWithin"] != DBNull.Value && dr["ReturnsWithin"].ToString() != null))
                policy.ReturnsWithin = (dr["ReturnsWithin"].ToString());
            if ((dr["ReturnsWithinOption"] != DBNull.Value && dr["ReturnsWithinOption"].ToString() != null))
                policy.ReturnsWithinOption = (dr["ReturnsWithinOption"].ToString());
            if ((dr["ShippingCostPaidBy"] != DBNull.Value && dr["ShippingCostPaidBy"].ToString() != null))
                policy.ShippingCostPaidBy = (dr["ShippingCostPaidBy"].ToString());
            if ((dr["ShippingCostPaidByOption"] != DBNull.Value && dr["ShippingCostPaidByOption"].ToString() != null))
                policy.ShippingCostPaidByOption = (dr["ShippingCostPaidByOption"].ToString());
            if ((dr["WarrantyTypeOption"] != DBNull.Value && dr["WarrantyTypeOption"].ToString() != ""))
                policy.WarrantyTypeOption = (dr["WarrantyTypeOption"].ToString());
            if ((dr["WarrantyOfferedOption"] != DBNull.Value && dr["WarrantyOfferedOption"].ToString() != ""))
                policy.WarrantyOfferedOption = (dr["WarrantyOfferedOption"].ToString());
            if ((dr["WarrantyDurationOption"] != DBNull.Value && dr["WarrantyDurationOption"].ToString() != ""))
                policy.WarrantyDurationOption = (dr["WarrantyDurationOption"].ToString());
            return policy;
        }

        /// <summary>
        /// Loads one full listing by id with all its children. Returns null when no row has that
        /// ProLoadSeqID.
        /// </summary>
        public EbayItemBusinessProduct GetOneItem(int seqID)
        {
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    // The shared option and picture-set tables are read first and passed in,
                    // because GetProduct joins against them rather than querying per child.
                    return GetProduct(seqID, conn, GetShippAndVarTable(conn));
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Loads several full listings, sharing one read of the option and picture-set tables
        /// across all ids. Returns null, not an empty array, for a null or empty id array. An id
        /// with no stored row adds a null entry, so the result holds one element per requested id,
        /// in request order.
        /// </summary>
        public EbayItemBusinessProduct[] GetDetailProductList(int[] seqID)
        {
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    if (seqID != null && seqID.Length > 0)
                    {
                        var list = new List<EbayItemBusinessProduct>();
                        // Reading the shared tables once keeps the per-id cost to the seven
                        // per-listing SELECTs in GetProduct.
                        var allSet = GetShippAndVarTable(conn);
                        foreach (var id in seqID)
                        {
                            list.Add(GetProduct(id, conn, allSet));
                        }
                        return list.ToArray();
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reads the whole domestic option, international option and variation picture-set tables
        /// into one DataSet, in that order. GetProduct indexes set.Tables[0] to set.Tables[2] by
        /// this order, so the order of the three statements must not change.
        /// </summary>
        private DataSet GetShippAndVarTable(SQLiteConnection connection)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("select * from EbayShippingServiceOptions;");
            sb.Append("select * from InternationalShippingServiceOption;");
            sb.Append("select * from EbayVariationSpecificPictureSet;");
            using (var command = connection.CreateCommand())
            {
                using (var set = Helper.GetDataSet(sb.ToString(), command, null, CommandType.Text))
                {
                    return set;
                }
            }
        }
        /// <summary>
        /// Runs seven SELECTs for one listing id in a single round trip and maps the first listing
        /// row with GetProudct. Returns null if the id has no row. Tables[0] to Tables[6] follow
        /// the statement order below, while the last three tables handed to GetProudct come from
        /// the shared set.
        /// </summary>
        private EbayItemBusinessProduct GetProduct(int seqID, SQLiteConnection connection, DataSet set)
        {
            StringBuilder sb = new StringBuilder();
            // seqID is an int formatted into the text, so each statement filters on a plain
            // number.
            sb.AppendFormat("select * from EbayItemBusinessProduct where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemPackageDetails where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemPictureDetails where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemReturnPolicyDetails where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemShippingDetails where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemVariation where ProLoadSeqID={0};", seqID);
            sb.AppendFormat("select * from EbayItemVariationSpecificPicture where ProLoadSeqID={0};", seqID);
            using (var command = connection.CreateCommand())
            {
                using (var tables = Helper.GetDataSet(sb.ToString(), command, null, CommandType.Text))
                {
                    using (var product = tables.Tables[0])
                    {
                        using (var shippingPackage = tables.Tables[1])
                        {
                            using (var picture = tables.Tables[2])
                            {
                                using (var pocily = tables.Tables[3])
                                {
                                    using (var shipping = tables.Tables[4])
                                    {
                                        using (var variaction = tables.Tables[5])
                                        {
                                            using (var specificPic = tables.Tables[6])
                                            {
                                                using (var shippingOption = set.Tables[0])
                                                {
                                                    using (var interiation = set.Tables[1])
                                                    {
                                                        using (var SpecificPicture = set.Tables[2])
                                                        {
                                                            // Only the first listing row is mapped and returned.
                                                            // If the listing table has no row for the id, the
                                                            // loop body never runs and null is returned.
                                                            foreach (DataRow dr in product.Rows)
                                                            {
                                                                return GetProudct(dr, shippingPackage, picture, pocily,
                                                                                  shipping,
                                                                                  variaction, specificPic,
                                                                                  shippingOption,
                                                                                  interiation, SpecificPicture);

                                                            }
                                                            return null;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a full listing row and attaches every child from the per-listing tables and the
        /// shared option tables. Comma-joined columns are split back into arrays:
        /// ListingEnhancement, PaymentMethods, SkypeContactOption and ShipToLocations, with the
        /// enum lists parsed entry by entry. Many numeric and enum columns are converted behind a
        /// ToString() != null test that DBNull also passes, so they must hold values. Boolean
        /// columns are guarded with DBNull checks instead.
        /// </summary>
        private EbayItemBusinessProduct GetProudct(DataRow dr, DataTable packageTable,
                                                          DataTable pictureTable,
                                                          DataTable returnTable, DataTable shippingTable,
                                                          DataTable variationTable, DataTable specificpictureTable, DataTable shippingOtionTable, DataTable interiationTable, DataTable SpecificPictureTable)
        {
            var product = new EbayItemBusinessProduct();
            // A stored list of enum names separated by commas becomes an array of the same length.
            // A NULL or empty column leaves the array unset, matching the null check
            // ReplaceItemParam applies when writing.
            if ((dr["ListingEnhancement"] != DBNull.Value && dr["ListingEnhancement"].ToString() != ""))
            {
                IList<EbayListingEnhancementsCode> list = new List<EbayListingEnhancementsCode>();
                foreach (var type in dr["ListingEnhancement"].ToString().Split(','))
                {
                    list.Add((EbayListingEnhancementsCode)Enum.Parse(typeof(EbayListingEnhancementsCode), type));
                }
                product.ListingEnhancement = list.ToArray();
            }
            if ((dr["PaymentMethods"] != DBNull.Value && dr["PaymentMethods"].ToString() != ""))
            {
                IList<string> list = new List<string>();
                foreach (var type in dr["PaymentMethods"].ToString().Split(','))
                {
                    list.Add(type);
                }
                product.PaymentMethods = list.ToArray();
            }
            if ((dr["SkypeContactOption"] != DBNull.Value && dr["SkypeContactOption"].ToString() != ""))
            {
                IList<EbaySkypeContactOptionCode> list = new List<EbaySkypeContactOptionCode>();
                foreach (var type in dr["SkypeContactOption"].ToString().Split(','))
                {
                    list.Add(
                        (EbaySkypeContactOptionCode)
                        Enum.Parse(typeof(EbaySkypeContactOptionCode), type));
                }
                product.SkypeContactOption = list.ToArray();
            }
            // ProLoadSeqID is converted unconditionally. It is the key the per-listing queries
            // filtered on, so it holds a value for any row found here.
            if ((dr["ProLoadSeqID"].ToString() != null))
                product.ProLoadSeqID = (Convert.ToInt32(dr["ProLoadSeqID"]));
            if ((dr["ItemName"].ToString() != null))
                product.ItemName = (dr["ItemName"].ToString());
            if ((dr["ItemID"] != DBNull.Value && dr["ItemID"].ToString() != ""))
                product.ItemID = (dr["ItemID"].ToString());
            if ((dr["Title"].ToString() != null))
                product.Title = (dr["Title"].ToString());
            if ((dr["SubTitle"] != DBNull.Value && dr["SubTitle"].ToString() != ""))
                product.SubTitle = (dr["SubTitle"].ToString());
            if ((dr["Currency"] != DBNull.Value && dr["Currency"].ToString() != ""))
                product.Currency = (dr["Currency"].ToString());
            if ((dr["AutoPay"] != DBNull.Value))
                product.AutoPay = (Convert.ToBoolean(dr["AutoPay"]));
            if ((dr["LinkedPayPalAccount"] != DBNull.Value))
                product.LinkedPayPalAccount = (Convert.ToBoolean(dr["LinkedPayPalAccount"]));
            if ((dr["DisableBuyerRequirements"] != DBNull.Value))
                product.DisableBuyerRequirements = (Convert.ToBoolean(dr["DisableBuyerRequirements"]));
            if ((dr["MaximumBuyerPolicyViolationsCount"].ToString() != null))
                product.MaximumBuyerPolicyViolationsCount =
                    (Convert.ToInt32(dr["MaximumBuyerPolicyViolationsCount"]));
            if ((dr["MaximumBuyerPolicyViolationsPeriod"].ToString() != null))
                product.MaximumBuyerPolicyViolationsPeriod =
                    ((EbayPeriodCode)
                     (Enum.Parse(typeof(EbayPeriodCode), dr["MaximumBuyerPolicyViolationsPeriod"].ToString())));
            if ((dr["MaximumItemCount"].ToString() != null))
                product.MaximumItemCount = (Convert.ToInt32(dr["MaximumItemCount"]));
            if ((dr["MaximumItemMinimumFeedbackScore"].ToString() != null))
                product.MaximumItemMinimumFeedbackScore =
                    (Convert.ToInt32(dr["MaximumItemMinimumFeedbackScore"]));
            if ((dr["MaximumUnpaidItemStrikesInfoCount"].ToString() != null))
                product.MaximumUnpaidItemStrikesInfoCount =
                    (Convert.ToInt32(dr["MaximumUnpaidItemStrikesInfoCount"]));
            if ((dr["MaximumUnpaidItemStrikesInfoPeriod"].ToString() != null))
                product.MaximumUnpaidItemStrikesInfoPeriod =
                    ((EbayPeriodCode)
                     (Enum.Parse(typeof(EbayPeriodCode), dr["MaximumUnpaidItemStrikesInfoPeriod"].ToString())));
            if ((dr["MinimumFeedbackScore"].ToString() != null))
                product.MinimumFeedbackScore = (Convert.ToInt32(dr["MinimumFeedbackScore"]));
            if ((dr["ShipToRegistrationCountry"] != DBNull.Value))
                product.ShipToRegistrationCountry = (Convert.ToBoolean(dr["ShipToRegistrationCountry"]));
            if ((dr["VerifiedMinimumFeedbackScore"].ToString() != null))
                product.VerifiedMinimumFeedbackScore =
                    (Convert.ToInt32(dr["VerifiedMinimumFeedbackScore"]));
            if ((dr["VerifiedUser"] != DBNull.Value))
                product.VerifiedUser = (Convert.ToBoolean(dr["VerifiedUser"]));
            if ((dr["ZeroFeedbackScore"] != DBNull.Value))
                product.ZeroFeedbackScore = (Convert.ToBoolean(dr["ZeroFeedbackScore"]));
            if ((dr["BuyItNowPrice"].ToString() != null))
                product.BuyItNowPrice = (Convert.ToDouble(dr["BuyItNowPrice"]));
            if ((dr["CeilingPrice"].ToString() != null))
                product.CeilingPrice = (Convert.ToDouble(dr["CeilingPrice"]));
            if ((dr["FloorPrice"].ToString() != null))
                product.FloorPrice = (Convert.ToDouble(dr["FloorPrice"]));
            if ((dr["ConditionID"].ToString() != null))
                product.ConditionID = (Convert.ToInt32(dr["ConditionID"]));
            if ((dr["ConditionDisplayName"].ToString() != null))
                product.ConditionDisplayName = (dr["ConditionDisplayName"].ToString());
            if ((dr["ConditionDescription"].ToString() != null))
                product.ConditionDescription = (dr["ConditionDescription"].ToString());
            // Description goes through the image helper with the flag true on load, while
            // ReplaceItemParam passes false on save.
            if ((dr["Description"].ToString() != null))
                product.Description = (_imageDAL.ProccessDetailImage(dr["Description"].ToString(), true));
            if ((dr["Country"].ToString() != null))
                product.Country = (dr["Country"].ToString());
            if ((dr["DispatchTimeMax"] != DBNull.Value && dr["DispatchTimeMax"].ToString() != null))
                product.DispatchTimeMax = (Convert.ToInt32(dr["DispatchTimeMax"]));
            if ((dr["HitCount"].ToString() != null))
                product.HitCount = (Convert.ToInt32(dr["HitCount"]));
            if ((dr["HitCounter"].ToString() != null))
                product.HitCounter =
                    ((EbayHitCounterCodeType)
                     (Enum.Parse(typeof(EbayHitCounterCodeType), dr["HitCounter"].ToString())));
            if ((dr["IntegratedMerchantCreditCardEnabled"] != DBNull.Value))
                product.IntegratedMerchantCreditCardEnabled =
                    (Convert.ToBoolean(dr["IntegratedMerchantCreditCardEnabled"]));
            if ((dr["BestOfferAutoAcceptPrice"].ToString() != null))
                product.BestOfferAutoAcceptPrice = (Convert.ToDouble(dr["BestOfferAutoAcceptPrice"]));
            if ((dr["MinimumBestOfferPrice"].ToString() != null))
                product.MinimumBestOfferPrice = (Convert.ToDouble(dr["MinimumBestOfferPrice"]));
            if ((dr["StartTime"].ToString() != null && dr["StartTime"] != DBNull.Value))
                product.StartTime = (Convert.ToDateTime(dr["StartTime"]));
            if ((dr["EndTime"].ToString() != null && dr["EndTime"] != DBNull.Value))
                product.EndTime = (Convert.ToDateTime(dr["EndTime"]));
            if ((dr["ViewItemURL"].ToString() != null))
                product.ViewItemURL = (dr["ViewItemURL"].ToString());
            if ((dr["ListingDuration"].ToString() != null))
                product.ListingDuration = (dr["ListingDuration"].ToString());
            if ((dr["ListingType"].ToString() != null))
                product.ListingType =
                    ((EbayListingTypeCode)
                     (Enum.Parse(typeof(EbayListingTypeCode), dr["ListingType"].ToString())));
            if ((dr["Location"].ToString() != null))
                product.Location = (dr["Location"].ToString());
            if ((dr["PostalCode"].ToString() != null))
                product.PostalCode = (dr["PostalCode"].ToString());
            if ((dr["LotSize"].ToString() != null))
                product.LotSize = (Convert.ToInt32(dr["LotSize"]));
            if ((dr["PayPalEmailAddress"].ToString() != null))
                product.PayPalEmailAddress = (dr["PayPalEmailAddress"].ToString());
            if ((dr["PrimaryCategoryId"].ToString() != null))
                product.PrimaryCategoryId = (dr["PrimaryCategoryId"].ToString());
            if ((dr["PrimaryCategoryName"].ToString() != null))
                product.PrimaryCategoryName = (dr["PrimaryCategoryName"].ToString());
            if ((dr["SecondaryCategoryID"].ToString() != null))
                product.SecondaryCategoryID = (dr["SecondaryCategoryID"].ToString());
            if ((dr["SecondaryCategoryName"].ToString() != null))
                product.SecondaryCategoryName = (dr["SecondaryCategoryName"].ToString());
            if ((dr["PrivateListing"] != DBNull.Value))
                product.PrivateListing = (Convert.ToBoolean(dr["PrivateListing"]));
            if ((dr["PrivateNotes"].ToString() != null))
                product.PrivateNotes = (dr["PrivateNotes"].ToString());
            if ((dr["SellerVacationNote"].ToString() != null))
                product.SellerVacationNote = (dr["SellerVacationNote"].ToString());
            if ((dr["Quantity"].ToString() != null))
                product.Quantity = (Convert.ToInt32(dr["Quantity"]));
            if ((dr["QuantityAvailable"].ToString() != null))
                product.QuantityAvailable = (Convert.ToInt32(dr["QuantityAvailable"]));
            if ((dr["MinimumRemnantSet"].ToString() != null))
                product.MinimumRemnantSet = (Convert.ToInt32(dr["MinimumRemnantSet"]));
            if ((dr["MaximumQuantity"].ToString() != null))
                product.MaximumQuantity = (Convert.ToInt32(dr["MaximumQuantity"]));
            if ((dr["QuantityAvailableHint"].ToString() != null))
                product.QuantityAvailableHint =
                    ((EbayQuantityAvailableHintCode)
                     (Enum.Parse(typeof(EbayQuantityAvailableHintCode), dr["QuantityAvailableHint"].ToString())));
            if ((dr["StartPrice"].ToString() != null))
                product.StartPrice = (Convert.ToDouble(dr["StartPrice"]));
            if ((dr["ReservePrice"].ToString() != null))
                product.ReservePrice = (Convert.ToDouble(dr["ReservePrice"]));
            if ((dr["ReviseStatus"] != DBNull.Value))
                product.ReviseStatus = (Convert.ToBoolean(dr["ReviseStatus"]));
            // ScheduleTime, LocalUpdateTime and the promotional times are parsed only when
            // present, because Convert.ToDateTime rejects an empty string and DBNull.
            if ((dr["ScheduleTime"].ToString() != "" && dr["ScheduleTime"] != DBNull.Value))
                product.ScheduleTime = (Convert.ToDateTime(dr["ScheduleTime"]));
            if ((dr["GetItFast"] != DBNull.Value))
                product.GetItFast = (Convert.ToBoolean(dr["GetItFast"]));
            // ShipToLocations is split only when non-empty, so a NULL or empty column leaves the
            // array unset rather than holding one empty entry.
            if ((dr["ShipToLocations"].ToString() != "" && dr["ShipToLocations"] != DBNull.Value))
                product.ShipToLocations = (dr["ShipToLocations"].ToString().Split(new[] { ',' }));
            if ((dr["Site"].ToString() != null))
                product.Site =
                    ((EbaySiteCodeType)(Enum.Parse(typeof(EbaySiteCodeType), dr["Site"].ToString())));
            if ((dr["SKU"].ToString() != null))
                product.SKU = (dr["SKU"].ToString());
            if ((dr["TopRatedListing"] != DBNull.Value))
                product.TopRatedListing = (Convert.ToBoolean(dr["TopRatedListing"]));
            if ((dr["UpdateReturnPolicy"] != DBNull.Value))
                product.UpdateReturnPolicy = (Convert.ToBoolean(dr["UpdateReturnPolicy"]));
            if ((dr["UUID"].ToString() != null))
                product.UUID = (dr["UUID"].ToString());
            if ((dr["WatchCount"].ToString() != null))
                product.WatchCount = (Convert.ToInt32(dr["WatchCount"]));
            if ((dr["OutOfStockControl"] != DBNull.Value))
                product.OutOfStockControl = (Convert.ToBoolean(dr["OutOfStockControl"]));
            if ((dr["DaysToFullPayment"].ToString() != null))
                product.DaysToFullPayment = (Convert.ToInt32(dr["DaysToFullPayment"]));
            if ((dr["SellerProvidedTitle"].ToString() != null))
                product.SellerProvidedTitle = (dr["SellerProvidedTitle"].ToString());
            if ((dr["SkypeEnabled"] != DBNull.Value))
                product.SkypeEnabled = (Convert.ToBoolean(dr["SkypeEnabled"]));
            if ((dr["SkypeID"].ToString() != null))
                product.SkypeID = (dr["SkypeID"].ToString());
            if ((dr["TaxCategory"].ToString() != null))
                product.TaxCategory = (dr["TaxCategory"].ToString());
            // ItemSpecifics and VariationSpecificsSet are parsed back by the Helper.ItemAttr
            // overload that takes the product, the counterpart of the single-argument overload
            // used when saving.
            if ((dr["ItemSpecifics"].ToString() != null))
                product.ItemSpecifics = (Helper.ItemAttr(dr["ItemSpecifics"].ToString(), product));
            if ((dr["VariationSpecificsSet"].ToString() != null))
                product.VariationSpecificsSet =
                    (Helper.ItemAttr(dr["VariationSpecificsSet"].ToString(), product));
            if ((dr["UseRecommendedProduct"] != DBNull.Value))
                product.UseRecommendedProduct = (Convert.ToBoolean(dr["UseRecommendedProduct"]));
            if ((dr["UseTaxTable"] != DBNull.Value))
                product.UseTaxTable = (Convert.ToBoolean(dr["UseTaxTable"]));
            if ((dr["UploadMessage"].ToString() != null))
                product.UploadMessage =
                    ((UploadMessageType)
                     (Enum.Parse(typeof(UploadMessageType), dr["UploadMessage"].ToString())));
            if ((dr["LocalUpdateTime"].ToString() != "" && dr["LocalUpdateTime"] != DBNull.Value))
                product.LocalUpdateTime = (Convert.ToDateTime(dr["LocalUpdateTime"]));
            if ((dr["TotalFee"].ToString() != null))
                product.TotalFee = (Convert.ToDouble(dr["TotalFee"]));
            if ((dr["StoreCategory2ID"] != DBNull.Value))
                product.StoreCategory2ID = (Convert.ToInt64(dr["StoreCategory2ID"]));
            if ((dr["StoreCategoryID"] != DBNull.Value))
                product.StoreCategoryID = (Convert.ToInt64(dr["StoreCategoryID"]));
            if ((dr["SiteID"].ToString() != null))
                product.SiteID = (Convert.ToInt32(dr["SiteID"]));
            if ((dr["AdminEnded"] != DBNull.Value))
                product.AdminEnded = (Convert.ToBoolean(dr["AdminEnded"]));
            if ((dr["BidCount"].ToString() != null))
                product.BidCount = (Convert.ToInt32(dr["BidCount"]));
            if ((dr["BidderCount"] != DBNull.Value))
                product.BidderCount = (Convert.ToInt64(dr["BidderCount"]));
            if ((dr["BidIncrement"].ToString() != null))
                product.BidIncrement = (Convert.ToDouble(dr["BidIncrement"]));
            if ((dr["ConvertedCurrentPrice"].ToString() != null))
                product.ConvertedCurrentPrice = (Convert.ToDouble(dr["ConvertedCurrentPrice"]));
            if ((dr["CurrentPrice"].ToString() != null))
                product.CurrentPrice = (Convert.ToDouble(dr["CurrentPrice"]));
            if ((dr["FinalValueFee"].ToString() != null))
                product.FinalValueFee = (Convert.ToDouble(dr["FinalValueFee"]));
            if ((dr["HighBidder"].ToString() != null))
                product.HighBidder = (dr["HighBidder"].ToString());
            if ((dr["LeadCount"].ToString() != null))
                product.LeadCount = (Convert.ToInt32(dr["LeadCount"]));
            if ((dr["ListingStatus"].ToString() != null))
                product.ListingStatus =
                    ((ProductOnLineStatus)
                     (Enum.Parse(typeof(ProductOnLineStatus), dr["ListingStatus"].ToString())));
            if ((dr["MinimumToBid"].ToString() != null))
                product.MinimumToBid = (Convert.ToDouble(dr["MinimumToBid"]));
            if ((dr["QuantitySold"].ToString() != null))
                product.QuantitySold = (Convert.ToInt32(dr["QuantitySold"]));
            if ((dr["SoldAsBin"] != DBNull.Value))
                product.SoldAsBin = (Convert.ToBoolean(dr["SoldAsBin"]));
            if ((dr["QuantitySoldByPickupInStore"].ToString() != null))
                product.QuantitySoldByPickupInStore =
                    (Convert.ToInt32(dr["QuantitySoldByPickupInStore"]));
            if ((dr["ReserveMet"] != DBNull.Value))
                product.ReserveMet = (Convert.ToBoolean(dr["ReserveMet"]));
            if ((dr["SecondChanceEligible"] != DBNull.Value))
                product.SecondChanceEligible = (Convert.ToBoolean(dr["SecondChanceEligible"]));
            if ((dr["PromotionalOriginalPrice"].ToString() != null))
                product.PromotionalOriginalPrice =
                    (Convert.ToDouble(dr["PromotionalOriginalPrice"]));
            if ((dr["PromotionalStartTime"].ToString() != null && dr["PromotionalStartTime"] != DBNull.Value))
                product.PromotionalStartTime = (Convert.ToDateTime(dr["PromotionalStartTime"]));
            // LocalStatus is stored as a byte, so it is parsed as an int and cast to the enum, the
            // same conversion GetProductBasicInfo uses.
            if ((dr["LocalStatus"] != DBNull.Value && dr["LocalStatus"].ToString() != ""))
                product.LocalStatus = ((ProductLocalStatus)(int.Parse(dr["LocalStatus"].ToString())));
            if ((dr["PromotionalEndTime"].ToString() != null && dr["PromotionalEndTime"] != DBNull.Value))
                product.PromotionalEndTime = (Convert.ToDateTime(dr["PromotionalEndTime"]));
            if ((dr["ErrorMessage"] != DBNull.Value && !string.IsNullOrWhiteSpace(dr["ErrorMessage"].ToString())))
                product.ErrorMessage = (dr["ErrorMessage"].ToString());
            // BestOfferEnabled is read only when it holds non-blank text.
            if ((dr["BestOfferEnabled"] != DBNull.Value && !string.IsNullOrWhiteSpace(dr["BestOfferEnabled"].ToString())))
                product.BestOfferEnabled = (Convert.ToBoolean(dr["BestOfferEnabled"]));

            // Package, picture details and return policy are single-object children mapped in a
            // loop. If a listing had several rows in one of these tables, the last row would win.
            foreach (DataRow row in packageTable.Rows)
            {
                product.ShippingPackageDetails = (GetPackageDetails(row));
            }
            foreach (DataRow row in pictureTable.Rows)
            {
                product.PictureDetails = (GetPicutureDetails(row));
            }
            foreach (DataRow row in returnTable.Rows)
            {
                product.ReturnPolicy = (GetPolicy(row));
            }
            // Variations are assigned as an array every time, empty when the listing has none.
            IList<EbayItemVariation> variationList = new List<EbayItemVariation>();
            foreach (DataRow row in variationTable.Rows)
            {
                variationList.Add(GetVariation(row, product));
            }
            product.Variation = (variationList.ToArray());
            // Each variation-picture header gets its picture sets from the shared set table,
            // filtered by the header's own SeqID in GetVarPictures.
            IList<EbayItemVariationSpecificPicture> SpecificList = new List<EbayItemVariationSpecificPicture>();
            foreach (DataRow row in specificpictureTable.Rows)
            {
                SpecificList.Add(GetVariationSpecific(row, SpecificPictureTable));
            }
            product.VariationSpecificPicture = (SpecificList.ToArray());
            // Shipping is mapped last, joined to the shared option tables by its ShippingSeqID. A
            // listing without a shipping row leaves ShippingDetails unset.
            foreach (DataRow row in shippingTable.Rows)
            {
                product.ShippingDetails = (GetShippingDetail(row, shippingOtionTable, interiationTable));
            }
            return product;
        }

        /// <summary>
        /// Maps one picture-details row. Its enum columns are parsed only when neither NULL nor
        /// empty.
        /// </summary>
        private EbayItemPictureDetails GetPicutureDetails(DataRow dr)
        {
            var details = new EbayItemPictureDetails();
            if ((dr["ExternalPictureURL"] != DBNull.Value && dr["ExternalPictureURL"].ToString() != ""))
                details.ExternalPictureURL = (dr["ExternalPictureURL"].ToString().Split(','));
            if ((dr["GalleryDuration"] != DBNull.Value && dr["GalleryDuration"].ToString() != ""))
                details.GalleryDuration =
                    ((EbayListingEnhancementDurationCode)
                     (Enum.Parse(typeof(EbayListingEnhancementDurationCode), dr["GalleryDuration"].ToString())));
            if ((dr["GalleryErrorInfo"] != DBNull.Value && dr["GalleryErrorInfo"].ToString() != ""))
                details.GalleryErrorInfo = (dr["GalleryErrorInfo"].ToString());
            if ((dr["GalleryStatus"] != DBNull.Value && dr["GalleryStatus"].ToString() != ""))
                details.GalleryStatus = (dr["GalleryStatus"].ToString());
            if ((dr["GalleryType"] != DBNull.Value && dr["GalleryType"].ToString() != ""))
                details.GalleryType =
                    ((EbayGalleryTypeCode)
                     (Enum.Parse(typeof(EbayGalleryTypeCode), dr["GalleryType"].ToString())));
            if ((dr["GalleryURL"] != DBNull.Value && dr["GalleryURL"].ToString() != ""))
                details.GalleryURL = (dr["GalleryURL"].ToString());
            if ((dr["PhotoDisplay"] != DBNull.Value && dr["PhotoDisplay"].ToString() != ""))
                details.PhotoDisplay =
                    ((EbayPhotoDisplayCode)(Enum.Parse(typeof(EbayPhotoDisplayCode), dr["PhotoDisplay"].ToString())));
            if ((dr["PictureSource"] != DBNull.Value && dr["PictureSource"].ToString() != ""))
                details.PictureSource = (dr["PictureSource"].ToString());
            // PictureURL is copied into URL as raw id text, not expanded into picture objects.
            // DeleteProduct consumes it through ToIdList.
            if ((dr["PictureURL"] != DBNull.Value && dr["PictureURL"].ToString() != ""))
                details.URL = dr["PictureURL"].ToString();

            return details;
        }

        /// <summary>
        /// Maps one variation row. Quantity, QuantitySold and StatrPrice sit behind a test that
        /// NULL passes, so they must hold numbers. The optional price and exposure columns are
        /// skipped when NULL or empty.
        /// </summary>
        private EbayItemVariation GetVariation(DataRow dr, EbayItemBusinessProduct product)
        {
            var var = new EbayItemVariation();
            if ((dr["Delete"] != DBNull.Value))
                var.Delete = (Convert.ToBoolean(dr["Delete"]));
            if ((dr["Quantity"].ToString() != null))
                var.Quantity = (Convert.ToInt32(dr["Quantity"]));
            if ((dr["QuantitySold"].ToString() != null))
                var.QuantitySold = (Convert.ToInt32(dr["QuantitySold"]));
            if ((dr["SKU"] != DBNull.Value && dr["SKU"].ToString() != ""))
                var.SKU = (dr["SKU"].ToString());
            if ((dr["SoldOffeBay"] != DBNull.Value))
                var.SoldOffeBay = (Convert.ToBoolean(dr["SoldOffeBay"]));
            if ((dr["SoldOneBay"] != DBNull.Value))
                var.SoldOneBay = (Convert.ToBoolean(dr["SoldOneBay"]));
            if ((dr["OriginalRetailPrice"] != DBNull.Value && dr["OriginalRetailPrice"].ToString() != ""))
                var.OriginalRetailPrice = (Convert.ToDouble(dr["OriginalRetailPrice"]));
            if ((dr["MinimumAdvertisedPriceExposure"] != DBNull.Value &&
                 dr["MinimumAdvertisedPriceExposure"].ToString() != ""))
                var.MinimumAdvertisedPriceExposure =
                    (EbayMinimumAdvertisedPriceExposureCodeType)
                    Enum.Parse(typeof(EbayMinimumAdvertisedPriceExposureCodeType), dr["MinimumAdvertisedPriceExposure"].ToString());
            if ((dr["MinimumAdvertisedPrice"] != DBNull.Value && dr["MinimumAdvertisedPrice"].ToString() != ""))
                var.MinimumAdvertisedPrice = (Convert.ToDouble(dr["MinimumAdvertisedPrice"]));
            if ((dr["MadeForOutletComparisonPrice"] != DBNull.Value && dr["MadeForOutletComparisonPrice"].ToString() != ""))
                var.MadeForOutletComparisonPrice = (Convert.ToDouble(dr["MadeForOutletComparisonPrice"]));
            if ((dr["StatrPrice"].ToString() != null))
                var.StatrPrice = (Convert.ToDouble(dr["StatrPrice"]));
            // VariationSpecifics is parsed in the context of the product, using the same overload
            // that restores the listing's item specifics.
            if ((dr["VariationSpecifics"] != DBNull.Value && dr["VariationSpecifics"].ToString() != ""))
                var.VariationSpecifics = (Helper.ItemAttr(dr["VariationSpecifics"].ToString(), product));
            return var;
        }

        /// <summary>
        /// SeqID is the header's row id, the value InsertSpecificPicture returned and passed down
        /// as SpPictureID. GetVarPictures filters the shared picture-set table on it.
        /// </summary>
        private EbayItemVariationSpecificPicture GetVariationSpecific(DataRow dr, DataTable SpecificPictureTable)
        {
            var variat = new EbayItemVariationSpecificPicture();
            if ((dr["SeqID"].ToString() != null))
                variat.SeqID = (Convert.ToInt32(dr["SeqID"]));
            if ((dr["VariationSpecificName"] != DBNull.Value && dr["VariationSpecificName"].ToString() != ""))
                variat.VariationSpecificName = (dr["VariationSpecificName"].ToString());
            GetVarPictures(SpecificPictureTable, variat);
            return variat;
        }

        /// <summary>
        /// Collects the picture sets whose SpPictureID equals the header's SeqID; header 5, for
        /// example, gives the filter "SpPictureID=5". An array is assigned either way, empty when
        /// nothing matches.
        /// </summary>
        private void GetVarPictures(DataTable SpecificPictureTable, EbayItemVariationSpecificPicture specific)
        {
            IList<EbayVariationSpecificPictureSet> list = new List<EbayVariationSpecificPictureSet>();
            DataRow[] foundRows =
                SpecificPictureTable.Select("SpPictureID=" + specific.SeqID);
            foreach (DataRow dr in foundRows)
            {
                list.Add(GetVarPicture(dr));
            }
            specific.VariationSpecificPictureSet = (list.ToArray());
        }

        /// <summary>
        /// Maps one picture-set row. URL receives the stored id list as text, for example "4,7",
        /// which DeleteProduct later parses.
        /// </summary>
        private EbayVariationSpecificPictureSet GetVarPicture(DataRow dr)
        {
            var picSet = new EbayVariationSpecificPictureSet();
            if ((dr["VariationSpecificValue"] != DBNull.Value && dr["VariationSpecificValue"].ToString() != ""))
                picSet.VariationSpecificValue = (dr["VariationSpecificValue"].ToString());
            if ((dr["PictureURL"] != DBNull.Value && dr["PictureURL"].ToString() != ""))
                picSet.URL = (dr["PictureURL"].ToString());
            return picSet;
        }

        /// <summary>
        /// Maps one package row. MeasurementUnit must hold a valid enum name, while the decimal and
        /// boolean columns are converted only when not NULL.
        /// </summary>
        private EbayItemPackageDetails GetPackageDetails(DataRow dr)
        {
            var package = new EbayItemPackageDetails();
            if ((dr["MeasurementUnit"].ToString() != null))
                package.MeasurementUnit =
                    ((EbayMeasurementSystemCode)
                     (Enum.Parse(typeof(EbayMeasurementSystemCode), dr["MeasurementUnit"].ToString())));
            if ((dr["PackageDepth"] != DBNull.Value))
                package.PackageDepth = (Convert.ToDecimal(dr["PackageDepth"]));
            if ((dr["PackageLength"] != DBNull.Value))
                package.PackageLength = (Convert.ToDecimal(dr["PackageLength"]));
            if ((dr["PackageWidth"] != DBNull.Value))
                package.PackageWidth = (Convert.ToDecimal(dr["PackageWidth"]));
            if ((dr["ShippingIrregular"] != DBNull.Value))
                package.ShippingIrregular = (Convert.ToBoolean(dr["ShippingIrregular"]));
            if ((dr["ShippingPackage"].ToString() != "" && dr["ShippingPackage"] != DBNull.Value))
                package.ShippingPackage = (dr["ShippingPackage"].ToString());
            if ((dr["WeightMajor"] != DBNull.Value))
                package.WeightMajor = (Convert.ToDecimal(dr["WeightMajor"]));
            if ((dr["WeightMinor"] != DBNull.Value))
                package.WeightMinor = (Convert.ToDecimal(dr["WeightMinor"]));
            return package;
        }

        #endregion

        /// <summary>
        /// Sets the listing status, the local status, or both for several listings in one
        /// transaction and stamps each listing with the current time. A null status argument leaves
        /// that column unchanged. This method does not take the shop lock. A failure rolls back
        /// every listing of the call.
        /// </summary>
        public void UpdateStatus(EbayProductBasicInfo[] item, ProductLocalStatus? localStatus,
                                 ProductOnLineStatus? onLineStatus)
        {
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        foreach (var product in item)
                        {
                            // The time is stored on the caller's object first, and updateStatus
                            // writes that same value as LocalUpdateTime.
                            product.UpdateTime = DateTime.Now;
                            updateStatus(product, localStatus, onLineStatus, Transaction);
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
        }

        private void updateStatus(EbayProductBasicInfo item, ProductLocalStatus? localStatus, ProductOnLineStatus? onLineStatus, SQLiteTransaction transaction)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("update EbayItemBusinessProduct set ");
            if (onLineStatus.HasValue)
                sb.Append("ListingStatus=@ListingStatus,");
            if (localStatus.HasValue)
                sb.Append("LocalStatus=@LocalStatus,");
            sb.Append("LocalUpdateTime=@LocalUpdateTime");
            sb.Append(" where ProLoadSeqID=@ProLoadSeqID;");
            // All four parameters are attached whichever assignments the text contains.
            // @LocalStatus is written as a byte, matching how ReplaceItemParam stores LocalStatus
            // and how the readers cast it back from an int.
            var pariam = new[]
                             {
                                 new SQLiteParameter("@ListingStatus", DbType.String, 20)
                                     { Value = onLineStatus },
                                 new SQLiteParameter("@LocalStatus", DbType.Byte)
                                     { Value = localStatus.HasValue ? (object)(byte)localStatus.Value : null },
                                 new SQLiteParameter("@ProLoadSeqID", DbType.Int32)
                                     { Value = item.SeqID },
                                 new SQLiteParameter("@LocalUpdateTime", DbType.DateTime)
                                     { Value = item.UpdateTime },

                             };
            using (SQLiteCommand command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
            {
                command.CommandType = CommandType.Text;
                Helper.AddParameter(command, pariam);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 保存物流模板
        /// </summary>
        public void SaveShippingTemplate(ShipPingTemplate shipping)
        {
            // Saves a shipping template with its service rows in one transaction, without the shop
            // lock. On success, shipping.TemplateSeqID holds the id read back from SQLite. On
            // failure, everything is rolled back and the exception rethrown.
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        InsertShippingDetailsTemplate(shipping, Transaction);
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the template row, then its domestic and international service rows under the
        /// returned TemplateSeqID. TemplateSeqID is nullable: NULL is sent when it is missing or
        /// not positive, and the id read back from last_insert_rowid is stored on the template
        /// before the children read it through .Value. shippingTemplate.Site must be set, because
        /// its SiteID, Site and Currency are read here.
        /// </summary>
        private void InsertShippingDetailsTemplate(ShipPingTemplate shippingTemplate, SQLiteTransaction transaction)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayShipPingTemplate(");
                sb.Append("TemplateSeqID,TemplateName,SiteId,siteName,Currency,ExcludeShipToLocation,GlobalShipping,SellerExcludeShipToLocationsPreference,ShippingType,InternationalPackagingHandlingCosts,OriginatingPostalCode,PackagingHandlingCosts,PackageDepth,PackageLength,PackageWidth,ShippingIrregular,ShippingPackage,WeightMajor,WeightMinor");
                sb.Append(") values(");
                sb.Append("@TemplateSeqID,@TemplateName,@SiteId,@SiteName,@Currency,@ExcludeShipToLocation,@GlobalShipping,@SellerExcludeShipToLocationsPreference,@ShippingType,@InternationalPackagingHandlingCosts,@OriginatingPostalCode,@PackagingHandlingCosts,@PackageDepth,@PackageLength,@PackageWidth,@ShippingIrregular,@ShippingPackage,@WeightMajor,@WeightMinor");
                sb.Append(");");
                sb.Append("select last_insert_rowid() from EbayShipPingTemplate;");
                // Site details are flattened into SiteId, SiteName and Currency columns.
                // GetShippingDetailTemplate rebuilds an EbaySiteDetails from exactly these three
                // columns.
                var param = new[]
                                {
                                    new SQLiteParameter("@TemplateSeqID", DbType.Int32)
                                        {Value = shippingTemplate.TemplateSeqID > 0 ? (object)shippingTemplate.TemplateSeqID : DBNull.Value},
                                    new SQLiteParameter("@TemplateName", DbType.String)
                                        {Value = shippingTemplate.TemplateName},
                                    new SQLiteParameter("@SiteId", DbType.Int32)
                                        { Value = shippingTemplate.Site.SiteID },
                                    new SQLiteParameter("@SiteName", DbType.String)
                                        { Value = shippingTemplate.Site.Site },
                                    new SQLiteParameter("@Currency", DbType.String)
                                        { Value = shippingTemplate.Site.Currency.ToString() },

                                    new SQLiteParameter("@ExcludeShipToLocation", DbType.String, 500)
                                        {
                                            Value =
                                                shippingTemplate.ExcludeShipToLocation == null
                                                    ? null : string.Join(",", shippingTemplate.ExcludeShipToLocation)
                                        },
                                    new SQLiteParameter("@GlobalShipping", DbType.Boolean)
                                        {
                                            Value = shippingTemplate.GlobalShipping
                                        },
                                    new SQLiteParameter("@SellerExcludeShipToLocationsPreference", DbType.Boolean)
                                        {
                                            Value = shippingTemplate.SellerExcludeShipToLocationsPreference
                                        },
                                    new SQLiteParameter("@ShippingType", DbType.String, 50)
                                        {
                                            Value = shippingTemplate.ShippingType
                                        },
                                    new SQLiteParameter("@InternationalPackagingHandlingCosts", DbType.Double)
                                        {
                                            Value = shippingTemplate.InternationalPackagingHandlingCosts
                                        },
                                    new SQLiteParameter("@OriginatingPostalCode", DbType.String, 32)
                                        {
                                            Value = shippingTemplate.OriginatingPostalCode
                                        },
                                    new SQLiteParameter("@PackagingHandlingCosts", DbType.Double)
                                        {
                                            Value = shippingTemplate.PackagingHandlingCosts
                                        },
                                    new SQLiteParameter("@PackageDepth", DbType.Decimal)
                                        {Value = shippingTemplate.PackageDepth},
                                    new SQLiteParameter("@PackageLength", DbType.Decimal)
                                        {Value = shippingTemplate.PackageLength},
                                    new SQLiteParameter("@PackageWidth", DbType.Decimal)
                                        {Value = shippingTemplate.PackageWidth},
                                    new SQLiteParameter("@ShippingIrregular", DbType.Boolean)
                                        {
                                            Value = shippingTemplate.ShippingIrregular
                                        },
                                    new SQLiteParameter("@ShippingPackage", DbType.String, 50)
                                        {
                                            Value = shippingTemplate.ShippingPackage
                                        },
                                    new SQLiteParameter("@WeightMajor", DbType.Decimal)
                                        {Value = shippingTemplate.WeightMajor},
                                    new SQLiteParameter("@WeightMinor", DbType.Decimal)
                                        {Value = shippingTemplate.WeightMinor}
                                };

                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    // The id from the appended last_insert_rowid select replaces whatever
                    // TemplateSeqID the object held, so the caller sees the stored id.
                    shippingTemplate.TemplateSeqID = Convert.ToInt32(command.ExecuteScalar());
                }
                // A null id compares as not greater than 0, so in that case the service rows are
                // skipped.
                if (shippingTemplate.TemplateSeqID > 0)
                {
                    if (shippingTemplate.ShippingServiceOptions != null)
                    {
                        foreach (var service in shippingTemplate.ShippingServiceOptions)
                        {
                            InsertShippingServiceOptionsTemplate(service, transaction, shippingTemplate.TemplateSeqID.Value);
                        }
                    }
                    if (shippingTemplate.InternationalShippingServiceOption != null)
                    {
                        foreach (var temp in shippingTemplate.InternationalShippingServiceOption)
                        {
                            InsertInternationalShippingTemplate(temp, transaction, shippingTemplate.TemplateSeqID.Value);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one domestic service row of a template, keyed to it by TemplateSeqID. A positive
        /// SeqID is sent as is, so REPLACE targets the row already stored under it; otherwise NULL
        /// is sent.
        /// </summary>
        private void InsertShippingServiceOptionsTemplate(EbayItemShippingServiceOptions shippingServiceTemplate, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into EbayShippingServiceTemplate(");
                sb.Append("SeqID,TemplateSeqID,ExpeditedService,FreeShipping,ImportCharge,LocalPickup,ShippingInsuranceCost,ShippingService,ShippingServiceAdditionalCost,ShippingServiceCost,ShippingServicePriority,ShippingSurcharge,ShippingTimeMax,ShippingTimeMin");
                sb.Append(") values(");
                sb.Append("@SeqID,@TemplateSeqID,@ExpeditedService,@FreeShipping,@ImportCharge,@LocalPickup,@ShippingInsuranceCost,@ShippingService,@ShippingServiceAdditionalCost,@ShippingServiceCost,@ShippingServicePriority,@ShippingSurcharge,@ShippingTimeMax,@ShippingTimeMin");
                sb.Append(");");
                // GetShippingServiceTemplate reads SeqID and TemplateSeqID back onto the options,
                // so a template that is loaded and saved again sends the same SeqIDs here.
                var param = new[]
                                {
                                    new SQLiteParameter("@SeqID", DbType.Int32)
                                        {Value = shippingServiceTemplate.SeqID > 0 ? (object)shippingServiceTemplate.SeqID : DBNull.Value},
                                    new SQLiteParameter("@TemplateSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ExpeditedService", DbType.Boolean)
                                        {
                                            Value = shippingServiceTemplate.ExpeditedService
                                        },
                                    new SQLiteParameter("@FreeShipping", DbType.Boolean)
                                        {
                                            Value = shippingServiceTemplate.FreeShipping
                                        },
                                    new SQLiteParameter("@ImportCharge", DbType.Double)
                                        {Value = shippingServiceTemplate.ImportCharge},
                                    new SQLiteParameter("@LocalPickup", DbType.Boolean)
                                        {Value = shippingServiceTemplate.LocalPickup},
                                    new SQLiteParameter("@ShippingInsuranceCost", DbType.Double)
                                        {
                                            Value = shippingServiceTemplate.ShippingInsuranceCost
                                        },
                                    new SQLiteParameter("@ShippingService", DbType.String, 225)
                                        {
                                            Value = shippingServiceTemplate.ShippingService
                                        },
                                    new SQLiteParameter("@ShippingServiceAdditionalCost", DbType.Double)
                                        {
                                            Value = shippingServiceTemplate.ShippingServiceAdditionalCost
                                        },
                                    new SQLiteParameter("@ShippingServiceCost", DbType.Double)
                                        {
                                            Value = shippingServiceTemplate.ShippingServiceCost
                                        },
                                    new SQLiteParameter("@ShippingServicePriority", DbType.Int32)
                                        {
                                            Value = shippingServiceTemplate.ShippingServicePriority
                                        },
                                    new SQLiteParameter("@ShippingSurcharge", DbType.Double)
                                        {
                                            Value = shippingServiceTemplate.ShippingSurcharge
                                        },
                                    new SQLiteParameter("@ShippingTimeMax", DbType.Int32)
                                        {
                                            Value = shippingServiceTemplate.ShippingTimeMax
                                        },
                                    new SQLiteParameter("@ShippingTimeMin", DbType.Int32)
                                        {
                                            Value = shippingServiceTemplate.ShippingTimeMin
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Writes one international service row of a template. SeqID is handled as in the domestic
        /// template rows, and ShipToLocation is stored as the comma-joined ShippingLocation
        /// strings.
        /// </summary>
        private void InsertInternationalShippingTemplate(EbayItemInternationalShippingServiceOptions internationalShippingServiceTemplate, SQLiteTransaction transaction, int seqID)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("replace into InternationalShippingServiceTemplate(");
                sb.Append("SeqID,TemplateSeqID,ImportCharge,ShippingInsuranceCost,ShippingService,ShippingServiceAdditionalCost,ShippingServiceCost,ShippingServicePriority,ShipToLocation");
                sb.Append(") values(");
                sb.Append("@SeqID,@TemplateSeqID,@ImportCharge,@ShippingInsuranceCost,@ShippingService,@ShippingServiceAdditionalCost,@ShippingServiceCost,@ShippingServicePriority,@ShipToLocation");
                sb.Append(");");
                // A null ShipToLocation stores NULL. Locations "A" and "B" store "A,B", which
                // GetInternationShippingTemplate splits back.
                var param = new[]
                                {
                                    new SQLiteParameter("@SeqID", DbType.Int32)
                                        {Value = internationalShippingServiceTemplate.SeqID > 0 ? (object)internationalShippingServiceTemplate.SeqID : DBNull.Value},
                                    new SQLiteParameter("@TemplateSeqID", DbType.Int32) {Value = seqID},
                                    new SQLiteParameter("@ImportCharge", DbType.Double)
                                        {Value = internationalShippingServiceTemplate.ImportCharge},
                                    new SQLiteParameter("@ShippingInsuranceCost", DbType.Double)
                                        {
                                            Value = internationalShippingServiceTemplate.ShippingInsuranceCost
                                        },
                                    new SQLiteParameter("@ShippingService", DbType.String, 225)
                                        {
                                            Value = internationalShippingServiceTemplate.ShippingService
                                        },
                                    new SQLiteParameter("@ShippingServiceAdditionalCost", DbType.Double)
                                        {
                                            Value =
                                                internationalShippingServiceTemplate.ShippingServiceAdditionalCost
                                        },
                                    new SQLiteParameter("@ShippingServiceCost", DbType.Double)
                                        {
                                            Value = internationalShippingServiceTemplate.ShippingServiceCost
                                        },
                                    new SQLiteParameter("@ShippingServicePriority", DbType.Int32)
                                        {
                                            Value = internationalShippingServiceTemplate.ShippingServicePriority
                                        },
                                    new SQLiteParameter("@ShipToLocation", DbType.String, 2000)
                                        {
                                            Value = internationalShippingServiceTemplate.ShipToLocation == null
                                                        ? null
                                                        : string.Join(",",
                                                                      internationalShippingServiceTemplate.
                                                                          ShipToLocation.Select(
                                                                              val => val.ShippingLocation))
                                        }
                                };
                using (var command = new SQLiteCommand(sb.ToString(), transaction.Connection, transaction))
                {
                    Helper.AddParameter(command, param);
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取物流模板
        /// </summary>
        public ShipPingTemplate[] GetShipPingTemplateAll()
        {
            // Loads every template, then runs two more SELECTs per template on the same command to
            // fetch its domestic and international services. The cost is one extra round trip per
            // template. Returns an empty array when no template is stored.
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (var command = conn.CreateCommand())
                    {
                        string sql = @"select * from EbayShipPingTemplate";
                        using (var set = Helper.GetDataSet(sql, command, null, CommandType.Text))
                        {
                            var list = new List<ShipPingTemplate>();
                            foreach (DataRow dr in set.Tables[0].Rows)
                            {
                                // The template id is converted to an int and formatted into both
                                // statements, so each statement filters on a plain number.
                                var sb = new StringBuilder();
                                sb.AppendFormat("select * from EbayShippingServiceTemplate where TemplateSeqID ={0};",
                                                Convert.ToInt32(dr["TemplateSeqID"]));
                                sb.AppendFormat(
                                    "select * from InternationalShippingServiceTemplate where TemplateSeqID ={0}",
                                    Convert.ToInt32(dr["TemplateSeqID"]));
                                // The command is reused for each template, and every query returns
                                // its own DataSet, disposed after that template is mapped.
                                using (DataSet set1 = Helper.GetDataSet(sb.ToString(), command, null, CommandType.Text))
                                {
                                    using (var shippingOption = set1.Tables[0])
                                    {
                                        using (var interiation = set1.Tables[1])
                                        {
                                            list.Add(GetShippingDetailTemplate(dr, shippingOption,
                                                                               interiation));
                                        }
                                    }
                                }
                            }
                            return list.ToArray();
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// 获取物流模板
        /// </summary>
        public ShipPingTemplate GetShipPingTemplate(int templateSeqID)
        {
            // Loads one template with its services in a single round trip of three SELECTs.
            // Returns null when no template has that id.
            using (var conn = Helper.CreateProductConnection(CurrentShop))
            {
                conn.Open();
                try
                {
                    using (var command = conn.CreateCommand())
                    {
                        var sb = new StringBuilder();
                        sb.AppendFormat("select * from EbayShipPingTemplate where TemplateSeqID={0};",
                                        templateSeqID);
                        sb.AppendFormat(
                            "select * from EbayShippingServiceTemplate where TemplateSeqID ={0};",
                            templateSeqID);
                        sb.AppendFormat(
                            "select * from InternationalShippingServiceTemplate where TemplateSeqID ={0};",
                            templateSeqID);
                        using (DataSet set = Helper.GetDataSet(sb.ToString(), command, null, CommandType.Text))
                        {
                            using (var product = set.Tables[0])
                            {
                                using (var shippingOption = set.Tables[1])
                                {
                                    using (var interiation = set.Tables[2])
                                    {

                                        // Only the first template row is mapped and returned. With
                                        // no row for the id, the loop body never runs and null is
                                        // returned.
                                        foreach (DataRow dr in product.Rows)
                                        {
                                            return GetShippingDetailTemplate(dr, shippingOption,
                                                                             interiation);

                                        }
                                        return null;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Builds the site details first because ShipPingTemplate's constructor takes them. SiteId,
        /// SiteName and Currency come from the columns InsertShippingDetailsTemplate wrote.
        /// Services are attached when TemplateSeqID is not 0.
        /// </summary>
        private ShipPingTemplate GetShippingDetailTemplate(DataRow dr, DataTable inlandTable,
                                                           DataTable internationTable)
        {
            var site = new EbaySiteDetails();
            if ((dr["SiteId"].ToString() != null && dr["SiteId"].ToString() != ""))
                site.SiteID = (Convert.ToInt32(dr["SiteId"]));
            if ((dr["SiteName"].ToString() != null && dr["SiteName"].ToString() != ""))
                site.Site = (dr["SiteName"].ToString());
            if ((dr["Currency"].ToString() != null && dr["Currency"].ToString() != ""))
                site.Currency = ((EbayCurrencyCodeType)
                                 (Enum.Parse(typeof(EbayCurrencyCodeType), dr["Currency"].ToString())));
            // Currency is parsed by enum name, so the stored text must be a member of
            // EbayCurrencyCodeType.
            var shipping = new ShipPingTemplate(site);
            if ((dr["TemplateSeqID"].ToString() != null && dr["TemplateSeqID"].ToString() != ""))
                shipping.TemplateSeqID = (Convert.ToInt32(dr["TemplateSeqID"]));
            if ((dr["TemplateName"].ToString() != null && dr["TemplateName"].ToString() != ""))
                shipping.TemplateName = (dr["TemplateName"].ToString());
            if ((dr["ExcludeShipToLocation"].ToString() != null && dr["ExcludeShipToLocation"].ToString() != ""))
                shipping.ExcludeShipToLocation =
                    (dr["ExcludeShipToLocation"].ToString().Split(new[] { ',' }));
            if ((dr["GlobalShipping"].ToString() != "" && dr["GlobalShipping"] != DBNull.Value))
                shipping.GlobalShipping = (Convert.ToBoolean(dr["GlobalShipping"]));
            if ((dr["InternationalPackagingHandlingCosts"].ToString() != null))
                shipping.InternationalPackagingHandlingCosts =
                    (Convert.ToDouble(dr["InternationalPackagingHandlingCosts"]));
            if ((dr["OriginatingPostalCode"].ToString() != null))
                shipping.OriginatingPostalCode = (dr["OriginatingPostalCode"].ToString());
            if ((dr["PackageDepth"].ToString() != null))
                shipping.PackageDepth = (Convert.ToDecimal(dr["PackageDepth"]));
            if ((dr["PackageLength"].ToString() != null))
                shipping.PackageLength = (Convert.ToDecimal(dr["PackageLength"]));
            if ((dr["PackageWidth"].ToString() != null))
                shipping.PackageWidth = (Convert.ToDecimal(dr["PackageWidth"]));
            if ((dr["PackagingHandlingCosts"].ToString() != null))
                shipping.PackagingHandlingCosts = (Convert.ToDouble(dr["PackagingHandlingCosts"]));
            if ((dr["SellerExcludeShipToLocationsPreference"].ToString() != "" &&
                 dr["SellerExcludeShipToLocationsPreference"] != DBNull.Value))
                shipping.SellerExcludeShipToLocationsPreference =
                    (Convert.ToBoolean(dr["SellerExcludeShipToLocationsPreference"]));
            if ((dr["ShippingIrregular"].ToString() != null && dr["ShippingIrregular"] !=DBNull.Value))
                shipping.ShippingIrregular = (Convert.ToBoolean(dr["ShippingIrregular"]));
            if ((dr["ShippingPackage"].ToString() != "" && dr["ShippingPackage"] != DBNull.Value))
                shipping.ShippingPackage = (dr["ShippingPackage"].ToString());
            if ((dr["ShippingType"].ToString() != null))
                shipping.ShippingType =
                    ((EbayShippingTypeCode)
                     (Enum.Parse(typeof(EbayShippingTypeCode), dr["ShippingType"].ToString())));
            if ((dr["WeightMajor"].ToString() != null))
                shipping.WeightMajor = (Convert.ToDecimal(dr["WeightMajor"]));
            if ((dr["WeightMinor"].ToString() != null))
                shipping.WeightMinor = (Convert.ToDecimal(dr["WeightMinor"]));
            if (shipping.TemplateSeqID != 0)
            {
                GetShippingServiceTemplates(inlandTable, shipping);
                GetInternationShippingTemplates(internationTable, shipping);
            }
            return shipping;
        }

        /// <summary>
        /// Filters the template's domestic service rows by TemplateSeqID; template 3, for example,
        /// gives "TemplateSeqID = 3". An array is assigned either way, empty when nothing matches.
        /// </summary>
        private void GetShippingServiceTemplates(DataTable inlandTable, ShipPingTemplate shipping)
        {
            IList<EbayItemShippingServiceOptions> list = new List<EbayItemShippingServiceOptions>();
            DataRow[] foundRows =
                inlandTable.Select("TemplateSeqID = " + shipping.TemplateSeqID);
            foreach (DataRow dr in foundRows)
            {
                list.Add(GetShippingServiceTemplate(dr));
            }
            shipping.ShippingServiceOptions = (list.ToArray());
        }

        /// <summary>
        /// Same join as GetShippingServiceTemplates, against the international template table.
        /// </summary>
        private void GetInternationShippingTemplates(DataTable internationTable, ShipPingTemplate shipping)
        {
            IList<EbayItemInternationalShippingServiceOptions> list =
                new List<EbayItemInternationalShippingServiceOptions>();
            DataRow[] foundRows =
                internationTable.Select("TemplateSeqID=" + shipping.TemplateSeqID);
            foreach (DataRow dr in foundRows)
            {
                list.Add(GetInternationShippingTemplate(dr));
            }
            shipping.InternationalShippingServiceOption = (list.ToArray());
        }

        /// <summary>
        /// Maps one international template row and keeps its SeqID and TemplateSeqID, so saving the
        /// template again targets the same rows. A NULL or empty ShipToLocation yields a single
        /// empty location.
        /// </summary>
        private EbayItemInternationalShippingServiceOptions GetInternationShippingTemplate(DataRow dr)
        {
            var options = new EbayItemInternationalShippingServiceOptions();
            if ((dr["SeqID"].ToString() != null && dr["SeqID"] != DBNull.Value))
                options.SeqID = (Convert.ToInt32(dr["SeqID"]));
            if ((dr["TemplateSeqID"].ToString() != null && dr["TemplateSeqID"] != DBNull.Value))
                options.TemplateSeqID = (Convert.ToInt32(dr["TemplateSeqID"]));
            if ((dr["ImportCharge"].ToString() != null))
                options.ImportCharge = (Convert.ToDouble(dr["ImportCharge"]));
            if ((dr["ShippingInsuranceCost"].ToString() != null))
                options.ShippingInsuranceCost = (Convert.ToDouble(dr["ShippingInsuranceCost"]));
            if ((dr["ShippingService"].ToString() != null))
                options.ShippingService = (dr["ShippingService"].ToString());
            if ((dr["ShippingServiceAdditionalCost"].ToString() != null))
                options.ShippingServiceAdditionalCost =
                    (Convert.ToDouble(dr["ShippingServiceAdditionalCost"]));
            if ((dr["ShippingServiceCost"].ToString() != null))
                options.ShippingServiceCost = (Convert.ToDouble(dr["ShippingServiceCost"]));
            if ((dr["ShippingServicePriority"].ToString() != null))
                options.ShippingServicePriority = (Convert.ToInt32(dr["ShippingServicePriority"]));
            if ((dr["ShipToLocation"].ToString() != null))
            {
                List<EbayShippingLocationDetails> loctionList = new List<EbayShippingLocationDetails>();
                foreach (var loc in (dr["ShipToLocation"].ToString().Split(new[] { ',' })))
                {
                    loctionList.Add(new EbayShippingLocationDetails { ShippingLocation = (loc) });
                }
                options.ShipToLocation = (loctionList.ToArray());
            }

            return options;
        }

        /// <summary>
        /// Maps one domestic template row and keeps its SeqID and TemplateSeqID, so saving the
        /// template again targets the same rows. The cost, priority and time columns must hold
        /// numbers.
        /// </summary>
        private EbayItemShippingServiceOptions GetShippingServiceTemplate(DataRow dr)
        {
            var options = new EbayItemShippingServiceOptions();
            if ((dr["SeqID"].ToString() != null && dr["SeqID"] != DBNull.Value))
                options.SeqID = (Convert.ToInt32(dr["SeqID"]));
            if ((dr["TemplateSeqID"].ToString() != null && dr["TemplateSeqID"] != DBNull.Value))
                options.TemplateSeqID = (Convert.ToInt32(dr["TemplateSeqID"]));
            if ((dr["ExpeditedService"].ToString() != null && dr["ExpeditedService"] != DBNull.Value))
                options.ExpeditedService = (Convert.ToBoolean(dr["ExpeditedService"]));
            if ((dr["FreeShipping"].ToString() != null && dr["FreeShipping"] != DBNull.Value))
                options.FreeShipping = (Convert.ToBoolean(dr["FreeShipping"]));
            if ((dr["ImportCharge"].ToString() != null))
                options.ImportCharge = (Convert.ToDouble(dr["ImportCharge"]));
            if ((dr["LocalPickup"].ToString() != null && dr["LocalPickup"] != DBNull.Value))
                options.LocalPickup = (Convert.ToBoolean(dr["LocalPickup"]));
            if ((dr["ShippingInsuranceCost"].ToString() != null))
                options.ShippingInsuranceCost = (Convert.ToDouble(dr["ShippingInsuranceCost"]));
            if ((dr["ShippingService"].ToString() != null))
                options.ShippingService = (dr["ShippingService"].ToString());
            if ((dr["ShippingServiceAdditionalCost"].ToString() != null))
                options.ShippingServiceAdditionalCost =
                    (Convert.ToDouble(dr["ShippingServiceAdditionalCost"]));
            if ((dr["ShippingServiceCost"].ToString() != null))
                options.ShippingServiceCost = (Convert.ToDouble(dr["ShippingServiceCost"]));
            if ((dr["ShippingServicePriority"].ToString() != null))
                options.ShippingServicePriority = (Convert.ToInt32(dr["ShippingServicePriority"]));
            if ((dr["ShippingSurcharge"].ToString() != null))
                options.ShippingSurcharge = (Convert.ToDouble(dr["ShippingSurcharge"]));
            if ((dr["ShippingTimeMax"].ToString() != null))
                options.ShippingTimeMax = (Convert.ToInt32(dr["ShippingTimeMax"]));
            if ((dr["ShippingTimeMin"].ToString() != null))
                options.ShippingTimeMin = (Convert.ToInt32(dr["ShippingTimeMin"]));
            return options;
        }

        /// <summary>
        /// 删除物流模板
        /// </summary>
        public void DeleteServiceTemplate(ShipPingTemplate item)
        {
            // Deletes a template and all of its service rows in one transaction, without the shop
            // lock. An id with no stored rows deletes nothing and raises no error.
            using (var Connection = Helper.CreateProductConnection(CurrentShop))
            {
                Connection.Open();
                using (SQLiteTransaction Transaction = Connection.BeginTransaction())
                {
                    try
                    {
                        var sb = new StringBuilder();
                        // The template id is formatted into three statements that run as one
                        // script, so the template and its services are removed together or not at
                        // all.
                        sb.AppendFormat("delete from EbayShipPingTemplate where TemplateSeqID={0};", item.TemplateSeqID);
                        sb.AppendFormat("delete from EbayShippingServiceTemplate where TemplateSeqID={0};",
                                        item.TemplateSeqID);
                        sb.AppendFormat("delete from InternationalShippingServiceTemplate where TemplateSeqID={0};",
                                        item.TemplateSeqID);

                        using (var command = new SQLiteCommand(sb.ToString(), Transaction.Connection, Transaction))
                        {
                            command.CommandType = CommandType.Text;
                            command.ExecuteNonQuery();
                        }
                        Transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        Transaction.Rollback();
                        throw ex;
                    }
                    finally
                    {
                        Connection.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the highest ProLoadSeqID in the listing table, or 0 when the table is empty. It
        /// opens its own connection built from the shop's product connection and uses neither a
        /// transaction nor the shop lock.
        /// </summary>
        public int GetMaxProductLocalID()
        {
            using (var db = new SQLiteConnection(Helper.CreateProductConnection(CurrentShop)))
            {
                db.Open();
                try
                {
                    using (var command = new SQLiteCommand("select MAX(ProLoadSeqID) from EbayItemBusinessProduct", db))
                    {
                        var obj = command.ExecuteScalar();
                        // MAX over an empty table returns NULL, which arrives as DBNull and
                        // becomes 0. Any other value is parsed from its text form.
                        return (obj != null && obj != DBNull.Value) ? int.Parse(obj.ToString()) : 0;
                    }
                }
                finally
                {
                    db.Close();
                }
            }
        }
    }
}
