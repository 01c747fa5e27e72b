/*
 * Holds one batch-edit action as a model, a processor index, an argument, a title and display
 * text, and raises a change notification when IsEditing changes. There are two ways to build one.
 * The first reads the argument and processor details from a model's current selection. The second
 * rebuilds them from stored strings, using argumentName to choose how the argument string becomes
 * an object. That object is either a processor instance that fills itself through
 * DeserializeObject, or a value deserialized directly with Json.NET. Process later hands the
 * stored index and argument back to the model for each product.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Ali.BatchEdit.Model;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using Newtonsoft.Json;
using JSON.GTA.Ali.BLL;
using JSON.Trackers;
using JSON.GTA.API.Contract;

namespace JSON.GTA.Ali.BatchEdit
{
    class ActionItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for IsEditing; a notification is raised only when it changes.
        /// </summary>
        bool _isEditing;
        public string ProcessorTitle { get; private set; }
        public IModel Model { get; private set; }
        public int SelectedProcessorIndex { get; private set; }
        /// <summary>
        /// Holds either a processor object or a plain deserialized value, depending on how the item
        /// was built; Model.Process receives it unchanged, so its runtime type must be one the
        /// model's selected processor accepts.
        /// </summary>
        public dynamic Argument { get; private set; }
        /// <summary>
        /// Text shown for the argument, kept separately from Argument so it does not have to be
        /// worked out from the object again.
        /// </summary>
        public string DisplayArgumnet { get; private set; }
        /// <summary>
        /// Type-name key for Argument; the second constructor switches on this same string to
        /// rebuild the argument from its stored form.
        /// </summary>
        public string ArgumentName { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached, so calling it with no
        /// subscribers does nothing.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public bool IsEditing
        {
            get
            {
                return this._isEditing;
            }
            set
            {
                // Assigning the current value again raises no event.
                if (this._isEditing != value)
                {
                    this._isEditing = value;
                    OnPropertyChanged("IsEditing");
                }
            }
        }


        /// <summary>
        /// The ref refers to this method's own parameter, so a product the model assigns through it
        /// is not passed back to the caller; the returned bool is the only result returned here.
        /// </summary>
        public bool Process(AliProduct product)
        {
            return Model.Process(ref product,SelectedProcessorIndex, Argument);
        }

        /// <summary>
        /// Builds the item from a model's current state; the processor index is copied now, so
        /// changing the model's selection later does not change this item.
        /// </summary>
        public ActionItem(IModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            this.Model = model;
            this.SelectedProcessorIndex = model.SelectedProcessorIndex;
            var processor = model.GetSelectedProcessor();
            this.Argument = processor.GetArgument();
            // ArgumentName is set only for a non-null argument; with a null argument it stays
            // null. Type.FullName writes nested types with '+', which is why the other
            // constructor's switch also accepts '+' forms.
            if (this.Argument != null)
                this.ArgumentName = processor.GetTypes().FullName;
            this.DisplayArgumnet = processor.GetDisplayArgumnet();
            this.ProcessorTitle = processor.Title;
        }


        /// <summary>
        /// Rebuilds an item from stored strings; currentShop, attributeValue2s and Products are
        /// read only by the switch cases that need them.
        /// </summary>
        public ActionItem(IModel model, string argument, string argumentName, int selectedProcessorIndex, string title,
            string displayArgumnet, OnlineShop currentShop, List<AliProductAttributeValue2> attributeValue2s, AliProductItem[] Products)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            this.Model = model;
            ProcessorConvert processor = null;
            // Writes the index into the shared model as well as into this item, so building an
            // item changes the model's selection.
            this.Model.SelectedProcessorIndex = SelectedProcessorIndex = selectedProcessorIndex;
            // For these two model types the stored argumentName is ignored and replaced, and the
            // replaced name is the one kept in ArgumentName at the end.
            if (model is FreightTemplate)
            {
                argumentName = "JSON.GTA.Ali.Entity.AliFreightTemplate";
            }
            else if (model is BrandModels)
            {
                argumentName = "JSON.GTA.Ali.Entity.AliProductAttributeValue2";
            }
            // Each case takes one of two paths: it creates an empty processor that is filled after
            // the switch, or it sets Argument directly. Many names appear in both '.' and '+'
            // spellings so either form matches. A name that no case lists leaves processor null
            // and Argument unset, while ArgumentName is still stored.
            switch (argumentName)
            {
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductSkupropertyPriceAttributeArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ProductSkupropertyPriceAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.BatchEditBase.FindAndReplaceTextProcessor+Info":
                    processor = new JSON.GTA.BatchEditBase.FindAndReplaceTextProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.TranslationMultilingualProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Processor.TranslationMultilingualProcessor+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.TranslationMultilingualProcessor.Info();
                    break;
                case"JSON.GTA.BatchEditBase.TextProcessorByIgnoreCase.Info":
                    processor = new JSON.GTA.BatchEditBase.TextProcessorByIgnoreCase.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductSkupropertyQuantityAttributeArgument":

                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ProductSkupropertyQuantityAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductSkuPropertyImageAttributeArgument":
                    processor = new Processor.ProductSkuPropertyImageAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductSkuPropertyCustomAttributeArgument":
                    processor = new Processor.ProductSkuPropertyCustomAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.SettingPositionImagesProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Processor.SettingPositionImagesProcessor+Info":
                    processor = new Processor.SettingPositionImagesProcessor.Info();
                    break;
                // Matches only the full assembly-qualified generic name, so a different assembly
                // identity in the stored string falls through to no case.
                case "System.Collections.Generic.List`1[[JSON.GTA.Ali.Entity.CommonModel, JSON.GTA.Ali.Entity, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null]]":
                    this.Argument = JsonConvert.DeserializeObject<List<CommonModel>>(argument);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AddImageProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Processor.AddImageProcessor+Info":
                    processor = new Processor.AddImageProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.RemoveCustomPropertiesProcessor.ArgumentInfo":
                case "JSON.GTA.Ali.BatchEdit.Processor.RemoveCustomPropertiesProcessor+ArgumentInfo":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.RemoveCustomPropertiesProcessor.ArgumentInfo();
                    break;
                case "JSON.GTA.Ali.Entity.AliProductAttributeValue2":
                    // Picks the first attribute value whose Names text equals displayArgumnet or
                    // whose Id equals ConvertExt.ToInt64(argument); when nothing matches, Argument
                    // becomes null. attributeValue2s is enumerated here, so it must be supplied
                    // for this case.
                    Argument = attributeValue2s.FirstOrDefault(o => o.Names.ToString() == displayArgumnet || o.Id == ConvertExt.ToInt64(argument));
                    break;
                case "System.Int64[]"://是id数组，可多属性值
                    Argument = JsonConvert.DeserializeObject<long[]>(argument);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.GroupAppointReplaceProcessorArgument":
                    // These group processors receive the product array and the shop's
                    // ProductGroupBLL instance when they are created, before they read the
                    // argument string.
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.GroupAppointReplaceProcessorArgument(Products, ProductGroupBLL.EnsureInstance(currentShop));
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.EmptyProductAttributeArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.EmptyProductAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.EditDetailInfo":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.EditDetailInfo();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.EditMobileDetailInfo":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.EditMobileDetailInfo();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ClearInvalidGroupProcessorArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ClearInvalidGroupProcessorArgument(Products, ProductGroupBLL.EnsureInstance(currentShop));
                    break;
                case "JSON.GTA.Ali.BatchEdit.Model.SizeChart.Info":
                case "JSON.GTA.Ali.BatchEdit.Model.SizeChart+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Model.SizeChart.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Model.ReplaceMsrEuProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Model.ReplaceMsrEuProcessor+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ReplaceMsrEuProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Model.AlterMsrEuProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Model.AlterMsrEuProcessor+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AlterMsrEuProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductAttributeArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ProductAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AlterProudctNationArgumentNew":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AlterProudctNationArgumentNew(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AlterProudctNationArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AlterProudctNationArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AlterMasterPlateArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AlterMasterPlateArgument();
                    break;
                    case "JSON.GTA.Ali.BatchEdit.Processor.EmptyMasterPlateArgument":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.EmptyMasterPlateArgument();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AlterCustomPropertiesProcessor.Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AlterCustomPropertiesProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.AddCustomPropertiesProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Processor.AddCustomPropertiesProcessor+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.AddCustomPropertiesProcessor.Info();
                    break;
                    
                // All three stored names rebuild the same FindAndReplaceTextProcessor.Info type.
                case "JSON.GTA.BatchEditBase.FindAndReplaceTextProcessor.Info":
                case "JSON.GTA.BatchEditBase.ReplaceAllTextVideoProcessor.Info":
                case "JSON.GTA.BatchEditBase.FindAndReplaceVideoTextProcessor.Info":
                    processor = new JSON.GTA.BatchEditBase.FindAndReplaceTextProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ReplaceProductDetailModuleProcessor.Info":
                case "JSON.GTA.Ali.BatchEdit.Processor.ReplaceProductDetailModuleProcessor+Info":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ReplaceProductDetailModuleProcessor.Info();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ReplaceImageInDetailImageInDetailProcessor":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ReplaceImageInDetailImageInDetailProcessor();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.DetailImageInfoImageInDetailProcessor":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.DetailImageInfoImageInDetailProcessor();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ImageInDetailProcessor":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ImageInDetailProcessor();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.EmptyDetailInfo":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.EmptyDetailInfo();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ImageHttpsInDetailDetailProcessor":
                    processor = new JSON.GTA.Ali.BatchEdit.Processor.ImageHttpsInDetailDetailProcessor();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Model.BooleanItem":
                    processor = new JSON.GTA.Ali.BatchEdit.Model.BooleanItem();
                    break;
                case "JSON.GTA.Ali.Entity.AliUnit":
                    processor = new AliUnit();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductSkuPropertyAttributeArgument":
                    processor = new Processor.ProductSkuPropertyAttributeArgument(currentShop);
                    break;
                case "JSON.GTA.Ali.Entity.AliFreightTemplate":
                    Argument = JsonConvert.DeserializeObject<AliFreightTemplate>(argument);
                    break;
                case "System.String":
                    Argument = JsonConvert.DeserializeObject<string>(argument);
                    break;
                // Both "System.Int" and "System.Int32" are read as an int.
                case "System.Int":
                case "System.Int32":
                    Argument = JsonConvert.DeserializeObject<int>(argument);
                    break;
                case "System.Double":
                    Argument = JsonConvert.DeserializeObject<double>(argument);
                    break;
                case "JSON.GTA.Ali.Entity.AliReduceStrategy":
                    // The number goes through a byte before the enum cast. In an unchecked context
                    // only the low 8 bits survive, so a stored 258 becomes 2.
                    Argument = (AliReduceStrategy)(byte)JsonConvert.DeserializeObject<int>(argument);
                    break;
                case "JSON.GTA.Ali.Entity.AliPromiseTemplate":
                    Argument = JsonConvert.DeserializeObject<AliPromiseTemplate>(argument);
                    break;
                case "JSON.GTA.BatchEditBase.NumberKeepDigitProcessor+Info":
                    Argument = JsonConvert.DeserializeObject<JSON.GTA.BatchEditBase.NumberKeepDigitProcessor.Info>(argument);
                    break;
                case "JSON.GTA.API.Contract.MarketingModuleBaseInfo":
                    Argument = JsonConvert.DeserializeObject<MarketingModuleBaseInfo>(argument);
                    break;
                case "JSON.GTA.Ali.Entity.ProductDetailModuleInfo":
                    {
                        // The selected index picks the wrapper type. With 5 or 6, the one
                        // deserialized module becomes the single SelectedItems entry of the
                        // wrapper, and the wrapper becomes Argument. Any other index leaves
                        // Argument unset.
                        if (selectedProcessorIndex == 5)
                        {
                            var moduleInfo = JsonConvert.DeserializeObject<ProductDetailModuleInfo>(argument);
                            var procss = new Processor.ProductDetailModuleInfoProcess();
                            procss.SelectedItems = new[] { moduleInfo };
                            Argument = procss;
                        }
                        else if (selectedProcessorIndex == 6)
                        {
                            var moduleInfo = JsonConvert.DeserializeObject<ProductDetailModuleInfo>(argument);
                            var proce = new JSON.GTA.Ali.BatchEdit.Processor.ProductDetailModuleInfoBehind();
                            proce.SelectedItems = new[] { moduleInfo };
                            Argument = proce;
                        }
                        break;
                    }
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductDetailModuleInfoProcess":
                    processor = new Processor.ProductDetailModuleInfoProcess();
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ProductDetailModuleInfoBehind":
                    processor = new Processor.ProductDetailModuleInfoBehind();
                    break;
                case "JSON.GTA.Ali.Entity.AliProductCategory":
                    Argument = JsonConvert.DeserializeObject<AliProductCategory>(argument);
                    break;
                case "JSON.GTA.API.Contract.GtaTemplateInfo":
                    Argument = JsonConvert.DeserializeObject<GtaTemplateInfo>(argument);
                    break;
                case "JSON.GTA.Ali.BatchEdit.Processor.ReplaceMobileDetailModel":
                    Argument = JsonConvert.DeserializeObject<Processor.ReplaceMobileDetailModel>(argument);
                    break;
            }

            // This must run after the switch: only cases that created a processor reach it, and
            // the processor parses the raw argument string itself and then replaces Argument.
            if (processor != null)
            {
                processor.DeserializeObject(argument);
                this.Argument = processor;
            }
            // Stored even when no case matched, so the name survives although Argument may be
            // null.
            this.ArgumentName = argumentName;
            this.DisplayArgumnet = displayArgumnet;
            this.ProcessorTitle = title;
        }
    }
}
