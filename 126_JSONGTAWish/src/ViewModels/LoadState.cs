/*
 * Lists the states of a load; NoLoad is 0 and so is the default value.
 */
namespace JSON.GTA.Wish.ViewModels
{
    public enum LoadState
    {
        NoLoad = 0,
        Loading = 1,
        Error = 2,
        Loaded = 3
    }
}
