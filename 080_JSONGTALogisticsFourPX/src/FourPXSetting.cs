/*
 * Holds one 4PX account built by Helper.GetAccounts: its token, whether it is open, and a
 * sort-submit flag.
 */
namespace JSON.GTA.Logistics.FourPX
{
    internal class FourPXSetting
    {
        public FourPXSetting(string toke, bool isOpen, bool isSortSubmit)
        {
            this.Token = toke;
            this.IsOpen = isOpen;
            this.IsSortSubmit = isSortSubmit;
        }

        public bool IsSortSubmit { get; set; }

        public string Token { get; set; }
        public bool IsOpen { get; set; }
      
        
    }
}
