/*
 * Handles two background-thread callbacks for the product view model. The qualification callback
 * stores category qualification items in QualificationDatas. When those items belong to the
 * product currently shown, it either merges the product's saved values into them or subscribes to
 * their value changes. The price callback ends the progress display and reports any error.
 */
using GTA.Collect.Model;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.API;
using JSON.GTA.API.Contract;
using JSON.GTA.BasicLibrary;
using JSON.GTA.BLL;
using JSON.GTA.Caching;
using JSON.GTA.Controls;
using JSON.GTA.ControlLibrary;
using JSON.GTA.ControlLibrary.MelroDex;
using JSON.GTA.Entity;
using JSON.GTA.Utilities;
using JSON.Translators;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Dynamic;
using System.Linq;
using System.Timers;
using System.Windows;

namespace JSON.GTA.Ali.ViewModels
{
    public partial class ProductViewModel : INotifyPropertyChanged, IDisposable
    {
        private void ProductCreateForCategoryAttribute(ThreadProxyCallbackResult obj)
        {
            if (obj.HasError)
            {
                MessageBoxHelper.ShowMessage(obj.Error.Message);
                return;
            }
            // The as cast yields null when Result is not a CategoryQualification array.
            CategoryQualification[] qualificationStructs = obj.Result as CategoryQualification[];
            if (qualificationStructs.IsEmptyAndGreaterThanZero())
            {
                QualificationDatas = qualificationStructs;
            }
            else
            {
                QualificationDatas = null;
            }

            // The reference comparison skips results requested for a product that is no longer the
            // current Value.
            if ((object)obj.Tag == (object)Value && QualificationDatas.IsEmptyAndGreaterThanZero())
            {
                // This branch runs only when the product already holds at least one non-blank
                // saved qualification value.
                if (Value.QualificationStruct?.Where(i => !string.IsNullOrWhiteSpace(i.Value))?.IsEmptyAndGreaterThanZero() == true)
                {
                    foreach (var item in QualificationDatas)
                    {
                        // Items whose Key has no saved counterpart keep their own Value.
                        if (Value.QualificationStruct.FirstOrDefault(i => i.Key == item.Key) != null)
                        {
                            item.Value = Value.QualificationStruct.FirstOrDefault(i => i.Key == item.Key).Value;
                        }
                    }

                    // After merging, the product's list is replaced by the fetched items, and the
                    // method returns before subscribing ValueChage.
                    Value.QualificationStruct = QualificationDatas?.ToList();
                    return;
                }
                foreach (var item in QualificationDatas)
                {
                    item.ValueChage += ValueChage;//自定义值改变
                }
            }
        }

        private void Price_CalculatingHandlerResult(ThreadProxyCallbackResult result)
        {
            // Progress is hidden first, so it ends whether or not the calculation failed.
            IsShowProgress = false;

            if (result.HasError)
            {
                MessageBoxHelper.ShowMessage(result.Error.Message);
            }
        }
    }
}
