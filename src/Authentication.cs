/*
 * Implements forms-authentication sign-in and restores the signed-in user on later requests.
 * Password or web-service login builds an encrypted forms ticket whose user data packs the user
 * id, language, format ids, an admin id and the auth name into one comma-separated string.
 * AuthenticationRequest decrypts that ticket from the forms cookie and installs a UserIdentity and
 * a matching thread culture. GetUserAuthName reads the login name from either that identity or a
 * Windows identity.
 */
using cz.belletix.db;
using cz.belletix.isor.Utils;
using log4net;
using NORSATIX.Isor.Common.Services;
using System;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;

namespace cz.belletix.isor.Frame
{
    public class Authentication
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region AuthenticationTicket
        /// <summary>
        /// Ticket lifetime in minutes, passed to AddMinutes, so 600 gives ten hours from creation.
        /// </summary>
        public const int AuthTicketExpiration = 600;
        /// <summary>
        /// Separator for ticketUserData; CreateAuthenticationTicket writes seven of them between
        /// eight values.
        /// </summary>
        public const char SplitChar = ',';


        /// <summary>
        /// A missing cookie, a value that fails to decrypt, or a null or expired ticket each leave
        /// ctx.User unchanged; only a valid ticket sets the user and both thread cultures.
        /// </summary>
        public static void AuthenticationRequest()
        {
            
            HttpContext ctx = HttpContext.Current;
            string cookieName = FormsAuthentication.FormsCookieName;
            HttpCookie cr = ctx.Request.Cookies[cookieName];
            if (cr == null)
            {
                return;
            }
            FormsAuthenticationTicket ft = null;
            try
            {
                ft = FormsAuthentication.Decrypt(cr.Value);
            }
            catch (Exception ex)
            {
                // Decryption failures are logged at Info level and treated like an absent cookie.
                log.Info(ex);
                // problem s desifrovanim ticketu
                return;
            }
            if (ft == null || ft.Expired)
            {
                return;
            }

            UserIdentity ui = new UserIdentity(ft);
            // Nastavit kulturu aktualniho aplikacniho kontextu dle uzivatele
            Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(ui.LangCode);
            // The formatting culture follows the UI culture, so dates and numbers match the user's
            // language code.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
            ctx.User = new GenericPrincipal(ui, new string[] { });
        }


        /// <summary>
        /// vrati jmeno prihlaseneho uzivatele. Pokud neni nikdo prihlasen, vrati false
        /// </summary>
        public static bool GetUserAuthName(out string userName)
        {
            userName = string.Empty;
            // Forms logins carry a GenericPrincipal; if its identity is not a UserIdentity, the
            // cast throws and the method returns false.
            if (HttpContext.Current.User is GenericPrincipal) // pokud prihlaseni pres FormAuthentication
            {
                try
                {
                    userName = ((UserIdentity)HttpContext.Current.User.Identity).AuthName;
                    return true;
                }
                catch (Exception ex)
                {
                    log.Info(ex);
                    return false;
                }
            }

            // Fallback for Windows authentication, where the name comes from the WindowsIdentity.
            var winPrincipal = HttpContext.Current.User as WindowsPrincipal; // pokud prihlaseni pres Windows authentication
            if (winPrincipal == null)
            {
                return false;
            }

            try
            {
                userName = ((WindowsIdentity)winPrincipal.Identity).Name;
                return true;
            }
            catch (Exception ex)
            {
                log.Info(ex);
            }
            return false;
        }

        /// <summary>
        /// Returns the auth name from the first "CZA" onward, matched case-insensitively through
        /// ToUpper; for example "X\cza12" gives "cza12". A name without it comes back whole, and
        /// with no signed-in user the result is an empty string.
        /// </summary>
        public static string GetCurrentUserCutAuthName()
        {
            string stAuthName;
            if (GetUserAuthName(out stAuthName))
            {
                if (!stAuthName.ToUpper().Contains("CZA"))
                {
                    return stAuthName;
                }
                return stAuthName.Substring(stAuthName.ToUpper().IndexOf("CZA"));
            }
            return string.Empty;
        }

        public static void Logout()
        {
            FormsAuthentication.SignOut();
        }

        /// <summary>
        /// Pokud existuje ReturnUrl, vrati se na tuto stranku, v opacnem pripade na defaultPage
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="defaultPage"></param>
        public static void RedirectFromLoginPage(HttpContext ctx,
            string defaultPage)
        {
            string retUrl = ctx.Request.Params["ReturnUrl"];
            // Passing endResponse false lets the current request keep running after the redirect
            // is issued.
            ctx.Response.Redirect(IsLocalUrl(retUrl) ? retUrl : defaultPage, false);
        }

