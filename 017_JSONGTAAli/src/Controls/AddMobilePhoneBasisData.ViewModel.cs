/*
 * Backs the mobile detail template window with the template being edited and the BLL instance that
 * saves it. SaveInfo rejects a blank name before anything reaches the BLL.
 */
using System;
using System.ComponentModel;
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Controls
{
    public partial class AddMobilePhoneBasisData
    {
        /// <summary>
        /// 无线详情模板窗口的数据：正在编辑的模板（新建时为空模板）与模板库
        /// </summary>
        private class ViewModel : INotifyPropertyChanged
        {
            /// <summary>
            /// Starts with a new empty template, so BasisInfo is never null unless it is set to
            /// null.
            /// </summary>
            private MobileDetailTemplate _basisInfo = new MobileDetailTemplate();

            public ViewModel()
            {
                bll = ProductBasisInfoBLL.CreateInstances();
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public ProductBasisInfoBLL bll;

            public MobileDetailTemplate BasisInfo
            {
                get { return _basisInfo; }
                set
                {
                    // The event fires only when the reference changes; edits inside the same
                    // template raise nothing here.
                    if (_basisInfo != value)
                    {
                        _basisInfo = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("BasisInfo"));
                    }
                }
            }

            /// <summary>
            /// 保存模板（同名或同编号的模板被替换）；没有模板名称时抛出异常
            /// </summary>
            public bool SaveInfo()
            {
                // Whitespace-only names count as missing and throw, and the caller must catch the
                // exception.
                if (string.IsNullOrWhiteSpace(BasisInfo.TempName))
                    throw new Exception("请输入模板名称");
                // The result is whatever SaveMobileDetail returns.
                return bll.SaveMobileDetail(BasisInfo);
            }
        }
    }
}
