/*
 * Runs every database creation or upgrade step in a fixed order. The shared databases go first,
 * one after another; then, for each associated shop, every shop step whose ShopType equals the
 * shop's runs. Each step becomes CurrentMaintain before it starts, which raises PropertyChanged so
 * a bound window shows that step's title, message and error choices. The steps run synchronously
 * on the calling thread, and each finishes before the next begins.
 */
using System;
using System.ComponentModel;
using System.Linq;
using JSON.GTA.Entity;

namespace JSON.GTA.DAL.DB
{
    /// <summary>
    /// 依次新建/升级公共数据库和各店铺的数据库；升级窗口绑定 CurrentMaintain。
    /// </summary>
    public class Maintainer : INotifyPropertyChanged
    {
        private Maintain _currentMaintain;

        public event PropertyChangedEventHandler PropertyChanged;

        public Maintainer()
        {
            // The order of this array is the order in which a shop's matching steps run. A shop
            // type with no entry here gets no database work.
            this.ShopDBMaintains = new ShopDBMaintain[] {
                new AliProduct(),
                AliOrder.CreateInstanceForOrder(),
                new AliProductImg(),
                new AliOrderRecord(),
                new AliMessage(),
                new AliChoiceProduct(),
                new AliChoiceWarehouseProduct(),
                new AliChoiceWarehouseProductLog(),
                new WishOrder(),
                new WishProduct(),
                new LazadaProduct(),
                new AriseProduct(),
                new JumiaProduct(),
                new DHGateOrder(),
                new MgtProduct(),
                new EbayOrder() };
        }

        /// <summary>
        /// 店铺数据库的维护，按店铺类型匹配
        /// </summary>
        public ShopDBMaintain[] ShopDBMaintains { get; private set; }

        /// <summary>
        /// 当前正在运行的维护
        /// </summary>
        public Maintain CurrentMaintain
        {
            get { return _currentMaintain; }
            private set
            {
                // Only a different instance raises PropertyChanged, so assigning the running step
                // again does not notify again.
                if (_currentMaintain != value)
                {
                    _currentMaintain = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentMaintain"));
                }
            }
        }

        /// <summary>
        /// 新建/升级用户数据库（登录前）
        /// </summary>
        public static void UserDBCreateOrUpgrade()
        {
            // The User step is never made CurrentMaintain, so a window bound to a Maintainer sees
            // nothing of it.
            new User().CreateOrUpgrade();
        }

        /// <summary>
        /// 新建/升级公共数据库和所有关联店铺的数据库
        /// </summary>
        public void CreateOrUpgrade()
        {
            CreateOrUpgradeCommonDB();

            // ToArray copies the shop list first, so the loop works over a snapshot taken before
            // any shop is upgraded.
            foreach (var shop in AppContext.AssociatedShops.ToArray())
                CreateOrUpgrade(shop);
        }

        /// <summary>
        /// 新建/升级一个店铺的数据库
        /// </summary>
        public void CreateOrUpgrade(OnlineShop shop)
        {
            // Every step whose ShopType matches runs, in array order, so a shop type with several
            // steps runs each of them.
            foreach (var maintain in ShopDBMaintains.Where(m => m.ShopType == shop.ShopType))
            {
                CurrentMaintain = maintain;
                maintain.CreateOrUpgrade(shop);
            }
        }

        private void CreateOrUpgradeCommonDB()
        {
            Run(new Setting(), m => m.CreateOrUpgrade());
            Run(new AliCommon(), m => m.CreateOrUpgrade());
            Run(new AliIssueDB(), m => m.CreateOrUpgrade());
            Run(new AliMapping(), m => m.CreateOrUpgrade());
            Run(new AliBuyerLevels(), m => m.CreateOrUpgrade());
            Run(new AliChoiceOrder(), m => m.CreateOrUpgrade());
            Run(new AliForecasRecord(), m => m.CreateOrUpgrade());
            Run(new AliOaidInfo(), m => m.CreateOrUpgrade());
            Run(new ReceiptRecord(), m => m.CreateOrUpgrade());
            Run(new ShopeeMapping(), m => m.CreateOrUpgrade());
            Run(new LazadaMapping(), m => m.CreateOrUpgrade());
            Run(new AriseMapping(), m => m.CreateOrUpgrade());
            Run(new WishShop(), m => m.CreateOrUpgrade());
            Run(new WishProductAttr(), m => m.CreateOrUpgrade());
            Run(new WishDeclare(), m => m.CreateOrUpgrade());
            Run(new Video(), m => m.CreateOrUpgrade());
            Run(new CaiNiao(), m => m.CreateOrUpgrade());
            Run(new FourPXBig(), m => m.CreateOrUpgrade());
            Run(new Message(), m => m.CreateOrUpgrade());
            Run(new CommonProperty(), m => m.CreateOrUpgrade());
            Run(new FunctionRecord(), m => m.CreateOrUpgrade());
        }

        /// <summary>
        /// The generic parameter lets each call pass a lambda typed to the concrete step.
        /// CurrentMaintain is set before that step's own work begins.
        /// </summary>
        private void Run<T>(T maintain, Action<T> createOrUpgrade) where T : Maintain
        {
            CurrentMaintain = maintain;
            createOrUpgrade(maintain);
        }
    }
}
