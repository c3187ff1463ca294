/*
 * Login page. It redirects unsupported browsers to RequiredBrowser.aspx and lets the maintenance
 * check send users to Upgrade.aspx. It then logs the user in and redirects to the main frame.
 * LogInUser resolves the caller's login name, fetches the employee record through UserComm and
 * authenticates it against the database. Without a page it fails silently; with a page it raises
 * an alert.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Principal;
using System.Web.Security;

using NORSATIX.Isor.Common.Services;
using NORSATIX.Isor.Common.Utils;
using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Summary description for LoginAut.
	/// </summary>
	public class WebFormLoginAut : BasePage
	{      		
		protected System.Web.UI.HtmlControls.HtmlForm Login;

		protected void Page_Load(object sender, System.EventArgs e)
		{
            if (!Util.IsSupportedBrowser())
            {
                Response.Redirect("RequiredBrowser.aspx", false);
                // The return is needed because Redirect with false does not stop execution.
                return;
            }

            MaintenanceDb md = new MaintenanceDb(); 
            md.ShowMaintenance(Db.GetConnectionDB(), "Upgrade.aspx");
            LogInUser(this);
            
            // Pokud nemel uzivatel system jen jaky je jeho login, tak se pokusil o prihlaseni, ale neprosel to a je to hlaseno vyse
            Authentication.RedirectFromLoginPage(this.Context, MainFrame.PgUrl);
        }
		/// <summary>
		/// Overload for callers without a page, so failures produce no alert.
		/// </summary>
		public static void LogInUser() { LogInUser(null); }

        public static void LogInUser(System.Web.UI.Page pg)
        {
            string userid;
            if (!Authentication.GetUserAuthName(out userid))
            {
                if (pg != null)
                    Util.Alert(pg, GetString("AutLogin_UserIdentityError"));
                
                return;
            }

            UserComm comm = new UserComm();
            // The result is passed to AuthByWebServiceUserId unchecked.
            Employee ws = comm.GetUser(userid);

            if (!Authentication.AuthByWebServiceUserId(Db.GetConnectionDB(), ws))
            {
                if (pg != null)
                    Util.Alert(pg, GetString("AutLogin_UserNotFoundInISOR") + userid.Replace(@"\", @"\\"));
            }
        }      
	}
}
