/*
 * Event handlers for the product add/edit control, working on the product held in
 * _viewModel.Value. SelectTemplate turns a chosen details template into a list of detail items,
 * one per template block and in block order. Depending on the button's Tag and
 * DetailsConfiguration, it merges that list into the mobile or web detail for the current
 * LocaleType, or inserts it as HTML into an editor. The batch handlers open dialogs prefilled from
 * SkuPriceList and write the returned values back to the SKUs by position. The remaining handlers
 * insert tag text at the caret, open a popup, and refresh soaring keywords.
 */
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.ViewModels;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.DetailsTemplate;
using JSON.GTA.DetailsTemplate;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.GTA.Ali.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TemplateType = JSON.GTA.DetailsTemplate.TemplateType;

namespace JSON.GTA.Ali.Controls
{
	/// <summary>
	/// Product.xaml 的交互逻辑  阿里巴巴的产品添加或编辑的视图和业务
	/// </summary>
	public partial class Product : UserControl, IDisposable
	{
		/// <summary>
		/// 添加模板
		/// </summary>
		public void SelectTemplate(object sender, RoutedEventArgs e)
		{
			// The button's Tag is used in two ways: as text, to test for "1" (mobile detail), and
			// later cast to KindEditor as the editor that receives the HTML.
			var obj = (sender as Button).Tag.ToString();
			var window = new DetailsTemplateManage(_viewModel.CurrentShop);
			window.GetTemplate = OnGetTemplate;
			if (window.ShowDialog() == true)
			{
				#region  模板 转换为详描
				// Parses the template context into Template blocks in layout order, so the detail
				// list below keeps the same order as the layout.
				var layout = global::JSON.GTA.DetailsTemplate.Template.ToJsonData(window.TemplateData.TemContext);
				var detail = new List<ProductDetailNew>();
				foreach (Template template in layout)
				{
					ProductDetailNew detailItem = null;
					// Each block type maps to one detail item; a type not listed here leaves
					// detailItem null, and that null is still added to detail.
					switch (template.Type)
					{
						//营销模块
						case TemplateType.MarketingCampaign:
							var marketing = template as TemplateMarketingCampaign;
							detailItem = new ProductDetailNewForHtml
							{
								Contents = marketing.Contents
							};
							break;
						//尺码表模块
						case TemplateType.SizeImage:
							var sizeSimilarTable = template as TemplateSizeImage;
							// The size chart is stored as an image detail that holds exactly one
							// image.
							detailItem = new ProductDetailNewForImge
							{
								Images = new[]
								{
									new MobileDetailForImageItem
									{
										ImgUrl = sizeSimilarTable.ImageUrl
									}
								}
							};

							break;
						//自定义模块
						case TemplateType.Html:
							var custom = template as TemplateHtml;
							detailItem = new ProductDetailNewForHtml
							{
								Contents = custom.Content
							};

							break;
						//文本介绍
						case TemplateType.Text:
							var textIntroduction = template as TemplateText;
							detailItem = new ProductDetailNewForText
							{
								Content = textIntroduction.Content,
								ContentTitle = textIntroduction.ContentTitle,
								ContentStyle = textIntroduction.ContentStyle,
								TitleStyle = textIntroduction.TitleStyle
							};

							break;
						//图片集
						case TemplateType.Image:
							var images = template as TemplateImage;
							// When ImageUrls is null, Images stays null rather than becoming an
							// empty array. HasTargetUrl is copied into IsHasMargin.
							detailItem = new ProductDetailNewForImge
							{
								Images = images.ImageUrls == null ? null : images.ImageUrls.Select(i => new MobileDetailForImageItem
								{
									ImgUrl = i.ImgUrl,
									Height = i.Height,
									Width = i.Width,
									TargetUrl = i.TargetUrl,
									IsHasMargin = i.HasTargetUrl
								}).ToArray()
							};
							break;
						//文本与图片
						case TemplateType.TextImage:
							var textImage = template as TemplateTextImage;
							detailItem = new ProductDetailNewFroTextImage
							{
								Content = textImage.Content,
								ContentTitle = textImage.ContentTitle,
								Images = textImage.ImageUrls == null ? null : textImage.ImageUrls.Select(i => new MobileDetailForImageItem
								{
									ImgUrl = i.ImgUrl,
									Height = i.Height,
									Width = i.Width,
									TargetUrl = i.TargetUrl,
									IsHasMargin = i.HasTargetUrl,

								}).ToArray()
							};
							break;
						case TemplateType.MasterImage:
							// Takes the product's own main images from the view model, not from
							// the template, and skips null entries and blank ImageUri values. For
							// example, three images with one blank give two items.
							detailItem = new ProductDetailNewForImge
							{
								Images = _viewModel.Value.Images == null ? null : _viewModel.Value.Images.Where(o => !string.IsNullOrWhiteSpace(o?.ImageUri)).Select(o => new MobileDetailForImageItem
								{
									ImgUrl = o.ImageUri
								}).ToArray()
							};
							break;
						case TemplateType.SpecificationsFigure:
							// Collects, for each SKU property in order, its custom image and then
							// its SKU images, skipping blank URIs. With no usable images, the
							// result is an empty array, not null.
							var sourceList = new List<MobileDetailForImageItem>();
							if (_viewModel.Value.SkuPropertyList.IsEmptyAndGreaterThanZero())
							{
								foreach (var item in _viewModel.Value.SkuPropertyList)
								{
									if (!string.IsNullOrWhiteSpace(item.CustomImage?.ImageUri))
									{
										sourceList.Add(new MobileDetailForImageItem
										{
											ImgUrl = item.CustomImage.ImageUri
										});
									}

									if (item.SkuImages.IsEmptyAndGreaterThanZero())
									{
										foreach (var ttt in item.SkuImages)
										{
											if (!string.IsNullOrWhiteSpace(ttt?.ImageUri))
											{
												sourceList.Add(new MobileDetailForImageItem
												{
													ImgUrl = ttt.ImageUri
												});
											}

										}
									}
								}
							}
							detailItem = new ProductDetailNewForImge
							{
								Images = sourceList.ToArray()
							};

							break;
						case TemplateType.ProductAttribute:
							// ProductAttributeConvert supplies one image URL that stands for the
							// attribute block.
							var attributeUrl = ProductAttributeConvert();
							detailItem = new ProductDetailNewForImge
							{
								Images = new[]
								{
									new MobileDetailForImageItem
									{
										ImgUrl = attributeUrl
									}
								}
							};
							break;
					}
					detail.Add(detailItem);
				}
				#endregion

				#region  将详描添加详描中
				// Mobile target. Works on a copy of the list: if an entry exists for the current
				// locale, detail is appended to its MobileDetail when that passes
				// IsEmptyAndGreaterThanZero, and otherwise replaces it. With no entry, a new one
				// is added. The copy is then assigned back as a read-only list, so the property
				// receives a new collection.
				if (obj == "1")
				{
					if (_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero() && detail.IsEmptyAndGreaterThanZero())
					{
						var ml = _viewModel.Value.DetailSourceList.ToList();
						if (ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType) != null)
						{
							if (ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail
								.IsEmptyAndGreaterThanZero())
							{
								ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail
									.AddRange(detail);
							}
							else
							{
								ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).MobileDetail = detail;
							}
						}
						else
						{
							ml.Add(new DeTailLocale()
							{
								LocaleType = _viewModel.Value.LocaleType,
								MobileDetail = detail
							});
						}

						_viewModel.Value.DetailSourceList = ml.AsReadOnly();

					}
					else
					{
						// Reached when either list fails the check. DetailSourceList is replaced
						// by a single entry for the current locale, dropping any entries it held
						// for other locales.
						var ml = new List<DeTailLocale>();
						ml.Add(new DeTailLocale()
						{
							LocaleType = _viewModel.Value.LocaleType,
							MobileDetail = detail
						});
						_viewModel.Value.DetailSourceList = ml.AsReadOnly();

					}
					// The return keeps mobile content from also reaching the web detail or the
					// editor.
					return;
				}

