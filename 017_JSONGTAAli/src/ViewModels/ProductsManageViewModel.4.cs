/*
 * Holds part of the product-management view model: background tasks that sync product marks from
 * the API and copy selected products into other shops, and static helpers plugged into the
 * marketing-module dialogs. Each task method takes a GTATask, calls CheckIsPause and updates
 * Message for every item, then writes a final summary with counts and the ids of failed items. The
 * dialog helpers are passed in as delegates. They read the current shop's on-selling summary
 * products, turn them into MarketingProductNew entries, and scale prices by an exchange-rate ratio
 * when the currency is not USD. Static RelayCommand fields expose commands whose parameter is the
 * view model.
 */
using JSON.GTA.Ali.API;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Controls;
using JSON.GTA.Ali.DAL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API.Contract;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary.MarketingModuleNew;
using JSON.GTA.Entity;
using JSON.GTA.Tasks;
using JSON.Translators;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using JSON.GTA.Utilities;
using Product = JSON.GTA.Ali.BLL.Product;
using ExchangeRate = JSON.GTA.Entity.ExchangeRate;

namespace JSON.GTA.Ali.ViewModels
{
	public partial class ProductsManageViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// For each product with a ProductId, fetches its mark ids from the product API, maps them
		/// to known MarkItems and saves them with ProductBLL.SaveProductMarks. A null or empty
		/// array does nothing and leaves the task message untouched. Products without an id are
		/// skipped and counted neither as success nor as failure.
		/// </summary>
		private void DownloadProductMarksTask(AliProductItem[] products, GTATask task)
		{
			if (products != null && products.Any())
			{
				// num is the progress counter, pre-incremented so the first message reads 1/N.
				// num2 counts exceptions and num3 counts saves that returned true.
				int num = 0;
				int num2 = 0;
				int num3 = 0;
				List<long> list = new List<long>();
				foreach (AliProductItem item in products)
				{
					try
					{
						// CheckIsPause sits inside the try, so an exception it throws is caught
						// and counted as a failure for the current item.
						task.CheckIsPause();
						task.Message = string.Format("正在同步第 {0}/{1} 个产品的标记…", ++num, products.Length);
						long? productId = item.ProductId;
						if (!productId.HasValue)
						{
							continue;
						}
						ProductMark productMark = ApiClient.GetProductClient().SelectProductMark(CurrentShop.ShopId, item.ProductId.GetValueOrDefault());
						if (productMark?.MarkItems != null && productMark.MarkItems.Any())
						{
							List<MarkItem> tempMarks = new List<MarkItem>();
							foreach (int markId in productMark.MarkItems)
							{
								// Mark ids with no matching SeqId in MarkBLL.Instance.ProductMarks
								// are dropped.
								MarkItem markItem = MarkBLL.Instance.ProductMarks.FirstOrDefault((MarkItem t) => markId == t.Value.SeqId);
								if (markItem != null)
								{
									tempMarks.Add(markItem);
								}
							}

							// tempMarks is never null here. If no id matched, the item's Marks
							// stay as they were and nothing is saved.
							if (tempMarks != null && tempMarks.Any())
							{
								item.Marks = new MarkCollection(tempMarks.Select((MarkItem s) => s.Value));
								if (ProductBLL.SaveProductMarks(item))
								{
									num3++;
								}
							}
						}
					}
					catch (Exception)
					{
						num2++;
						long? productId = item.ProductId;
						// Records 0 when ProductId is null, which can happen only if CheckIsPause
						// threw before the id check.
						list.Add(productId.GetValueOrDefault());
					}
				}
				// When there are failures, the message reports num3, meaning only saves that
				// returned true. Otherwise it reports products.Length.
				if (num2 > 0)
				{
					task.Message = $"成功同步【{num3}】个产品的标记，失败:{num2},产品Id如下:{string.Join(",", list)}";
				}
				else
				{
					task.Message = $"成功同步【{products.Length}】个产品的标记";
				}
			}
		}

