/*
 * A search item whose private constructor sets its tag to the loading label.
 */
namespace JSON.GTA.Ali.ViewModels
{
    class LoadingSearchItem : SearchItem
    {
        private LoadingSearchItem() 
        {
            this.Tag = Lang.LoadingSearchItemTag;
        }
    }
}