        /// <summary>
        /// Rejects null, empty, leading whitespace, any control character, a leading backslash, and
        /// a leading "//" or "/\" (which name another host), then requires Uri.TryCreate as
        /// Relative. For example "/Main.aspx?x=1" passes and "//host/a" fails.
        /// </summary>
        private static bool IsLocalUrl(string url)
        {
            if (string.IsNullOrEmpty(url) || char.IsWhiteSpace(url[0]))
            {
                return false;
            }
            foreach (char c in url)
            {
                if (char.IsControl(c))
                {
                    return false;
                }
            }
            if (url[0] == '\\' || (url[0] == '/' && url.Length > 1 && (url[1] == '/' || url[1] == '\\')))
            {
                return false;
            }
            Uri uri;
            return Uri.TryCreate(url, UriKind.Relative, out uri);
        }

        /// <summary>
        /// Ze jmena zadaneho do formulare a zadaneho hesla provede autorizaci uzivatele
        /// </summary>
        public static AuthResult AuthByPassword(DBLib db, string enteredAuthName, string enteredPassword, string authName, out HttpCookie authTicket)
        {
            authTicket = null;
            // GetUser from DB
            RM.UserDb user;
            // The checks run in this order: lookup, then password, then auth type. So an unknown
            // name returns UserNotFound, and a wrong password returns Failed even for users who
            // are not allowed password login.
            if (!RM.UserDb.GetUserFromName(db, enteredAuthName, out user) || user == null)
            {
                return AuthResult.UserNotFound;
            }

            // Check Password
            if (enteredPassword != user.Password)
            {
                return AuthResult.Failed;
            }

            // Check AuthType
            if (!user.AuthByPassword)
            {
                return AuthResult.AuthTypeDenied;
            }

            // The display name is "SurName FirstName" and idUserAdmin is fixed at -1. The cookie
            // is only handed back through authTicket; it is not added to the response here.
            authTicket = CreateAuthenticationTicket(user.IdUser, string.Format("{0} {1}", user.SurName, user.FirstName),
                                                    user.LangCode, user.IdDateFormat, user.IdTimeFormat, user.IdNumberFormat, -1, authName);
            return AuthResult.Ok;
        }

        public static HttpCookie CreateAuthenticationTicket(int idUser, string userName, string msLangCode,
            int idDateFormat, int idTimeFormat, int idNumberFormat, int idUserAdmin, string authName)
        {
            // For example, 5, "cs-CZ", 1, 2, 3, -1, "a" gives "5,cs-CZ,1,2,3,-1,a".
            string ticketUserData = string.Format("{0}{1}{2}{1}{3}{1}{4}{1}{5}{1}{6}{1}{7}", idUser,
                SplitChar, msLangCode, idDateFormat, idTimeFormat, idNumberFormat, idUserAdmin, authName);

            // Creates a version 1, non-persistent ticket, issued now and expiring
            // AuthTicketExpiration minutes later.
            FormsAuthenticationTicket fat = new FormsAuthenticationTicket(1, userName, DateTime.Now, DateTime.Now.AddMinutes(AuthTicketExpiration), false, ticketUserData);

            string encryptedTicket = FormsAuthentication.Encrypt(fat);

            // Pokud se ted tohleto nastavi v Global.asax SessionBegin, tak to nefunguje:
            // http://support.microsoft.com/?scid=kb%3Ben-us%3B313116&x=17&y=22
            // The HttpResponse and HttpRequest objects are not available in the context.
            // Since SetAuthCookie indirectly calls these objects, the method fails.

            return new HttpCookie(FormsAuthentication.FormsCookieName, encryptedTicket); // predavame cookies
        }

        /// <summary>
        /// Ze jmena zadaneho do formulare se autorizuje jako uzivatel reginy. Default silent - v pripade chyby se neprovadi presmerovani
        /// </summary>
        public static bool AuthByWebServiceUserId(DBLib db, Employee employee)
        {
            try
            {
                // GetUser from DB
                RM.UserDb user = RM.UserDb.GetUserByWsId(db, employee.EmployeeId);

                if (user == null)
                {
                    return false;
                }

                // Check automatic login
                if (!user.AuthAutomatic)
                {
                    return false;
                }

                HttpCookie authTicket = CreateAuthenticationTicket(user.IdUser, string.Format("{0} {1}", user.SurName, user.FirstName),
                                                    user.LangCode, user.IdDateFormat, user.IdTimeFormat, user.IdNumberFormat, -1,
                                                    employee.AuthName);

                HttpContext.Current.Response.Cookies.Add(authTicket);

                // Decrypting the new cookie yields the FormsAuthenticationTicket that UserIdentity
                // needs, the same path AuthenticationRequest takes on later requests.
                FormsAuthenticationTicket ft = FormsAuthentication.Decrypt(authTicket.Value);

                UserIdentity ui = new UserIdentity(ft);

                // Nastavit kulturu aktualniho aplikacniho kontextu dle uzivatele
                Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.CreateSpecificCulture(ui.LangCode);
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                HttpContext.Current.User = new GenericPrincipal(ui, new string[] { });

                return true;
            }
            catch (Exception ex)
            {
                log.Info(ex);
            }
            return false;
        }
        #endregion
    }
}