		public void SaveProductToOtherShop(List<OnlineShop> shops, AliProductItem[] items)
		{
			// The object array fills the delegate's first two parameters in order. The product
			// array it passes comes from GetSelectedItems() at the moment the task is queued.
			TaskEngine.AddTask(new GTATask("导出选中产品至其他店铺...", new Action<List<OnlineShop>, AliProductItem[], GTATask>(ExportSelectShopProduct), isPausable: true, isInterrupt: false, new object[2]
			{
				shops,
				GetSelectedItems()
			}));
		}

		/// <summary>
		/// For every target shop, builds each product with GetSelectShopProduce. If the target is
		/// the current shop, it only ensures the local copy is current. For any other shop it
		/// converts the currency, strips links from the detail content and saves into that shop's
		/// store. Failed item IDs are collected per shop.
		/// </summary>
		private void ExportSelectShopProduct(List<OnlineShop> shops, AliProductItem[] products, GTATask task)
		{
			if (shops != null && shops.Any())
			{
				// num is reset per shop for progress. num2 and num3 accumulate failures and
				// successes across all shops.
				int num = 0;
				int num2 = 0;
				int num3 = 0;

				List<string> list = new List<string>();

				foreach (OnlineShop shop in shops)
				{
					IProductDAL productDAL = DAL.DALFactory.EnsureInstance.CreateProductDAL(shop);
					task.CheckIsPause();
					task.Message = $"正在导出产品至店铺【{shop.Nickname}】…";
					Product product = null;
					// When a Product instance already exists for the target shop, saving goes
					// through it and its summary list is refreshed afterwards. Otherwise the DAL
					// is used directly.
					if (Product.Exetit(shop))
					{
						product = Product.EnsureInstance(shop);
					}

					List<int> list2 = new List<int>();
					bool flag = shop.ShopId == CurrentShop.ShopId;
					// The freight templates loaded here belong to the current (source) shop, not
					// the target, and are passed to GetSelectShopProduce for every item.
					FreightTemplateBLL freightTemplateBLL = FreightTemplateBLL.EnsureInstance(CurrentShop);
					freightTemplateBLL.AsyncLoadDatas();
					num = 0;
					foreach (var item in products)
					{
						num++;
						task.Message = $"保存产品至店铺【{shop.Nickname}】,正在保存第{num}/{products.Count()}…";
						AliProduct aliProduct = _productBLL.GetSelectShopProduce(item, freightTemplateBLL, flag);
						if (aliProduct != null)
						{
							bool flag2 = false;
							if (flag)
							{
								flag2 = _productBLL.EnsureLocalLatest(aliProduct);
							}
							else
							{
								MarketingModuleBLL marketingModuleBLL = MarketingModuleBLL.CreateInstances(_productBLL.CurrentShop);
								// Converts prices from the source shop's currency to the target
								// shop's currency before any content rewriting.
								_productBLL.UpdateCurrency(aliProduct, CurrentShop.Currency, shop.Currency);
								if (aliProduct.DetailSourceList.IsEmptyAndGreaterThanZero())
								{
									// Iterates over a ToList copy of DetailSourceList, so the
									// detail entries can be edited in place without enumerating
									// the live list.
									foreach (DeTailLocale deTailLocale in aliProduct.DetailSourceList.ToList())
									{
										if (deTailLocale.WebDetail != null)
										{
											foreach (ProductDetailNew item2 in deTailLocale.WebDetail)
											{
												if (item2 is ProductDetailNewForHtml)
												{
													ProductDetailNewForHtml productDetailNewForHtml = item2 as ProductDetailNewForHtml;
													// The pattern requires a literal space before '=',
													// so it matches `href ="x"` but not `href="x"`.
													// Group 1 is the whole attribute, which is removed
													// from the text, turning `<a href ="x">` into `<a
													// >`.
													foreach (Match item3 in new Regex("(href =\"([^\"]+)\")", RegexOptions.IgnoreCase).Matches(productDetailNewForHtml.Contents))
													{
														string value = item3.Groups[1].Value;
														productDetailNewForHtml.Contents = productDetailNewForHtml.Contents.Replace(value, "");
													}
													// After the href removal, the HTML runs through two
													// MarketingModuleBLL passes built for
													// _productBLL.CurrentShop, in this order.
													productDetailNewForHtml.Contents = marketingModuleBLL.ReaderAllConten(productDetailNewForHtml.Contents);
													productDetailNewForHtml.Contents = marketingModuleBLL.ReaderAllContenNew(productDetailNewForHtml.Contents);
												}
											}
										}
										// The link filtering below applies only to mobile detail
										// blocks that hold images.
										if (deTailLocale.MobileDetail.IsEmptyAndGreaterThanZero())
										{
											foreach (ProductDetailNew item4 in deTailLocale.MobileDetail)
											{
												if (item4 is ProductDetailNewForImge)
												{
													ProductDetailNewForImge productDetailNewForImge = item4 as ProductDetailNewForImge;
													if (productDetailNewForImge.Images.IsEmptyAndGreaterThanZero())
													{
														Regex regex = new Regex("http://www.aliexpress.com/item(/anywhere)?/\\d+.html");
														List<MobileDetailForImageItem> list3 = new List<MobileDetailForImageItem>();
														MobileDetailForImageItem[] images = productDetailNewForImge.Images;
														foreach (MobileDetailForImageItem mobileDetailForImageItem in images)
														{
															if (string.IsNullOrWhiteSpace(mobileDetailForImageItem.TargetUrl) || !regex.IsMatch(mobileDetailForImageItem.TargetUrl))
															{
																list3.Add(mobileDetailForImageItem);
															}
														}
														productDetailNewForImge.Images = list3.ToArray();
													}
												}
												else if (item4 is ProductDetailNewFroTextImage)
												{
													// Applies the same TargetUrl filter to text-image
													// blocks.
													ProductDetailNewFroTextImage productDetailNewFroTextImage = item4 as ProductDetailNewFroTextImage;
													if (productDetailNewFroTextImage.Images.IsEmptyAndGreaterThanZero())
													{
														Regex regex2 = new Regex("http://www.aliexpress.com/item(/anywhere)?/\\d+.html");
														List<MobileDetailForImageItem> list4 = new List<MobileDetailForImageItem>();
														MobileDetailForImageItem[] images2 = productDetailNewFroTextImage.Images;
														foreach (MobileDetailForImageItem mobileDetailForImageItem2 in images2)
														{
															if (string.IsNullOrWhiteSpace(mobileDetailForImageItem2.TargetUrl) || !regex2.IsMatch(mobileDetailForImageItem2.TargetUrl))
															{
																list4.Add(mobileDetailForImageItem2);
															}
														}
														productDetailNewFroTextImage.Images = list4.ToArray();
													}
												}
											}
										}
									}
								}
								if (product != null)
								{
									flag2 = product.SaveProduct(aliProduct, productDAL);
								}
								else
								{
									// With no Product instance for the target shop, the local ID
									// is taken as the DAL's current maximum plus one before
									// saving.
									aliProduct.ID = productDAL.GetMaxProductLocalId() + 1;
									flag2 = productDAL.Save(aliProduct);
								}
							}
							if (flag2)
							{
								// On success, a summary item is built from the saved product and
								// inserted or replaced using AliProductItem.Compare, then
								// SelectRepeatProducts runs again on the updated list.
								if (product != null)
								{
									AliProductItem newValue = new AliProductItem();
									newValue.UpdateProperty(aliProduct);
									product.SummaryProducts.InsertOrReplaceForThread(newValue, AliProductItem.Compare);
									product.SelectRepeatProducts();
								}
								num3++;
							}
							else
							{
								num2++;
								list2.Add(item.ID);
							}
						}
						else
						{
							// A null result from GetSelectShopProduce counts as a failure for this
							// shop, just like a failed save.
							num2++;
							list2.Add(item.ID);
						}
					}
					// Adds one line per shop that had failures. It lists the source items' ID
					// values, not the API product ids.
					if (list2.Any())
					{
						list.Add("店铺【" + shop.DisplayName + "】,失败的产品序号如下:" + string.Join(",", list2));
					}
				}
				// The detail lines are shown only when something failed. Otherwise the message
				// names all target shops and the full product count.
				if (num2 > 0)
				{
					task.Message = $"失败详情如下:{string.Join("\r\n", list)}";
				}
				else
				{
					task.Message = $"已成功搬家{products.Length}个产品到{string.Join(",", shops.Select((OnlineShop o) => o.Nickname))}店铺，请至该店铺进行查看";
				}
			}
		}

