/*
 * Contract for one batch-editable product field: a display title, processors with a selected
 * index, and Process, which edits a product passed by reference.
 */
using JSON.GTA.BatchEditBase;
using JSON.GTA.Ebay.Entity;

namespace JSON.GTA.Ebay.BatchEdit.Model
{
    public interface IModel
    {
        string Title { get; }

        void Process(ref EbayItemBusinessProduct product, int selectedProcessorIndex, object argument);

        IProcessor[] Processors { get; }

        bool IsUnique { get; }

        bool IsTop { get; }

        int SelectedProcessorIndex { get; set; }

        IProcessor GetSelectedProcessor();
    }
}
