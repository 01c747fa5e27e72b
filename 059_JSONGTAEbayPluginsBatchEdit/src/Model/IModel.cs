/*
 * Describes a batch-edit model: a titled set of processors, one chosen by SelectedProcessorIndex,
 * that Process applies to a product passed by reference with an extra argument.
 */
using JSON.GTA.Ebay.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Ebay.Plugins.BatchEdit.Model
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