				// With DetailsConfiguration "0", the same merge is applied to WebDetail. For any
				// other value, execution falls through and the detail is converted to HTML and
				// added to the editor taken from the Tag.
				if (_viewModel.DetailsConfiguration == "0")//详描须知
				{
					if (_viewModel.Value.DetailSourceList.IsEmptyAndGreaterThanZero() && detail.IsEmptyAndGreaterThanZero())
					{
						var ml = _viewModel.Value.DetailSourceList.ToList();
						if (ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType) != null)
						{
							if (ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail
								.IsEmptyAndGreaterThanZero())
							{
								ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail
									.AddRange(detail);
							}
							else
							{
								ml.FirstOrDefault(o => o.LocaleType == _viewModel.Value.LocaleType).WebDetail = detail;
							}
						}
						else
						{
							ml.Add(new DeTailLocale()
							{
								LocaleType = _viewModel.Value.LocaleType,
								WebDetail = detail
							});
						}

						_viewModel.Value.DetailSourceList = ml.AsReadOnly();

					}
					else
					{
						var ml = new List<DeTailLocale>();
						ml.Add(new DeTailLocale()
						{
							LocaleType = _viewModel.Value.LocaleType,
							WebDetail = detail
						});
						_viewModel.Value.DetailSourceList = ml.AsReadOnly();

					}
					return;
				}
				(((sender as System.Windows.Controls.Button).Tag) as KindEditor).AddHtml(DeTailLocale.DisplayDatasConvert(detail));

