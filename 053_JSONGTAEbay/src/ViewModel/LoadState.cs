/*
 * Load states for data; NoLoad, value 0, is the default.
 */
namespace JSON.GTA.Ebay.ViewModel
{
    public enum LoadState
    {
        NoLoad = 0,
        Loading = 1,
        Error = 2,
        Loaded = 3,
    }
}
