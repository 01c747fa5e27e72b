/*
 * Batch-edits a product's qualification entries. GetValue hands processors an array copy of the
 * entries, and SetValue either replaces the product's list or merges the processed entries into it
 * by Key. The two processors offered are the same type, built with 0 and 1.
 */
using JSON.GTA.Ali.BatchEdit.Processor;
using JSON.GTA.Ali.Entity;
using JSON.GTA.BatchEditBase;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class QualificationStruct : SimpleModelBase<CategoryQualification[]>
    {
        public override string Category { get; set; } = "基本信息";

        #region Title

        public override string Title
        {
            get { return "资质信息"; }
        }

        #endregion

        #region GenProcessors

        /// <summary>
        /// The two processors differ only in the constructor argument passed to
        /// QualificationStructProcessor.
        /// </summary>
        protected override IProcessor[] GenProcessors()
        {
            return new IProcessor[] 
            {
                new QualificationStructProcessor(0),
                new QualificationStructProcessor(1)
            };
        }


        #endregion

        #region Get/Set Value

        /// <summary>
        /// Copies the list into a new array; a null list stays null.
        /// </summary>
        protected override CategoryQualification[] GetValue(AliProduct product)
        {
            return product.QualificationStruct?.ToArray();
        }

        /// <summary>
        /// Has three paths. When IsEmptyAndGreaterThanZero is false for the current list, the
        /// product list is replaced by value, and a null value stays null. Otherwise a null value
        /// clears the list. Otherwise value is merged in by Key. The method always returns true.
        /// </summary>
        protected override bool SetValue(ref AliProduct product, CategoryQualification[] value)
        {
            if (!product.QualificationStruct.IsEmptyAndGreaterThanZero())
            {
                product.QualificationStruct = value?.ToList();
            }
            else if (value == null)
            {
                product.QualificationStruct = null;
            }
            else
            {
                var list = product.QualificationStruct.ToList();
                foreach (var item in value)
                {
                    // An existing key has its Value overwritten on the first matching entry, and a
                    // new key is appended. For example, {A:1, B:2} merged with {B:5, C:7} gives
                    // {A:1, B:5, C:7}.
                    if (list.Contains(i => i.Key == item.Key))
                    {
                        list.FirstOrDefault(i => i.Key == item.Key).Value = item.Value;
                    }
                    else
                    {
                        list.Add(item);
                    }
                }

                product.QualificationStruct = list;
            }
            return true;
        }
        #endregion
    }
}
