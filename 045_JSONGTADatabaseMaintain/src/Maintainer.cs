/*
 * Creates or upgrades the application's databases behind a modal progress dialog. Start shows the
 * dialog, and when it loads it binds this object as its DataContext and starts a BackgroundWorker.
 * The worker first upgrades the common databases, then, for each associated shop, runs every
 * per-shop maintain whose ShopType matches. CurrentMaintain is set before each step, so the dialog
 * can show which maintain is running. When the worker finishes, any error is shown and the dialog
 * is closed.
 */
using System;
using System.Linq;
using System.Windows;
using System.ComponentModel;
using JSON.GTA.ControlLibrary;

namespace JSON.GTA.DatabaseMaintain
{
    public class Maintainer : INotifyPropertyChanged
    {
        #region Private Variables
        /// <summary>
        /// NonSerialized can only be applied to a field, so the event uses explicit accessors over
        /// this delegate field to keep subscribers out of serialization.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        private Maintain _currentMaintain;
        private UpgradeProgress _progressDialog;
        #endregion

        #region Public Event

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                _propertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
            }
        }

        /// <summary>
        /// This is raised on the worker thread, because CurrentMaintain changes inside DoWork.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this._propertyChanged != null)
            {
                this._propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Public Property
        /// <summary>
        /// Each entry runs for every shop whose ShopType equals its own, so several entries of one
        /// type all run, in this order.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyCollection<ShopDBMaintain> ShopDBMaintains
        {
            get;
            private set;
        }

        // 当前正在运行的Maintain。
        public Maintain CurrentMaintain
        {
            get
            {
                return _currentMaintain;
            }
            private set
            {
                // Assigning the same maintain again raises no notification.
                if (_currentMaintain != value)
                {
                    _currentMaintain = value;
                    OnPropertyChanged("CurrentMaintain");
                }
            }
        }
        #endregion

        public Maintainer()
        {
            this.ShopDBMaintains = new System.Collections.ObjectModel.ReadOnlyCollection<ShopDBMaintain>(
                new ShopDBMaintain[] {
                    new AliProduct(),
                    AliOrder.CreateInstanceForOrder(),
                    new DHOrder(),
                    new MgtProduct(),
                    new EBOrder(),
                    new EBProduct(),
                    new WSOrder(),
                    new WSProduct()});
        }

        public void Start()
        {
            // A new dialog is made on each call, and ShowDialog blocks until the completion
            // handler sets DialogResult.
            _progressDialog = new UpgradeProgress();

            _progressDialog.Loaded += new RoutedEventHandler(dialog_Loaded);
            _progressDialog.ShowDialog();
        }

        public static void UserDBCreateOrUpgrade()
        {
            var user = new User();
            user.CreateOrUpgrade();
        }

        #region Private Interface

        private void dialog_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once, so the null DataContext check ensures only one
            // worker is started.
            if (_progressDialog.DataContext == null)
            {
                _progressDialog.DataContext = this;

                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += new DoWorkEventHandler(worker_DoWork);
                worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
                worker.RunWorkerAsync();
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            // Unhooking the handlers stops the finished worker from keeping a reference back to
            // this object.
            worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // An exception thrown in DoWork arrives here as e.Error; it is shown, and the dialog
            // is still closed afterwards.
            if (e.Error != null)
            {
                MessageBoxHelper.ShowDialogMessage(e.Error.Message, null);
            }

            // Setting DialogResult closes the modal dialog, which lets ShowDialog in Start return.
            _progressDialog.DialogResult = true;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            CreateOrUpgrade();
        }

        private void CreateOrUpgrade()
        {
            // The common databases are handled before any shop.
            CreateOrUpgradeCommonDB();

            var shopBLL = new BLL.Shop();

            // The associated shops are copied into an array first, so the loop works over a fixed
            // snapshot of them.
            var shops = AppContext.AssociatedShops.ToArray();
            foreach (var shop in shops)
            {
                CreateOrUpgrade(shopBLL, shop);
            }
        }

        private void CreateOrUpgradeCommonDB()
        {
            var aliCommon = new AliCommon();
            CurrentMaintain = aliCommon;
            aliCommon.CreateOrUpgrade();

            var aliMapping = new AliMapping();
            CurrentMaintain = aliMapping;
            aliMapping.CreateOrUpgrade();

            var wsProductAttr = new WSProductAttr();
            CurrentMaintain = wsProductAttr;
            wsProductAttr.CreateOrUpgrade();

            var aliIssueDB = new AliIssueDB();
            CurrentMaintain = aliIssueDB;
            aliIssueDB.CreateOrUpgrade();
        }

        /// <summary>
        /// If a shop's type matches no entry, nothing runs and CurrentMaintain keeps its previous
        /// value.
        /// </summary>
        public void CreateOrUpgrade(BLL.Shop shopBLL, Entity.ONLINE_SHOP shop)
        {
            foreach(var maintain in ShopDBMaintains)
            {
                if(maintain.ShopType == shop.ShopType)
                {
                    CurrentMaintain = maintain;
                    maintain.CreateOrUpgrade(shopBLL, shop);
                }
            }
        }
        #endregion
    }
}
