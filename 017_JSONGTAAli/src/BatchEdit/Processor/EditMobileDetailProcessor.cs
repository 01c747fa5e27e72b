/*
 * Adds mobile-description entries to an existing array: in front when the handle given at
 * construction is exactly "PreviousAdd", and at the end for any other handle. Process builds a new
 * array from the current value and the entries held in the argument, and Title picks its caption
 * from the same handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JSON.GTA.Ali.BatchEdit;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;
using System.Windows;

namespace JSON.GTA.Ali.BatchEdit.Processor
{
    /// <summary>
    /// 手机描述
    /// </summary>
    class EditMobileDetailProcessor : JSON.GTA.BatchEditBase.ProcessorBase<MobileDetail[], EditMobileDetailInfo>
    {
        public EditMobileDetailProcessor(OnlineShop currentShop, Func<string> selectOnlineImage, string handle)
        {
            // A null image selector is rejected here, so _selectOnlineImage is never null once the
            // object exists.
            if (null == selectOnlineImage) throw new ArgumentNullException("selectOnlineImage");

            this._selectOnlineImage = selectOnlineImage;
            this.CurrentShop = currentShop;
            _handle = handle;
        }
        public OnlineShop CurrentShop { get; private set; }


        public override string Title
        {
            get
            {
                if (_handle == "PreviousAdd")
                {
                    return "前面添加手机描述";
                }
                else
                {
                    return "后面添加手机描述";
                }
            }
        }

        private readonly Func<string> _selectOnlineImage;
        private readonly string _handle;

        public override string DataTemplateKey
        {
            get { return "EditMobileDetailProcessor"; }
        }

        protected override EditMobileDetailInfo GetArgumentDefault()
        {
            return new EditMobileDetailInfo();
        }

        /// <summary>
        /// With no entries in the argument, the input comes back as it is, even when it is null.
        /// With a null input, the result is a copy of the entries. Example: value [A,B] with
        /// entries [X] gives [X,A,B] for "PreviousAdd" and [A,B,X] otherwise.
        /// </summary>
        protected override MobileDetail[] Process(MobileDetail[] value, EditMobileDetailInfo argument)
        {
            if (null != argument.Datas)
            {
                if (value != null)
                {
                    var list = value.ToList();
                    if (_handle == "PreviousAdd")
                    {
                        list.InsertRange(0, argument.Datas);
                    }
                    else
                    {
                        list.AddRange(argument.Datas);
                    }
                    value = list.ToArray();
                }
                else
                {
                    value = argument.Datas.ToArray();
                }
            }

            return value;
        }
    }
}
