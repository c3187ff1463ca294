/*
 * Hooks the application and request lifecycle for the web frame. Start-up initialises the database
 * connection string and the TIF connector, configures log4net, and registers the request-aware
 * Url, User and Host properties. Each request authenticates through Authentication and closes
 * every Db connection at its end. Unhandled errors are logged and, unless custom errors are turned
 * off, summarised into Session["ErrorInfo"] before redirecting to the generic error page, which
 * shows and removes that entry.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using log4net;
using cz.belletix.isor.Frame.Code.Logging;
using System.Text;

namespace cz.belletix.isor.Frame
{
	public class Global : System.Web.HttpApplication
	{
		/// <summary>
		/// logger
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		protected void Application_Start(object sender, EventArgs e)
		{
			Db.InitConnectionString();
			TIFConnector.InitTIFConnector();
			log4net.Config.XmlConfigurator.Configure();
			log.Info("Application started.");

			// log4net turns these objects into text by calling ToString when it renders an event,
			// so one instance per property serves every later request.
			log4net.GlobalContext.Properties["Url"] = new CurrentRequestUrl();
			log4net.GlobalContext.Properties["User"] = new CurrentRequestUser();
			log4net.GlobalContext.Properties["Host"] = new CurrentRequestHost();
		}

		protected void Session_Start(object sender, EventArgs e)
		{
		}

		protected void Application_BeginRequest(object sender, EventArgs e)
		{
		}

		protected void Application_EndRequest(object sender, EventArgs e)
		{
			// Closes the connections per request, so the next request on this thread opens fresh
			// ones.
			Db.CloseConnection();
			Db.CloseConnectionRtl();
			Db.CloseConnectionTS();
			Db.CloseConnectionDWH();
			Db.CloseConnectionWF();
			Db.CloseConnectionDB();
		}

		/// <summary>
		/// Přihlášení uživatele
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Application_AuthenticateRequest(Object sender, EventArgs e)
		{
			Authentication.AuthenticationRequest();

		}

		/// <summary>
		/// Error handling, redirect to error page with more information.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Application_Error(object sender, EventArgs e)
		{
			string idTab = Util.GetUrlStringParameter("IdTab");
			Exception exception = Server.GetLastError();
			log.Error(exception);
			
			// The setting is upper-cased before comparing, so "off" or "Off" also disables the
			// redirect and leaves the default ASP.NET error handling in place.
			if (System.Configuration.ConfigurationManager.AppSettings["CustomErrors"] == null || System.Configuration.ConfigurationManager.AppSettings["CustomErrors"].ToUpper() != "OFF")
			{
				// Session can be null, for example for requests without session state; the
				// redirect still happens, but the error page then has no details.
				if (Context.Session != null)
					Session["ErrorInfo"] = GetErrorInfo(exception);
				// IdTab is passed on so the OK link on the error page returns to the same tab;
				// false lets the request finish instead of ending it here.
				Response.Redirect(Request.ApplicationPath + "/pub/GenericError.aspx?IdTab=" + idTab, false);
			}
		}

		protected void Session_End(object sender, EventArgs e)
		{
			// Drops this session's entry from the application-wide list of logged-in users.
			Util.RemoveSessionLoggedUser(Application, Session.SessionID);
		}

		protected void Application_End(object sender, EventArgs e)
		{
			TIFConnector.DestroyTIFConnector();
			try
			{
				Db.CloseConnectionDB();
			}
			catch (Exception ex)
			{
				log.Error(ex);
			}

		}

		private static string GetErrorInfo(Exception ex)
		{
			StringBuilder s = new StringBuilder(10000);

			s.Append(ex.GetBaseException().Message);

			s.Append("\r\nRequest path: ");
			s.Append(HttpContext.Current.Request.Path);

			object pgUrl = HttpContext.Current.Request["PgUrl"];
			if (pgUrl != null)
				s.Append("?PgUrl=" + pgUrl);

			s.Append("\r\nURL: " + HttpContext.Current.Request.Url);

			return s.ToString();
		}

	}
}
