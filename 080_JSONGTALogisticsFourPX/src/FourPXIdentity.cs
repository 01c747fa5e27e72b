/*
 * Holds the 4PX access token and, when the token is missing or a refresh is requested, asks for it
 * in a modal dialog; the token also serves as the Key that the data layer writes to its token
 * file.
 */
using JSON.GTA.Logistics.FourPX;
using JSON.GTA.Logistics;
using System.Windows;

namespace JSON.GTA.Logistics.FourPX
{
    /// <summary>
    /// 4px的密钥
    /// </summary>
    public class FourPXIdentity : LogisticsIdentityBase
    {
        public FourPXIdentity(string token)
            : this()
        {
            this.Token = token;
        }
        public FourPXIdentity() { }
        /// <summary>
        /// 用于保存的关键
        /// </summary>
        /// <value>关键.</value>
        public override string Key
        {
            get
            {
                return this.Token;
            }
        }

        public string Token { get; set; }

        public override bool Auth(bool isUpdate,ILogistics logistics)
        {
            // A dialog closed with null or false counts as failed authorization; a logistics
            // object that is not a FourPXLogistics reaches the dialog as null.
            if (string.IsNullOrEmpty(this.Token) || isUpdate)
            {
                InputTakenDialog dialog = new InputTakenDialog(this , logistics as FourPXLogistics);
                dialog.Owner = ApplicationExpand.GetActiveWindow(Application.Current);
                bool? r = dialog.ShowDialog();
                return r != null && r.Value;
            }
            return true;
        }

        public override string LogisticsName
        {
            get {
                return "4PX";
            }
        }
    }
}
