/*
 * View model behind AddProductBasisData, holding the template being edited, its name, and the
 * freight and promise template BLLs for the given shop. Both BLLs' DatasChanged events write the
 * current template ids back through their setters whenever the lists reload. SaveInfo refuses a
 * template whose Error text is set and otherwise hands it to ProductBasisInfoBLL.SaveData.
 */
using JSON.GTA.Ali.BLL;
using JSON.GTA.Ali.Entity;
using JSON.GTA.Entity;
using System;
using System.Linq;
using System.ComponentModel;

namespace JSON.GTA.Ali.Controls
{
    class BasisViewModels : INotifyPropertyChanged
    {
        /// <summary>
        /// The window reads BasisItems from this to check for duplicate template names.
        /// </summary>
        public ProductBasisInfoBLL bll;
        private string _fileName;
        private BasisProductConfigInfo _basisInfo;

        public BasisViewModels(OnlineShop shop)
        {
            this.BasisInfo = new BasisProductConfigInfo();
            this.CurrentShop = shop;
            this.FreightBLL = FreightTemplateBLL.EnsureInstance(CurrentShop);
            this.FreightBLL.DatasChanged += FreightTemplateBLL_DatasChanged;
            this.PromiseBLL = PromiseTemplateBLL.EnsureInstance(CurrentShop);
            this.PromiseBLL.DatasChanged += PromiseBLL_DatasChanged;
            this.bll = ProductBasisInfoBLL.CreateInstances();

            // Only a zero id is replaced: the first freight template flagged IsDefault is picked,
            // and 0 stays when Datas is null or has no default. The window replaces BasisInfo
            // afterwards when editing, so this pick affects new templates only.
            if (BasisInfo != null && BasisInfo.FreightTemplateId == 0)
                BasisInfo.FreightTemplateId = FreightBLL.Datas?.FirstOrDefault(s => s?.IsDefault ?? false)?.ID ?? 0L;
        }

        public OnlineShop CurrentShop { get; private set; }

        private void FreightTemplateBLL_DatasChanged(object sender, EventArgs e)
        {
            // Writes the id back to itself through its setter; the stored value does not change
            // here.
            if (BasisInfo != null) BasisInfo.FreightTemplateId = BasisInfo.FreightTemplateId;
        }

        private void PromiseBLL_DatasChanged(object sender, EventArgs e)
        {
            if (BasisInfo != null) BasisInfo.PromiseTemplateID = BasisInfo.PromiseTemplateID;
        }

        public PromiseTemplateBLL PromiseBLL { get; private set; }
        public FreightTemplateBLL FreightBLL { get; private set; }

        public string FileName
        {
            get { return _fileName; }
            // Setters raise PropertyChanged only when the value actually differs.
            set { if (_fileName != value) { _fileName = value; OnPropertyChanged("FileName"); } }
        }

        public BasisProductConfigInfo BasisInfo
        {
            get { return _basisInfo; }
            set { if (_basisInfo != value) { _basisInfo = value; OnPropertyChanged("BasisInfo"); } }
        }

        public bool SaveInfo()
        {
            try
            {
                // A non-blank Error blocks the save and becomes the thrown exception's message.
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
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyChanged));
            }
        }
    }
}
