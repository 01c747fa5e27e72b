/*
 * Holds the observable list of payment requests that RequestPavmentManagerView binds to and
 * refills.
 */
using JSON.GTA.Entity;

namespace JSON.GTA.ControlLibrary
{
    public class RequestPavmentManagerViewModel
    {
        /// <summary>
        /// With a private setter, the view clears and adds items instead of replacing the
        /// collection.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<RequestPavment> RequestPavments { get; private set; } = new System.Collections.ObjectModel.ObservableCollection<RequestPavment>();

        public RequestPavmentManagerViewModel()
        {

        }
    }
}
