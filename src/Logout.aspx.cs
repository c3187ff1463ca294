/*
 * Logs the user out, or returns an admin who is acting as another user to their own account. If
 * the current identity carries an admin user id other than -1, the page passes the admin and
 * current ids to RevertUserIdentity and loads the admin's row. It builds a new ticket cookie from
 * that row, ends the current login and sends the new cookie. It then installs the admin's identity
 * and culture on this request and redirects to the main frame. Otherwise it logs out, expires the
 * HeaderInfo cookie and drops this session from the application's logged-user list.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Summary description for Logout.
	/// </summary>
	public class Logout : BasePage
	{

		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (UserIdentity.Current.IdAdminUser != -1)
            {
                // Read once, so the revert, the row lookup and the new ticket all use the same
                // admin id.
                int adminUser =UserIdentity.Current.IdAdminUser;

                UserIdentity.RevertUserIdentity(Db.GetConnectionDB(), adminUser, UserIdentity.Current.IdUser, UserIdentity.Current.ShortName);

                DataRow dr = UserIdentity.GetUser(Db.GetConnectionDB(), adminUser); 
                // LangCode and AuthName come from the identity being left, so the ticket is built
                // before Logout runs. A DBNull format column makes Convert.ToInt32 throw.
                HttpCookie cookieTicket = Authentication.CreateAuthenticationTicket(adminUser, dr["SurName"].ToString() + " " + dr["FirstName"].ToString(), UserIdentity.Current.LangCode, Convert.ToInt32(dr["IdDateFormat"]), Convert.ToInt32(dr["IdTimeFormat"]), Convert.ToInt32(dr["IdNumberFormat"]), -1, UserIdentity.Current.AuthName);
                // Reset the authentication ticket

                Authentication.Logout();
                // A past expiry makes the browser delete the HeaderInfo cookie.
                Response.Cookies.Add(new HttpCookie("HeaderInfo") { Expires = DateTime.Now.AddYears(-1) });

                // Added after Logout, so the admin's ticket is the last authentication cookie set
                // on the response.
                HttpContext.Current.Response.Cookies.Add(cookieTicket);
                // Decrypting the cookie just built gives a ticket for this request, whose User
                // still holds the old identity.
                FormsAuthenticationTicket ticket = FormsAuthentication.Decrypt(cookieTicket.Value);

                UserIdentity ui = new UserIdentity(ticket);
                // CreateSpecificCulture throws if the stored language code is not a known culture.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture(ui.LangCode);
                Thread.CurrentThread.CurrentCulture  = Thread.CurrentThread.CurrentUICulture;
                HttpContext.Current.User = new GenericPrincipal(ui, new string[0]);

                // Passing false means the response is not aborted, and the rest of the page
                // lifecycle still runs.
                Response.Redirect(MainFrame.PgUrl, false);
            }
            else
            {
                Authentication.Logout();
                Response.Cookies.Add(new HttpCookie("HeaderInfo") { Expires = DateTime.Now.AddYears(-1) });

                cz.belletix.isor.Utils.Util.RemoveSessionLoggedUser(HttpContext.Current.ApplicationInstance.Application, HttpContext.Current.Session.SessionID); 
            }
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		}
		#endregion
	}
}