		public static JSON.GTA.ControlLibrary.MarketingModuleNew.MarketingModuleNew MarketingModuleNewShowDialog(OnlineShop currentShop, MarketingModuleInfo moduleInfo, bool isReference = false)
		{
			// Builds the control and wires the static helpers below as its callbacks. Showing it
			// is left to the caller.
			return new JSON.GTA.ControlLibrary.MarketingModuleNew.MarketingModuleNew(currentShop, moduleInfo, isReference)
			{
				SelectProduct_Click = SelectProduct_Click,
				RandomProduct = RandomProduct,
				GetProductDatas = GetProductDatas,
				LanguagesConfigurationShowDialog = LanguagesConfigurationShowDialog
			};
		}

		public static AddModuleNew AddModuleNewShowDialog(OnlineShop onlineShop, MarketingModuleInfo moduleInfo, JSON.GTA.API.Contract.MarketingModuleNew marketingModuleNew = null)
		{
			// Same wiring as the dialog above, except this one has no language-configuration
			// callback.
			return new AddModuleNew(onlineShop, moduleInfo, marketingModuleNew)
			{
				SelectProduct = SelectProduct_Click,
				RandomProduct = RandomProduct,
				GetProductDatas = GetProductDatas
			};
		}

		/// <summary>
		/// Returns false without a dialog when no product is related, or when the customer language
		/// is only en_US and multilingual matching is only NoTranslation. Otherwise it shows
		/// ProductLanguagesSelect and returns null if isRelease is false, or isMultilin if it is
		/// true.
		/// </summary>
		private static bool? LanguagesConfigurationShowDialog(int productRelationCount)
		{
			Locale[] datas = AliSettingKeysBLL.Ensureinstance(SettingKeys.Lang2Customer).Datas;
			Locale[] datas2 = AliSettingKeysBLL.Ensureinstance(SettingKeys.IsMultilingualMatching).Datas;
			bool flag = true;
			// The single-locale check compares Locale.ToString() with "en_US" and compares the
			// matching setting with the enum value.
			if (datas.Length == 1 && datas[0].ToString() == "en_US" && datas2.Length == 1 && datas2[0] == Locale.NoTranslation)
			{
				flag = false;
			}
			bool flag2 = false;
			if (flag && productRelationCount > 0)
			{
				ProductLanguagesSelect productLanguagesSelect = new ProductLanguagesSelect();
				productLanguagesSelect.ShowDialog();
                flag2 = productLanguagesSelect.isMultilin;
                if (!productLanguagesSelect.isRelease)
                {
                    return null;
                }
            }
			return flag2;
        }

