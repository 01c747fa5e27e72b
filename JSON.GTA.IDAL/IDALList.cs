/*
 * A data-layer plug-in implements this, and MEF exports the implementation automatically. Each
 * property gives the full name of a data-access class to be created.
 */
using System.ComponentModel.Composition;

namespace JSON.GTA.IDAL
{
    /// <summary>
    /// 数据层插件通过 MEF 导出它（实现类自动导出）；各项是要创建的数据访问类的全名。
    /// </summary>
    [InheritedExport]
    public interface IDALList
    {
        string AddresserDALClass { get; }

        string CountryCodeDALClass { get; }

        string UserClass { get; }

        string ShopClass { get; }

        string ShopSettingDALClass { get; }

        string LogisticsDALClass { get; }

        string MarkDALClass { get; }
    }
}
