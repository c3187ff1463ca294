/*
 * Login page: each load checks the browser, may redirect to the maintenance page, and sets the
 * localized validator messages. The login click authenticates with the entered name and password
 * through Authentication.AuthByPassword. Success adds the returned cookie and redirects to the
 * main frame, while every other result shows a localized alert.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using log4net;

namespace cz.belletix.isor.Frame
{
	public class WebFormLogin2 : BasePage
	{
		/// <summary>
		/// logger
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		protected global::System.Web.UI.HtmlControls.HtmlForm Login;
		protected global::System.Web.UI.HtmlControls.HtmlInputText EditUserName;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator ValidatorUserName;
		protected global::System.Web.UI.HtmlControls.HtmlInputPassword EditPassword;
		protected global::System.Web.UI.WebControls.RequiredFieldValidator ValidatorPassword;
		protected global::System.Web.UI.WebControls.ImageButton ButtonLogin;
		protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!Util.IsSupportedBrowser())
			{
				// false does not end the response, so return is what stops the rest of Page_Load.
				Response.Redirect("RequiredBrowser.aspx", false);
				return;
			}

			MaintenanceDb maintenance = new MaintenanceDb();
			// ShowMaintenance redirects with endResponse false, so the code below still runs
			// during an active maintenance window.
			maintenance.ShowMaintenance(Db.GetConnectionDB(), "Upgrade.aspx");

			ValidatorUserName.ErrorMessage = GetString("Login2_EmptyUserName");
			ValidatorPassword.ErrorMessage = GetString("Login2_EmptyPassword");

			if ((!IsPostBack) && (Request.QueryString["user"] != null) && (Request.QueryString["pass"] != null))
			{
				this.EditUserName.Value = Request.QueryString["user"];
				this.EditPassword.Value = Request.QueryString["pass"];
				ButtonLogin_Click(null, null);
			}
		}

		protected void ButtonLogin_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string authName;
			// The authentication name from Authentication is passed to AuthByPassword together
			// with the entered credentials.
			Authentication.GetUserAuthName(out authName);

			HttpCookie cookie;
			AuthResult result = Authentication.AuthByPassword(Db.GetConnectionDB(), EditUserName.Value, EditPassword.Value, authName, out cookie);
			string message = "";

			switch (result)
			{
				case AuthResult.Ok:
					Response.Cookies.Add(cookie);
					// return skips the alert code below once the user is signed in.
					Authentication.RedirectFromLoginPage(Context, MainFrame.PgUrl);
					return;
				case AuthResult.UserNotFound:
					message = GetString("Login_UserNotFound");
					break;
				case AuthResult.AuthTypeDenied:
					message = GetString("Login_AuthTypeDenied");
					break;
				case AuthResult.Failed:
					message = GetString("Login_ErrLogin");
					// Only the Failed result is logged; other results just show the message.
					log.Error(message);
					break;
			}

			// A result not listed in the switch leaves the message empty, so no alert is shown.
			if (message.Length > 0)
			{
				Alert(message);
			}
		}
	}
}
