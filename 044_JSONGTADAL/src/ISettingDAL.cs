/*
 * Contract for settings storage covering several groups: declare info saved singly or in bulk,
 * logistics accounts per company with a default, text settings keyed by SettingKeys, estimate
 * templates, and EUVTATax rows with a per-shop tax lookup.
 */
namespace JSON.GTA.DAL
{
    using JSON.GTA.Entity;
    using System.Collections.Generic;

    public interface ISettingDAL
    {
        bool SaveDeclareInfo(DeclareSetterInfo declare);

        bool SaveDeclareInfo(DeclareSetterInfo[] declares);

        DeclareSetterInfo[] GetDeclareInfo();

        bool SaveLogistiAccount(LogisticsAccount account);

        LogisticsAccount[] GetAccounts(int logistCompanyId);

        /// <summary>
        /// Takes the company id as well as the sequence id, so the default is set within one
        /// logistics company.
        /// </summary>
        bool SetAccountDefault(int logistCompanyId, int seqId);

        bool DeleteAccount(int seqId);

        bool SaveSetting(SettingKeys key, string content);

        string GetSetting(SettingKeys key);

        /// <summary>
        /// Returns an int, unlike the bool results of the other save methods here.
        /// </summary>
        int SaveEstimateTemplate(EstimateTemplate template);        

        List<EstimateTemplate> GetTemplates();

        bool DeleteTemplate(int seqId);

        List<EUVTATax> GetEUVTATaxs();
        string GetTax(int ShopID);
        bool SaveEUVTATaxs(EUVTATax[] eUVTATaxes);
    }
}
