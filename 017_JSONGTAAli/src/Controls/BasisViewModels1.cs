/*
 * View model with the same shape as BasisViewModels: a new BasisInfo, the shop's freight and
 * promise template BLLs, a FileName, and a SaveInfo that validates through BasisInfo.Error before
 * calling SaveData. Unlike BasisViewModels, its constructor picks no default freight template, so
 * FreightTemplateId keeps whatever the new BasisProductConfigInfo holds.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.ComponentModel;

namespace JSON.GTA.Ali.Controls
{
    class BasisViewModels1 : INotifyPropertyChanged
    {
        public ProductBasisInfoBLL bll;
        private BasisProductConfigInfo _basisInfo;

        public BasisViewModels1(OnlineShop shop)
        {
            this.BasisInfo = new BasisProductConfigInfo();
            this.CurrentShop = shop;
            // EnsureInstance is called for this shop, and this object subscribes to DatasChanged
            // on what it returns, so each reload of that BLL's data runs the handlers below.
            this.FreightBLL = FreightTemplateBLL.EnsureInstance(CurrentShop);
            this.FreightBLL.DatasChanged += FreightTemplateBLL_DatasChanged;
            this.PromiseBLL = PromiseTemplateBLL.EnsureInstance(CurrentShop);
            this.PromiseBLL.DatasChanged += PromiseBLL_DatasChanged;
            this.bll = ProductBasisInfoBLL.CreateInstances();
        }

        public OnlineShop CurrentShop { get; private set; }

        private void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            // Writes the current id back through its own setter when freight templates reload; the
            // value itself is unchanged.
            if (BasisInfo != null) BasisInfo.FreightTemplateId = BasisInfo.FreightTemplateId;
        }

        private void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            if (BasisInfo != null) BasisInfo.PromiseTemplateID = BasisInfo.PromiseTemplateID;
        }

        public PromiseTemplateBLL PromiseBLL { get; private set; }
        public FreightTemplateBLL FreightBLL { get; private set; }

        public BasisProductConfigInfo BasisInfo
        {
            get { return _basisInfo; }
            // Raises PropertyChanged only on a real change; FileName below follows the same rule.
            set { if (_basisInfo != value) { _basisInfo = value; OnPropertyChanged("BasisInfo"); } }
        }
        private string _fileName;
        public string FileName
        {
            get { return _fileName; }
            set { if (_fileName != value) { _fileName = value; OnPropertyChanged("FileName"); } }
        }

        public bool SaveInfo()
        {
            try
            {
                // A null or blank Error lets SaveData run and its bool is returned; any other text
                // is thrown as the exception message.
                if (string.IsNullOrWhiteSpace(BasisInfo.Error))
                {
                    return bll.SaveData(BasisInfo);
                }
                else
                {
                    throw new Exception(BasisInfo.Error);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyChanged)
        {
            // With no subscribers, nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }
    }
}
