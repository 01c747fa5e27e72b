/*
 * Contract for exporters that take a non-generic sequence and report success.
 */
namespace JSON.Libraries.ExcelTemplate
{
    using System.Collections;

    public interface IExportProvider
    {
        bool Export(IEnumerable datas);
    }
}
