/*
 * Declares an empty view model class with only a parameterless constructor.
 */
using JSON.GTA.Wish.Entity;

namespace JSON.GTA.Wish.ViewModels
{
    public class RepeatedSKUViewModel
    {
        public RepeatedSKUViewModel()
        {
        }
    }
}
