/*
 * Offers the main window a static AddUser relay command that calls a private static handler.
 */
using JSON.GTA.Commands;
using JSON.GTA.ControlLibrary;
using JSON.GTA.LoginCore;
using JSON.GTA.Service;

namespace JSON.GTA.ViewModel
{
    public class MainWindowViewModel 
    {
        #region DelegateCommand
        /// <summary>
        /// Being static, this one command is shared by every instance.
        /// </summary>
        public static readonly RelayCommandNoParameter AddUser = new RelayCommandNoParameter(() => AddUser_Execute(), null);

        private static void AddUser_Execute()
        {
       
           
        }

        #endregion




        public MainWindowViewModel()
        {
        }
    }
}
