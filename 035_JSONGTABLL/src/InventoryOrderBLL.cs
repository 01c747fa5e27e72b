/*
 * Shared entry point for SKU liquidation tasks, holding a lookup from each task status's display
 * name to the status and a small sort and page-size config. The constructor builds the status
 * lookup and loads the config, so Config is set as soon as the instance exists. Liquidation
 * products are read straight from the inventory API. The config is kept as a serialized file in
 * the settings folder, read by GetConfig and written by SaveConfig.
 */
using System;
using System.Collections.Generic;
using JSON.GTA.API.Contract;
using JSON.Veltarix.API.Contract;
using System.IO;
namespace JSON.GTA.BLL
{
    /// <summary>
    /// SKU销毁管理
    /// </summary>
    public class InventoryOrderBLL
    {
        /// <summary>
        /// Created on first use; creation is not locked.
        /// </summary>
        private static InventoryOrderBLL _bll;
        private readonly IInventory _api;

        public static InventoryOrderBLL EnsureInstance
        {
            get { return _bll ?? (_bll = new InventoryOrderBLL()); }
        }

        private InventoryOrderBLL()
        {
            _api = ApiClient.GetInventoryClient();

            // Maps each enum member's display name to the member; two members sharing a display
            // name would make Add throw.
            this.OrderStatus = new Dictionary<string, TaskStatusType>();
            foreach (var s in Enum.GetNames(typeof(TaskStatusType)))
            {
                var status = (TaskStatusType)Enum.Parse(typeof(TaskStatusType), s);
                this.OrderStatus.Add(status.GetDisplayName(), status);
            }

            // Loads the saved config or defaults, so Config is not null after construction.
            this.GetConfig();
        }

        public Dictionary<string, TaskStatusType> OrderStatus { get; private set; }

        public List<LiquidationTask> GetLiquidationTaskList(int pageIndex, int pageSize, string serachTxt, TaskStatusType? selectStatus, out int pageCount)
        {
            pageCount = 1;

            return null;
        }

        public List<LiquidationProducts> GetLiquidationProducts( long seqId)
        {
            return _api.GetLiquidationProductsById( seqId);
        }

        public LiquidationTask GetLiquidationTask(long seqId)
        {
            return new LiquidationTask();
        }

        public bool UpdateLiquidationTaskStatus(long seqId, TaskStatusType status)
        {
            switch (status)
            {
                case TaskStatusType.Canceled:
                     
                    break;
                case TaskStatusType.Liquidated:
                   
                    break;
                case TaskStatusType.Liquidating:
                   

                    break;
                case TaskStatusType.Rejected:
                    

                    break;
            }
            return false;
        }

        public bool UpdateLiquidationProducts(long seqId, LiquidationProducts[] products)
        {
            return false;
        }

        public bool AddLiquidationTask(LiquidationProducts[] products)
        {
            return false;
        }

        public InventoryOrderConfig Config { get; set; }

        [Serializable]
        public class InventoryOrderConfig
        {
            public string OrderByName { get; set; }
            public string OrderByType { get; set; }
            /// <summary>
            /// Both page sizes default to 50 when no file exists or it cannot be read.
            /// </summary>
            public int OrderPageSize { get; set; } = 50;
            public int OrderAddPageSize { get; set; } = 50;
        }

        private string GetConfigPath()
        {
            return Path.Combine(AppUtility.SettingsPath, "InventoryOrderConfig.config");
        }

        public InventoryOrderConfig GetConfig()
        {
            // A missing file, or a read or deserialize error, falls back to defaults; the
            // exception is swallowed.
            if (File.Exists(this.GetConfigPath()))
            {
                try
                {
                    var config = File.ReadAllText(this.GetConfigPath());
                    // The assignment stores the config and also returns it.
                    return this.Config = ContractHelper.Deserialize<InventoryOrderConfig>(config);
                }
                catch
                {
                }
            }

            return this.Config = new InventoryOrderConfig();
        }

        public void SaveConfig()
        {
            // Overwrites the file with the current Config; IO errors are not caught.
            File.WriteAllText(this.GetConfigPath(), ContractHelper.Serialize(this.Config));
        }
    }
}