        /// <summary>
        /// Shows RelatedProduct and, only when it returns true, converts the chosen products.
        /// Entries already in MarketingProduct with the same ProductID are reused, so their
        /// existing values are kept. On cancel the list is empty.
        /// </summary>
        private static List<MarketingProductNew> SelectProduct_Click(int RowShowNumber, MarketingProductNew[] MarketingProduct)
        {
            List<MarketingProductNew> list = new List<MarketingProductNew>();
            RelatedProduct relatedProduct = new RelatedProduct(RowShowNumber, MarketingProduct);
            bool? flag = relatedProduct.ShowDialog();
            if (flag == true)
            {
                list.AddRange(ConvterToMarketingProduct(relatedProduct.Products.ToArray(), MarketingProduct));
            }
            return list;
        }

        private static MarketingProductNew[] GetProductDatas()
        {
            // Takes a snapshot of the on-selling summary products of AppContext.CurrentShop at
            // call time.
            return ConvterToMarketingProduct((from m in Product.EnsureInstance(AppContext.CurrentShop, false).SummaryProducts
                                              where m.OnlineState == ProductOnlineState.onSelling
                                              select m).ToList().ToArray());
        }

        /// <summary>
        /// Reads ProductId.Value, so every item must have a ProductId. Prices start as MaxPrice.
        /// For a non-USD item they become MaxPrice × rate(currency) / rate(USD), so MaxPrice 10
        /// with rates 0.5 and 1 gives 5. If either rate is missing, the price stays unconverted.
        /// </summary>
        private static MarketingProductNew[] ConvterToMarketingProduct(AliProductItem[] items)
        {
            List<MarketingProductNew> list = new List<MarketingProductNew>();
            AliProductItem[] array = items;
            foreach (AliProductItem aliProductItem in array)
            {
                MarketingProductNew marketingProductNew = new MarketingProductNew();
                marketingProductNew.ProductID = aliProductItem.ProductId.Value;
                marketingProductNew.Title = aliProductItem.Subject;
                marketingProductNew.Price = aliProductItem.MaxPrice;
                marketingProductNew.DiscountPrice = aliProductItem.MaxPrice;
                if (aliProductItem.Currency != "USD")
                {
                    decimal? rate = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == aliProductItem.Currency)?.Rate;
                    decimal? rate2 = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == "USD")?.Rate;
                    if (rate.HasValue && rate2.HasValue)
                    {
                        double num = (double)rate.Value / (double)rate2.Value;
                        marketingProductNew.Price = aliProductItem.MaxPrice * num;
                        marketingProductNew.DiscountPrice = aliProductItem.MaxPrice * num;
                    }
                }
                marketingProductNew.ImageUrl = aliProductItem.Image;
                list.Add(marketingProductNew);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Unlike the overload above, it reuses a matching ProductID entry from MarketingProduct
        /// when one exists. It also falls back to RealTimeCurrency when a Rate is null or zero.
        /// </summary>
        private static MarketingProductNew[] ConvterToMarketingProduct(AliProductItem[] items, MarketingProductNew[] MarketingProduct)
        {
            List<MarketingProductNew> list = new List<MarketingProductNew>();
            AliProductItem[] array = items;
            foreach (AliProductItem aliProductItem in array)
            {
                MarketingProductNew marketingProductNew = MarketingProduct?.FirstOrDefault((MarketingProductNew o) => o.ProductID == aliProductItem.ProductId.Value);
                if (marketingProductNew == null)
                {
                    MarketingProductNew marketingProductNew2 = new MarketingProductNew();
                    marketingProductNew2.ProductID = aliProductItem.ProductId.Value;
                    marketingProductNew2.Title = aliProductItem.Subject;
                    marketingProductNew2.Price = aliProductItem.MaxPrice;
                    marketingProductNew2.DiscountPrice = aliProductItem.MaxPrice;
                    if (aliProductItem.Currency != "USD")
                    {
                        decimal? num = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == aliProductItem.Currency)?.Rate;
                        if (num == 0m || !num.HasValue)
                        {
                            num = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == aliProductItem.Currency).RealTimeCurrency;
                        }
                        decimal? num2 = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == "USD")?.Rate;
                        if (num2 == 0m || !num2.HasValue)
                        {
                            num2 = RateHelper.Current.AllRates.FirstOrDefault((ExchangeRate o) => o.EnName == "USD").RealTimeCurrency;
                        }
                        // The conversion runs only when both values are present after the
                        // fallback; otherwise Price and DiscountPrice keep MaxPrice.
                        if (num.HasValue && num2.HasValue)
                        {
                            double num3 = (double)num.Value / (double)num2.Value;
                            marketingProductNew2.Price = aliProductItem.MaxPrice * num3;
                            marketingProductNew2.DiscountPrice = aliProductItem.MaxPrice * num3;
                        }
                    }
                    marketingProductNew2.ImageUrl = aliProductItem.Image;
                    list.Add(marketingProductNew2);
                }
                else
                {
                    list.Add(marketingProductNew);
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Picks on-selling products of the current shop. A number of 0 gives an empty list, and a
        /// number at or above the count returns all of them in their original order. Otherwise
        /// distinct indices are drawn until the target is reached; for example, with 10 products
        /// and number 3, repeated draws such as 4, 4, 7, 1 yield indices 4, 7, 1.
        /// </summary>
        private static List<MarketingProductNew> RandomProduct(int number, MarketingProductNew[] MarketingProduct)
        {
            List<AliProductItem> list = (from m in Product.EnsureInstance(AppContext.CurrentShop, false).SummaryProducts
                                         where m.OnlineState == ProductOnlineState.onSelling
                                         select m).ToList();
            List<AliProductItem> list2 = new List<AliProductItem>();
            List<int> list3 = new List<int>();
            if (number != 0)
            {
                if (number >= list.Count)
                {
                    list2 = list;
                }
                else
                {
                    Random random = new Random();
                    while (list3.Count < number)
                    {
                        int num = random.Next(0, list.Count);
                        // A repeated index is discarded and drawn again, so the loop ends only
                        // after number different products have been collected.
                        if (!list3.Contains(num))
                        {
                            list3.Add(num);
                            list2.Add(list[num]);
                        }
                    }
                }
            }
            // Conversion goes through the reusing overload, so products already in
            // MarketingProduct keep their existing entries.
            return ConvterToMarketingProduct(list2.ToArray(), MarketingProduct).ToList();
        }

        /// <summary>
        /// Static commands shared by all instances. Each receives the target
        /// ProductsManageViewModel as its parameter.
        /// </summary>
        public static RelayCommand<ProductsManageViewModel> MatchProperty = new RelayCommand<ProductsManageViewModel>(MatchPropertyExecuted, null);

        public static RelayCommand<ProductsManageViewModel> BatchOnlineAeProduct = new RelayCommand<ProductsManageViewModel>(BatchOnlineAeProductExected, null);

        public static RelayCommand<ProductsManageViewModel> DownloadImages = new RelayCommand<ProductsManageViewModel>(DownloadImagesExected, null);

        public static RelayCommand<ProductsManageViewModel> AutoOnlineAeProduct = new RelayCommand<ProductsManageViewModel>(AutoOnlineAeProductExected, null);

        public static RelayCommand<ProductsManageViewModel> AutoOnlineAeProductManage = new RelayCommand<ProductsManageViewModel>(AutoOnlineAeProductManageExected, null);

        public static RelayCommand<ProductsManageViewModel> BatchOfflineAeProduct = new RelayCommand<ProductsManageViewModel>(BatchOfflineAeProductExected, null);

        /// <summary>
        /// The only command here with a can-execute predicate, BatchTranslateCanExecuted; the
        /// others pass null.
        /// </summary>
        public static RelayCommand<ProductsManageViewModel> BatchTranslate = new RelayCommand<ProductsManageViewModel>(BatchTranslateExecuted, BatchTranslateCanExecuted);
    }
}
