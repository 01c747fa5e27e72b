/*
 * Describes one batch-edit field for a WishProduct: a title, its processors, which processor is
 * selected, and a Process call that edits the product by reference.
 */
using JSON.GTA.Wish.Entity;
using JSON.GTA.BatchEditBase;

namespace JSON.GTA.Wish.BatchEdit.Model
{
    public interface IModel
    {
        string Title { get; }
        void Process(ref WishProduct product, int selectedProcessorIndex, object argument);
        IProcessor[] Processors { get; }

        bool IsUnique { get; }
        bool IsTop { get; }

        int SelectedProcessorIndex { get; set; }
        IProcessor GetSelectedProcessor();

    }
}
