/*
 * Batch-edit contract; InheritedExport exports every implementer for BatchEditHelper's import.
 */
using System;
using System.ComponentModel.Composition;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.Plugins
{
    [InheritedExport]
    public interface IAliBatchEdit
    {
        bool BatchEdit(AliProduct[] products, Func<string> selectOnlineImage);
    }
}
