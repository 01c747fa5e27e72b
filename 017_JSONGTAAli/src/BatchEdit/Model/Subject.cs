/*
 * Batch-edit model for product titles, which are held per language in SubjectList. GetValue pairs
 * the whole title collection with the currently chosen LocaleType, so the selected language
 * travels with the value, and SetValue stores only the edited collection back. The thirteen
 * multilingual text processors are created on first request and reused for the life of the model.
 */
using JSON.GTA.BasicLibrary;
using JSON.GTA.BatchEditBase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Ali.BatchEdit.Processor;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    class Subject : SimpleModelBase<KeyValuePair<ReadOnlyCollection<CommonModel>, string>>
    {



        public override string Category { get; set; } = "基本信息";

        public Subject()
        {
            // LocaleTypes starts empty; nothing in this class fills it.
            LocaleTypes = new List<string>();
        }


        public override string Title
        {
            get { return "标题"; }
        }

        /// <summary>
        /// Overridden to true; the LocaleType paired into the value by GetValue is what names the
        /// language being edited.
        /// </summary>
        public override bool IsMultilingual { get { return true; } }


        protected override KeyValuePair<ReadOnlyCollection<CommonModel>, string> GetValue(AliProduct product)
        {
            return new KeyValuePair<ReadOnlyCollection<CommonModel>, string>(product.SubjectList,LocaleType);
        }

       
        /// <summary>
        /// Read on every GetValue call, so it should be set before processing; a null is passed
        /// along unchanged.
        /// </summary>
        public string LocaleType { get; set; }

        public List<string> LocaleTypes { get; set; }

        private IProcessor[] processors;

        protected override IProcessor[] GenProcessors()
        {
            // Built once per model instance; later calls return the same array and the same
            // processor objects.
            if (null == processors)
            {
                processors = new IProcessor[]
                {
                    new FrontAddTextMultilingual(true),
                    new FrontRemoveTextMultilingual(true),
                    new FrontAddTextMultilingual(false),
                    new FrontRemoveTextMultilingual(false),
                    new FindAndReplaceTextMultilingual(),
                    new ReplaceAllTextMultilingual(),
                    new KeepNumberMultilingual(KeepNumberMultilingual.ReserveWay.Before),
                    new KeepNumberMultilingual(KeepNumberMultilingual.ReserveWay.Later),
                    new RemoveInvalidCharactersMultilingual(),
                    new FirstLetterToUpperMultilingual(FirstLetterToUpperMultilingual.SubjectHandle.FirstToUpper),
                    new FirstLetterToUpperMultilingual(FirstLetterToUpperMultilingual.SubjectHandle.FirstLetterToUpper),
                    new FirstLetterToUpperMultilingual(FirstLetterToUpperMultilingual.SubjectHandle.ToUpper),
                    new FirstLetterToUpperMultilingual(FirstLetterToUpperMultilingual.SubjectHandle.ToLower)
                };
            }
            return processors;
        }

        /// <summary>
        /// The locale string in value.Value is dropped, and true is returned without comparing the
        /// old and new collections.
        /// </summary>
        protected override bool SetValue(ref AliProduct product,
            KeyValuePair<ReadOnlyCollection<CommonModel>,string> value)
        {
            product.SubjectList = value.Key;
            return true;
        }

    }
}
