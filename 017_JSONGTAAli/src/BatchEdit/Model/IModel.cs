/*
 * Contract for a batch-edit model: display title and category, a processor list with a selected
 * index, several flags, and Process, which can replace the caller's AliProduct through ref.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Entity;
using JSON.GTA.Ali.Entity;

namespace JSON.GTA.Ali.BatchEdit.Model
{
    interface IModel
    {
        string Title { get; }
        bool Process(ref AliProduct product, int selectedProcessorIndex, object argument);
        string Category { get; set; }
        IProcessor[] Processors { get; }
        bool IsUnique { get; }
        bool IsTop { get; }
        bool IsCommon { get; set; }
        int SelectedProcessorIndex { get; set; }
        IProcessor GetSelectedProcessor();
    }
}