				#endregion
			}
		}

		/// <summary>
		/// 批量填充
		/// </summary>
		private void BatchFilling(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (_viewModel.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
			{
				// The dialog receives one label per SKU, made by joining its attribute values with
				// "-" (e.g. "Red-XL"), and the prices formatted to two decimals.
				var source = _viewModel.Value.SkuPriceList.Select(o => o.SkuPrice.ToString("0.00"));
				var temp = new BatchUpdate(_viewModel.Value.SkuPriceList.Select(s => string.Join("-", s.SkuPropertyList.Select(k => k.DisplayAttrValue))).ToList(), source.ToList(), true);
				if (temp.ShowDialog() == true)
				{
					var item = temp.ContentText;
					var index = 0;
					foreach (var skuprice in _viewModel.Value.SkuPriceList)
					{
						// Returned lines are matched to SKUs by position. SKUs beyond the last
						// line get 0; for example, 3 SKUs and 2 lines set the third price to 0.
						if (item.Count() > index)
						{
							// Each line is parsed with ToDecimal and stored as a double.
							skuprice.SkuPrice = (double)item[index].ToDecimal().Value;
							index++;
						}
						else
						{
							skuprice.SkuPrice = default(double);
						}
					}
				}
			}
		}

		/// <summary>
		/// 商家编码添加
		/// </summary>
		private void Merchantcode_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			if (_viewModel.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
			{
				var text = string.Empty;
				var count = 0;
				foreach (var item in _viewModel.Value.SkuPriceList)
				{
					// Each code is followed by "\r\n", so codes "A" and "B" give "A\r\nB\r\n". The
					// count is passed to the dialog separately.
					text = text + item.SkuCode + "\r\n";
					count++;
				}
				var temp = new BatchModifying(count, text, true);

				if (temp.ShowDialog() == true)
				{
					var i = temp.contentText;
					var index = 0;
					foreach (var skuprice in _viewModel.Value.SkuPriceList)
					{
						// Codes are assigned by position, and SKUs with no returned entry get an
						// empty code.
						if (index < i.Count())
						{
							skuprice.SkuCode = i[index].ToString();
							index++;
						}
						else
						{
							skuprice.SkuCode = "";
						}
					}
				}

			}
		}

		/// <summary>
		/// 一键引用
		/// </summary>
		private void QuoteProduct_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			var temp = new QuoteProduct(CurrentShop);
			if (temp.ShowDialog() == true)
			{
				var product = temp.SelectedItems as AliProduct;
				_viewModel.ProductConvert(product);
			}
		}

		/// <summary>
		/// 批量编辑sku优惠价
		/// </summary>
		private void BatchEditDiscountPrint(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (_viewModel.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
			{
				var source = _viewModel.Value.SkuPriceList.Select(o => o.SkuDiscountPrice);
				// The dialog is given only the SKU count, not the current discount prices.
				BatchModifying temp = new BatchModifying(source.Count());
				if (temp.ShowDialog() == true)
				{
					var item = temp.contentText;
					var index = 0;
					// Each SKU reads the entry at its own index with no count check, so the
					// returned list must hold at least one entry per SKU.
					foreach (var skuprice in _viewModel.Value.SkuPriceList)
					{
						skuprice.SkuDiscountPrice = (double)item[index].ToDecimal().Value;
						index++;
					}
				}
			}
		}

		/// <summary>
		///  批量编辑Sku
		/// </summary>
		private void BatchEditSku(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			if (_viewModel.Value.SkuPriceList.IsEmptyAndGreaterThanZero())
			{
				var source = _viewModel.Value.SkuPriceList.Select(o => o.SkuCode);
				// Same flow as BatchFilling, but it edits SKU codes; SKUs with no returned line
				// get an empty code.
				var temp = new BatchUpdate(_viewModel.Value.SkuPriceList.Select(s => string.Join("-", s.SkuPropertyList.Select(k => k.DisplayAttrValue))).ToList(), source.ToList(), true);
				if (temp.ShowDialog() == true)
				{
					var item = temp.ContentText;
					var index = 0;
					foreach (var skuprice in _viewModel.Value.SkuPriceList)
					{
						if (item.Count() > index)
						{
							skuprice.SkuCode = item[index].ToString();
							index++;
						}
						else
						{
							skuprice.SkuCode = "";
						}
					}
				}
			}
		}

		/// <summary>
		/// Border添加标签
		/// </summary>
		private void _border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var text = string.Empty;
			TextBox _txtBox = null;
			// A Border carries its label in a TextBlock Tag and its target TextBox as DataContext.
			// A TextBlock carries the target TextBox in its Tag.
			if (sender is Border)
			{
				text = ((sender as Border).Tag as TextBlock).Text;
				_txtBox = (sender as Border).DataContext as TextBox;
			}
			if (sender is TextBlock)
			{
				text = (sender as TextBlock).Text;
				_txtBox = (sender as TextBlock).Tag as TextBox;
			}
			#region 光标添加
			// The label is inserted with a leading space at the caret, and the caret moves past
			// it. For example, "abc" with the caret at 3 and label "new" gives "abc new" with the
			// caret at 7.
			text = " " + text;
			var t = _txtBox.Text;
			var index = _txtBox.SelectionStart;
			t = t.Insert(index, text);
			_txtBox.Text = t;
			_txtBox.SelectionStart = index + text.Length;
			_txtBox.Focus();
			#endregion
		}

		/// <summary>
		/// 图片按钮点击效果
		/// </summary>
		private void ImageButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The button's Tag holds the popup control that it opens.
			var items = (sender as ImageButton).Tag as PopupContentControl;
			items.OpenPopup(true);
		}

		/// <summary>
		/// 刷新飙升词
		/// </summary>
		private void refresh_SoaringWords_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The loading flag and message are set before the work starts. The callback passed to
			// ThreadProxy.Execute clears both once KeywordsSoaringWordsTake finishes.
			_viewModel.KeywordsIsLoadingData = true;
			_viewModel.KeywordsWaitMessage = "正在刷新....";
			ThreadProxy.Execute(_viewModel.KeywordsSoaringWordsTake, obj =>
			{
				_viewModel.KeywordsIsLoadingData = false;
				_viewModel.KeywordsWaitMessage = "";
			}, null);
		}
	}
}
