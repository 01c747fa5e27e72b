/*
 * Names the classes of one set of data-access classes as strings. InheritedExport makes every
 * class that implements this interface a MEF export of it.
 */
using System.ComponentModel.Composition;

namespace JSON.GTA.Magento.IDAL
{
    /// <summary>
    /// 一套数据访问类的类名（DALFactory 通过 MEF 从配置的 DAL 程序集导入）
    /// </summary>
    [InheritedExport]
    public interface IDALList
    {
        string DBClass { get; }
        string DBProviderKey { get; }
        string CategoryClass { get; }
        string ProductAttributeSetClass { get; }
        string WebsiteClass { get; }
        string ProductClass { get; }
    }
}
