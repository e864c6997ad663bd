/*
 * Keeps one process-wide user record and signs in through TeslaLogin, either with email and
 * password or with an existing access token. Login reuses the in-memory record or loads the saved
 * one, and accepts it only when TeslaLogin.CheckToken succeeds. Both NewLogin overloads replace
 * the record first and save it only on success. Loginname, Password and Token read from that
 * record and are null until one of these calls has set it.
 */
using System;
using TeslaCoreForms.TeslaCoreBase;
using Xamarin.Essentials;

namespace TeslaCoreForms.TeslaBase
{
    /// <summary>
    /// Holds the signed-in user's credentials and token in memory. They are written to the
    /// Base64-encoded "UserData" file only after a successful login or token check.
    /// </summary>
    public class LoginManager
    {
        private UserData _ud = null;
        private static LoginManager _instance = null;
        /// <summary>
        /// Only read in this class: Login does nothing and returns false while it is true. Callers
        /// set it through LoginInProgress.
        /// </summary>
        private bool _logininprogress = false;

        public static LoginManager Instance
        {
            get
            {
                _instance = _instance ?? new LoginManager();
                return _instance;
            }
        }

        public UserData UD { get => _ud; }

        public bool LoginInProgress
        {
            get => _logininprogress;
            set => _logininprogress = value;
        }

        public string Loginname
        {
            get
            {
                if (_ud != null)
                    return _ud.email;
                else
                    return null;
            }
        }
        public string Password
        {
            get
            {
                if (_ud != null)
                    return _ud.password;
                else
                    return null;
            }
        }
        public string Token
        {
            get
            {
                if (_ud != null)
                    return _ud.token;
                else
                    return null;
            }
        }

        private LoginManager()
        {

        }
        /// <summary>
        /// A first login means the saved user file is absent, whatever is held in memory.
        /// </summary>
        public bool IsFirstlogin()
        {
            return !FileManager.Exists(FileManager.UserdataFile);
        }

        public bool HasInternetConnection()
        {
            return Connectivity.NetworkAccess == NetworkAccess.Internet;
        }

        public void Reset()
        {
            FileManager.Clear();
            _ud = null;
        }

        /// <summary>
        /// The record is replaced before the attempt, so after a failed login the previous user is
        /// gone from memory while the saved file stays untouched. Any exception is swallowed and
        /// reported as false.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> NewLogin(string email, string password)
        {
            try
            {
                _ud = new UserData
                {
                    email = email,
                    password = password
                };

                // Clears TeslaLogin's token and its cached check result, so the new credentials
                // are not judged by an earlier session.
                TeslaLogin.Instance.Reset();

                bool res = await TeslaLogin.Instance.DoLogin(_ud.email, _ud.password).ConfigureAwait(false);

                if (res)
                {
                    _ud.token = TeslaLogin.Instance.TeslaToken.AccessToken;
                    _ud.refreshtoken = TeslaLogin.Instance.TeslaToken.RefreshToken;
                    // CreatedAt and TokenExpiryDate are stored as their default string forms.
                    _ud.date = TeslaLogin.Instance.TeslaToken.CreatedAt.ToString();
                    _ud.expiredate = TeslaLogin.Instance.TeslaToken.TokenExpiryDate.ToString();

                    FileManager.SaveEncoded(_ud, FileManager.UserdataFile);
                }
                return res;
            }
            catch (Exception ex)
            {
                ex.ToString();
                return false;
            }


        }

        /// <summary>
        /// Waits synchronously on CheckToken. Email and password are set to empty strings, so
        /// afterwards Loginname and Password return empty strings rather than null. The record
        /// replaces the old one even when the check fails.
        /// </summary>
        public bool NewLogin(string token)
        {
            _ud = new UserData
            {
                email = "",
                password = "",
                token = token
            };
            TeslaLogin.Instance.Reset();
            bool result = TeslaLogin.Instance.CheckToken(_ud.token).Result;

            if (result)
            {
                _ud.token = token;
                // The stored date is the current UTC time of this check, not a token creation time
                // as in the password login.
                _ud.date = Toolbox.DateTime_ToString(DateTime.UtcNow);
                FileManager.SaveEncoded(_ud, FileManager.UserdataFile);
            }

            return result;
        }

        public bool Login()
        {
            bool result = false;
            if (!_logininprogress)
            {
                // Reuses the in-memory user if present, otherwise loads the encoded file. A
                // missing user or an empty token yields false.
                _ud = _ud ?? FileManager.LoadEncoded(typeof(UserData), FileManager.UserdataFile);
                // A loaded record with no token is kept in memory but never checked online.
                if (_ud != null && !string.IsNullOrEmpty(_ud.token))
                {
                    result = TeslaLogin.Instance.CheckToken(_ud.token).Result;
                }
            }
            return result;

        }


    }
}
