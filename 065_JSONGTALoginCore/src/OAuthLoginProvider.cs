/*
 * Models an OAuth login provider whose only input is an authorization code. Validation reports a
 * message when that code is blank, and Error simply returns the indexer's result for
 * AuthorizedCode.
 */
namespace JSON.GTA.LoginCore
{
    public class OAuthLoginProvider : LoginProvider
    {
        public OAuthLoginProvider(string name, string type) : base(name, AuthType.OAuth, type)
        {
        }

        public string AuthorizedCode
        {
            get
            {
                return this._authorizedCode;
            }
            set
            {
                _authorizedCode = value;
                base.OnPropertyChanged("AuthorizedCode");
            }
        }

        public override string Error
        {
            get
            {
                return this["AuthorizedCode"];
            }
        }

        public override string this[string columnName]
        {
            get
            {
                // Unlike the user-name provider, this returns null rather than string.Empty when
                // the code is filled in or the column is anything else, so Error is null once a
                // code is present.
                return (columnName == "AuthorizedCode" && string.IsNullOrWhiteSpace(AuthorizedCode) ? ErrorMessage.LoginAuthorizedCodeNotEmptyErrorMessage : null);
            }
        }

        // Fields
        private string _authorizedCode;
    }
}
