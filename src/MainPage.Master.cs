/*
 * Builds the shared frame around every content page: the module tabs, the menu tree for the
 * current tab, the header block for the selected folder and partner, the page history trail,
 * client alert and confirm scripts, and optional request timing. Page_Init runs first and fills
 * the state that later steps read: urlPars from the query, dtTabs from the user's rights, and the
 * selected partner and folder ids from the HeaderInfo cookie. Page_Load binds the tabs, builds the
 * active-module link and clears the navigation stack when the page was opened from the menu.
 * Page_PreRender then renders history, header info and menu, and closes the timing record that
 * Page_Load opened.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using System.Reflection;
using System.Data;
using NORSATIX.Isor.Common.Services;
using NORSATIX.Isor.Common.Utils.Extensions;
using ParameterCollection = cz.belletix.db.ParameterCollection;

namespace cz.belletix.isor.Frame
{
	public partial class MainPage : System.Web.UI.MasterPage
	{
		//
		// CONSTANTS
		//

		private const string InvokedFromMenuUrlParamIdent = "InvokedFromMenu";
		/// <summary>
		/// Each ident/value pair becomes a query fragment such as "InvokedFromMenu=Yes", built by
		/// the Get...ParamString methods. The Is...Invoked methods compare the incoming value
		/// exactly, so "yes" in lower case does not count.
		/// </summary>
		private const string InvokedFromMenuUrlParamValue = "Yes";

		/// <summary>
		/// The header marker is appended to every tab link and to the active-module link. Nothing
		/// in this class reads it back except IsPageInvokedFromHeader.
		/// </summary>
		private const string InvokedFromHeaderUrlParamIdent = "InvokedFromHeader";
		private const string InvokedFromHeaderUrlParamValue = "Yes";

		/// <summary>
		/// The cookie name and its two value keys are shared by SetHeaderInfoCookie, which writes
		/// them, and InitHeaderInfoParams, which reads them. Renaming any of them drops the
		/// selection users already carry in their cookie.
		/// </summary>
		public const string IdSelPartnerValueName = "IdSelPartner";
		public const string IdSelFolderValueName = "IdSelFolder";
		public const string HeaderInfoCookieName = "HeaderInfo";

		/// <summary>
		/// Partner type ids, compared with the IdPartnerType and IdPartnerType2 columns in
		/// GetPartnerNameAndIdent. SUBJECTDIRECTORY has the same value that the DECODE in
		/// GetPartnerInfo tests for.
		/// </summary>
		public const int COMPANY = 1;
		public const int CITIZEN = 2;
		public const int ENTREPRENEUR = 3;
		public const int SUBJECTDIRECTORY = 4;

		//
		// FIELDS
		//

		public const string SessionAlert = "ALERT";

		/// <summary>
		/// One logger per class, named after the declaring type found through reflection.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Filled by InitParamsFromRequest in Page_Init and read by nearly every later step.
		/// GetParams hands callers a new AppUrlParameters built from it, and BindMenu changes that
		/// instance rather than this field.
		/// </summary>
		private readonly AppUrlParameters urlPars = new AppUrlParameters();
		/// <summary>
		/// Fallback tab id used when the request names no tab. It stays empty when the user has no
		/// tabs.
		/// </summary>
		private string firstIdTab = String.Empty;

		/// <summary>
		/// Stays null for anonymous requests because ReadTabs only runs for a logged-in user.
		/// FindTab checks for null for that reason.
		/// </summary>
		private DataTable dtTabs;
		/// <summary>
		/// Backing fields for the selection. InitHeaderInfoParams writes these fields directly so
		/// that loading the cookie does not trigger the property setters, which resend the cookie
		/// and sync partner data.
		/// </summary>
		private long? idSelPartner;
		private long? idSelFolder;

		/// <summary>
		/// Holds the current tab id, copied in Page_Load after urlPars has been filled.
		/// </summary>
		protected string logoIdTab;

		/// <summary>
		/// Stays empty unless CheckMaintenance finds upcoming maintenance for a logged-in user.
		/// </summary>
		protected string MaintenanceMessage = String.Empty;

		#region class MenuItem

		/// <summary>
		/// One node of the menu tree. ToString renders it as an anchor, so AppUrlPars must be set
		/// first; WriteMenu sets it just before appending the item.
		/// </summary>
		public class MenuItem
		{
			public int Id { get; set; }
			public int? ParentId { get; set; }
			public string Name { get; set; }
			public string PageUrl { get; set; }
			public string UrlPars { get; set; }
			/// <summary>
			/// Tab and page query string for this item, set by WriteMenu from the shared
			/// AppUrlParameters.
			/// </summary>
			public string AppUrlPars { get; set; }
			public bool IsSubMenu { get; set; }
			public bool IsSubSubMenu { get; set; }
			/// <summary>
			/// WriteMenu recurses into this list only when it is non-empty. The constructor starts
			/// it empty.
			/// </summary>
			public List<MenuItem> Children { get; set; }

			/// <summary>
			/// idMenuItemOver is a raw database value, and DBNull means a top-level item. For
			/// example, (5, DBNull, "X", "a.ascx", "", true) gives ParentId null, IsSubMenu true
			/// and IsSubSubMenu false, because isSubMenu is only honoured for items that have a
			/// parent.
			/// </summary>
			public MenuItem(int id, object idMenuItemOver, string name, string pageUrl, string urlPars, bool isSubMenu)
			{
				Id = id;
				if (!Convert.IsDBNull(idMenuItemOver))
					ParentId = Convert.ToInt32(idMenuItemOver);

				Name = name;
				PageUrl = pageUrl;
				UrlPars = urlPars;

				// IsSubMenu is true exactly for items without a parent, whatever the isSubMenu
				// argument says.
				IsSubMenu = (ParentId == null);
				if (ParentId != null)
					IsSubSubMenu = isSubMenu;
				else
					IsSubSubMenu = false;
				Children = new List<MenuItem>();
			}

			/// <summary>
			/// Returns null for items without a page, which string.Format in ToString turns into an
			/// empty href. Otherwise it builds "&lt;MainFrame.PgUrl&gt;?&lt;AppUrlPars&gt;", then
			/// "&amp;&lt;UrlPars&gt;" when UrlPars is non-empty, then "&amp;InvokedFromMenu=Yes".
			/// </summary>
			private string GetUrl()
			{
				if (string.IsNullOrEmpty(PageUrl))
					return null;

				string res = string.Format("{0}?{1}", MainFrame.PgUrl, AppUrlPars);
				if (UrlPars.Length > 0)
					res += string.Format("&{0}", UrlPars);

				// The language-change page gets no menu marker, so opening it does not clear the
				// navigation stack in Page_Load.
				if (PageUrl != "EssCorp/CodeLanguageChange.ascx")
					res += string.Format("&{0}", GetInvokedFromMenuParamString());

				return res;
			}

			/// <summary>
			/// The name is placed inside the span exactly as stored; WriteMenu relies on this text
			/// through StringBuilder.Append.
			/// </summary>
			public override string ToString()
			{
				return string.Format("<a href=\"{0}\"><span>{1}</span></a>", GetUrl(), Name);
			}
		}

		#endregion

		//
		// PROPERTIES
		//

		protected string IsorTitle
		{
			get
			{
				string isorVersion = System.Configuration.ConfigurationManager.AppSettings["ISOR_Version"];
				// For example, an ISOR_Version setting of "2.1" gives "RB - 2.1", and an empty
				// setting gives just "RB".
				return string.Format("RB{0}", (isorVersion.Length > 0 ? " - " + isorVersion : ""));
			}
		}

		/// <summary>
		/// Every assignment rewrites the HeaderInfo cookie. When the value is non-null it also
		/// reloads the partner from the subject directory and saves it, so each assignment costs
		/// database work and can raise an alert.
		/// </summary>
		public long? IdSelPartner
		{
			get { return idSelPartner; }
			set
			{
				idSelPartner = value;
				SetHeaderInfoCookie();
			}
		}

		/// <summary>
		/// Assigning a folder id also rewrites the cookie, and through SetHeaderInfoCookie it
		/// re-syncs the currently selected partner.
		/// </summary>
		public long? IdSelFolder
		{
			get { return idSelFolder; }
			set
			{
				idSelFolder = value;
				SetHeaderInfoCookie();
			}
		}

		//
		// EVENTS
		//
		protected void Page_Init(object sender, EventArgs e)
		{
			// The handler is attached in Init so it is in place before rptTabs.DataBind runs in
			// Page_Load.
			rptTabs.ItemDataBound += new RepeaterItemEventHandler(rptTabs_ItemDataBound);

			//nastaveni sessn promenne - cas pristupu k aplikacnimu serveru
			Session["Session_ServerAccessTime"] = System.DateTime.Now;

			// The order matters. ReadTabs must fill dtTabs and firstIdTab before
			// InitParamsFromRequest uses them for the fallback tab and its default page, and the
			// header selection is loaded last.
			if (UserIdentity.Current != null)
			{
				ReadTabs();

				InitParamsFromRequest();

				InitHeaderInfoParams();
			}
			else
				//nejsem prihlasen, nemam pravo otevrit strankek
				urlPars.PgUrl = String.Empty;

			//pokud jsme se prihlasili, davam do HttpApplication informaci o URL ID_Login a CacheKey uzivatele
			if (UserIdentity.Current != null)
			{
				// Records in application state which user owns this session id, on every request
				// of a logged-in user.
				Util.SetSessionLoggedUser(HttpContext.Current.ApplicationInstance.Application, HttpContext.Current.Session.SessionID, UserIdentity.Current.IdUser);
			}
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Runs before the rest of Page_Load so the timing record is opened, or a pending
			// redirect is closed, as early as possible.
			CheckPerformanceLogging();

			CheckMaintenance();

			// Set after Page_Init, so it already reflects the DM/SG aliasing and the first-tab
			// fallback.
			logoIdTab = urlPars.IdTab;

			if (UserIdentity.Current != null)
				//zobrazim jmeno uzivatele
				Link_Logout.Text = UserIdentity.Current.DisplayName;

			//dtTabs je nactene v Page_Init.
			rptTabs.DataSource = dtTabs;
			// Binding raises rptTabs_ItemDataBound once per tab row. For an anonymous request
			// dtTabs is null, so no tabs are rendered.
			rptTabs.DataBind();

			//najit v dtTabs omu URL ID ... a naplnit kota do linkActiveModule
			int index;
			// The active-module link is only filled when the current tab id matches a row,
			// compared case-insensitively.
			DataRow drTab = FindTab(urlPars.IdTab, out index);
			if (drTab != null)
			{
				// For example, a row with IdTab "MS", DefaultPage "x.ascx" and UrlParams "a=1"
				// gives
				// "MainFrame.aspx?IdTab=MS&PgUrl=x.ascx&a=1&InvokedFromMenu=Yes&InvokedFromHeader=Yes".
				linkActiveModule.NavigateUrl = string.Format("MainFrame.aspx?IdTab={0}&PgUrl={1}&{2}&{3}&{4}", drTab["IdTab"], drTab["DefaultPage"], drTab["UrlParams"],
					GetInvokedFromMenuParamString(), GetInvokedFromHeaderParamString());
				linkActiveModule.Text = (string)drTab["Name"];
			}

			// Only the first GET carrying the menu marker resets navigation. Postbacks of that
			// page keep the stack even though the URL still carries the marker.
			if (!Page.IsPostBack && IsPageInvokedFromMenu())
			{
				//invoknuti stranky z menu zpusobi vymazani navigacniho stack
				NavigationStack.GetNS().Clear();
			}

			// The body element is looked up by id "BODY" among this master's controls, so the
			// theme class and unload handler apply to the whole page.
			HtmlGenericControl bodyControl = (HtmlGenericControl)FindControl("BODY");

			//dopocita se tridin pro body controll
			string theme = BasePage.PageTheme();

			// A theme class is only set when BasePage returns a non-empty theme; otherwise the
			// body keeps its markup class.
			if (!string.IsNullOrEmpty(theme))
				bodyControl.Attributes["class"] = theme;

			//vytvoreni information pro metodu Form_Unload
			bodyControl.Attributes.Add("onbeforeunload", "f_wait()");

			// The session alert is one-shot: it is shown once and then cleared, so a later request
			// does not repeat it.
			if (this.Session[SessionAlert] != null)
			{
				Alert(this.Session[SessionAlert].ToString());
				this.Session[SessionAlert] = null;
			}
		}

		protected void Page_PreRender(object sender, EventArgs e)
		{
			//naplneni history
			InitHistory();

			// This can assign IdSelPartner and so resend the cookie. It runs before BindMenu, and
			// both run before the early return on redirect.
			ShowHeaderInfo();

			if (UserIdentity.Current != null)
			{
				BindMenu();
			}

			// When a redirect is pending, the timing record is left open in session. The next
			// request's CheckPerformanceLogging then closes it with SaveRedirect instead of
			// opening a new record.
			if (Response.IsRequestBeingRedirected)
				return;

			if (PerformanceLog.Logging)
			{
				try
				{
					// The id was stored by Save_PerformanceLog earlier in this request. If it is
					// missing, the cast throws and the error is only logged.
					Int64 idLogPerformance = (Int64)Session["Session_IdLogPerformance"];
					Performance_IdLog.Text = idLogPerformance.ToString();

					PerformanceLog.SaveServerResponse(Db.GetConnectionDB(), idLogPerformance, System.DateTime.Now);
					// Cleared so the next request starts a fresh record rather than treating this
					// one as a redirect.
					Session["Session_IdLogPerformance"] = null;
				}
				catch (Exception ex)
				{
					log.ErrorFormat("Nastala chyba performance testování SaveServerResponse:  {0}", ex);
				}
			}
		}

		/// <summary>
		/// Header, footer and separator items are skipped. So are rows that are not DataRowViews
		/// and templates without the ltTab literal.
		/// </summary>
		private void rptTabs_ItemDataBound(object sender, RepeaterItemEventArgs e)
		{
			if (!e.Item.ItemType.In(ListItemType.Item, ListItemType.AlternatingItem))
				return;

			var rowView = e.Item.DataItem as System.Data.DataRowView;
			if (rowView == null)
				return;

			var ltTab = e.Item.FindControl("ltTab") as Literal;
			if (ltTab == null)
				return;

			// For example, a row "MS" with a current tab "ms" is marked active.
			bool active = string.Equals(rowView["IdTab"].ToString(), urlPars.IdTab, StringComparison.CurrentCultureIgnoreCase);

			// The link text is the tab id in upper case, not the Name column, and the null class
			// argument renders an empty attribute slot.
			ltTab.Text = string.Format(@"<li {0}><a href=""MainFrame.aspx?IdTab={1}&PgUrl={2}&{3}&{4}&{5}"">{6}</a></li>",
			    active ? "class=\"active\"" : null,
				rowView["IdTab"],
				rowView["DefaultPage"],
				rowView["UrlParams"],
				GetInvokedFromMenuParamString(),
				GetInvokedFromHeaderParamString(),
				rowView["IdTab"].ToString().ToUpper());
		}

		//
		// METHODS
		//

		public AppUrlParameters GetParams()
		{
			return new AppUrlParameters(urlPars);
		}

		public static string GetInvokedFromMenuParamString()
		{
			return InvokedFromMenuUrlParamIdent + "=" + InvokedFromMenuUrlParamValue;
		}

		public static string GetInvokedFromHeaderParamString()
		{
			return InvokedFromHeaderUrlParamIdent + "=" + InvokedFromHeaderUrlParamValue;
		}

		/// <summary>
		/// Reads the current request's query through Util, so it is static and usable from any
		/// page.
		/// </summary>
		public static bool IsPageInvokedFromMenu()
		{
			return Util.GetUrlStringParameter(InvokedFromMenuUrlParamIdent) == InvokedFromMenuUrlParamValue;
		}

		public static bool IsPageInvokedFromHeader()
		{
			return Util.GetUrlStringParameter(InvokedFromHeaderUrlParamIdent) == InvokedFromHeaderUrlParamValue;
		}

		/// <summary>
		/// Writes "1" or "0" into the hidden field inside the upNoWait panel.
		/// </summary>
		public void SetHiddenNoWait(bool nowait)
		{
			this.hiddenNoWait.Value = nowait ? "1" : "0";
		}

		/// <summary>
		/// During an async postback the script is registered on the upNoWait update panel so it
		/// travels with the partial response; otherwise it is a startup script on the page.
		/// ScriptManager ignores a second registration with the same type and key, so only the
		/// first alert per request and path is emitted.
		/// </summary>
		public void Alert(string msg)
		{
			if (ScriptManager.GetCurrent(this.Page).IsInAsyncPostBack)
			{
				StringBuilder script = new StringBuilder();
				script.AppendLine("<script language='javascript' type='text/javascript'>");
				script.AppendLine("  var txt = '" + Util.ConvertStringForJS(msg) + "';");
				script.AppendLine("  setTimeout('alert(txt)',100)");
				script.AppendLine("</script>");
				// The key "AsyncAlert" is also used by AsyncAlertAndRedirect and
				// AsyncAlertDelayed, so within one request only the first of these registrations
				// takes effect.
				ScriptManager.RegisterClientScriptBlock(this.upNoWait, this.upNoWait.GetType(), "AsyncAlert", script.ToString(), false);
			}
			else
			{
				StringBuilder script = new StringBuilder();
				script.AppendLine("<script language='javascript'>");
				script.AppendLine("  var txt = '" + Util.ConvertStringForJS(msg) + "';");
				script.AppendLine("  setTimeout('alert(txt)',100)");
				script.AppendLine("</script>");
				ScriptManager.RegisterStartupScript(this, this.GetType(), "Alert", script.ToString(), false);
			}
		}

		/// <summary>
		/// Kept as a separate entry point; it behaves exactly like Alert.
		/// </summary>
		public void AsyncAlert(string msg)
		{
			Alert(msg);
		}
		/// <summary>
		/// The alert blocks first and the browser navigates after it is dismissed. The url is
		/// written into the script as given.
		/// </summary>
		public void AsyncAlertAndRedirect(string msg, string url)
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine("<script language='javascript' type='text/javascript'>");
			script.AppendLine("alert('" + Util.ConvertStringForJS(msg) + "');");
			script.AppendFormat("window.location = '{0}';\n", url);
			script.AppendLine("</script>");
			ScriptManager.RegisterClientScriptBlock(this.upNoWait, this.upNoWait.GetType(), "AsyncAlert", script.ToString(), false);
		}
		/// <summary>
		/// Unlike Alert, it always registers on the update panel, whether or not the request is an
		/// async postback.
		/// </summary>
		public void AsyncAlertDelayed(string msg)
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine("<script language='javascript' type='text/javascript'>");
			script.AppendLine("  var txt = '" + Util.ConvertStringForJS(msg) + "';");
			script.AppendLine("  setTimeout('alert(txt)', 100);");
			script.AppendLine("</script>");
			ScriptManager.RegisterClientScriptBlock(this.upNoWait, this.upNoWait.GetType(), "AsyncAlert", script.ToString(), false);
		}

		/// <summary>
		/// Asynchronne otevre modalni dialog s pozadanym textem a v pripade potvrzeni (tlacitko YES)
		/// simuluje kliknuti na tlacitko nebo volani udalosti (link), s definovanym ID.
		/// </summary>
		/// <param name="msg">Text zpravy</param>
		/// <param name="stInputTypeHiddenId">ID elementu, do ktereho se uklada boolean hodnota vybraneho tlacitka</param>
		/// <param name="asyncButtonId">ID elementu, jehoz udalost je volana, je-li dialog potvrzen</param>
		/// <param name="bSubmitOnlyOK">True = kliknuti nebo volani udalosti pouze, je-li dialog potvrzen; False = kliknuti nebo volani udalosti vzdy</param>
		public void AsyncConfirm(string msg, string stInputTypeHiddenId, string asyncButtonId, bool bSubmitOnlyOK)
		{
			// Every script name is suffixed with the hidden element id so several confirms can
			// coexist. For example, id "hConf" gives variable txtConfirmhConf and function
			// getConfirmResulthConf, and the hidden element then receives '1' or '0'.
			StringBuilder script = new StringBuilder();
			script.Append("<script language='javascript' tye='text/javascript'>");
			script.AppendFormat("var txtConfirm{0} = '{1}';", stInputTypeHiddenId, Util.ConvertStringForJS(msg));
			script.AppendFormat("setTimeout('getConfirmResult{0}(txtConfirm{0})',100);", stInputTypeHiddenId);
			script.AppendFormat("function getConfirmResult{0}(txtPrompt)", stInputTypeHiddenId);
			script.Append("{");
			script.Append("var bResul = confirm(txtPrompt);");
			script.AppendFormat("var oHidden = document.getElementById('{0}');", stInputTypeHiddenId);
			script.Append("oHidden.value = (bResul ? '1' : '0');");
			// The guard covers only the following click statement, so the hidden value is written
			// in both cases.
			if (bSubmitOnlyOK)
				script.Append("if (bResul)");
			script.AppendFormat("document.getElementById('{0}').click();", asyncButtonId);
			script.Append("}");
			script.Append("</script>");
			ScriptManager.RegisterClientScriptBlock(this.upNoWait, this.upNoWait.GetType(), "Confirm" + stInputTypeHiddenId, script.ToString(), false);
		}

		public static string GetString(string name)
		{
			return BasePage.GetString(name);
		}

		/// <summary>
		/// Loads the user's allowed pages on every call and returns the IdForm of the first row
		/// whose Page equals pageUrl. Anonymous users and pages that are not found get -1.
		/// </summary>
		public int IsAllowedPage(string pageUrl)
		{
			if (UserIdentity.Current == null)
				return -1;

			DataTable dt = UserRightsDb.GetUserAllowedPages(Db.GetConnectionDB(), UserIdentity.Current.IdUser);

			// Jsou zde pouze povolene menu itemy
			DataRow[] foundRows;

			// Single quotes are doubled for DataTable expression syntax, so "a'b.ascx" is searched
			// as Page='a''b.ascx'; a null pageUrl searches for the empty page.
			foundRows = dt.Select("Page='" + (pageUrl ?? string.Empty).Replace("'", "''") + "'");
			if (foundRows.Length > 0)
			{
				return Convert.ToInt32(foundRows[0]["IdForm"]);
			}
			else
				return -1;
		}

		/// <summary>
		/// For example, idForm 42 shows "FID 42", with the tooltip set on the same label.
		/// </summary>
		public void ShowIdentForm(int idForm, string tooltip)
		{
			this.Label_IdentForm.Text = string.Format("FID {0}", idForm.ToString());
			this.Label_IdentForm.ToolTip = tooltip;
		}

		/// <summary>
		/// Finds the partner linked to the folder through the folder type code MAINBORROWER.
		/// </summary>
		protected long? GetFolderMainBorrower(DBLib db, int idFolder)
		{
			ParameterCollection pm = new ParameterCollection(db);
			pm.AddLong("IDFOLDER", idFolder);

			string sqlString = @"SELECT P.IDPARTNER
							    FROM RM_PARTNERFOLDER PF, RM_PARTNERFOLDERTYPE PFT, RM_PARTNER P
							    WHERE PF.IDFOLDER = @IDFOLDER
							        AND PF.IDPARTNERFOLDERTYPE = PFT.IDPARTNERFOLDERTYPE
							        AND PFT.CODE = 'MAINBORROWER'
							        AND PF.IDPARTNER = P.IDPARTNER";

			// A result that is not above zero is reported as null, meaning no borrower.
			long idPartner = db.GetLongResult(sqlString, pm);
			if (idPartner > 0)
				return idPartner;
			else
				return null;
		}

		/// <summary>
		/// Returns the folder's name, dates, state name and type code as the first row, or null
		/// when the folder id matches nothing.
		/// </summary>
		protected DataRow GetFolderInfo(DBLib db, int idFolder)
		{
			ParameterCollection pm = new ParameterCollection(db);
			pm.AddLong("IDFOLDER", idFolder);

			string sqlString = @"SELECT f.name as FolderName, f.createdat, f.dateclosed,
							        fst.name as StateName, ft.code as FolderTypeCode 
							    FROM rm_folder f
							    JOIN rm_folderstatetype fst ON fst.idfolderstatetype = f.idfolderstatetype
							    JOIN rm_foldertype ft ON ft.idfoldertype = f.idfoldertype
							    WHERE f.idfolder = @IDFOLDER";

			DataTable dtTemp = db.GetDataTable(sqlString, pm);

			if (dtTemp.Rows.Count > 0)
				return dtTemp.Rows[0];
			else
				return null;
		}

		protected DataRow GetPartnerInfo(DBLib db, int idPartner)
		{
			ParameterCollection pm = new ParameterCollection(db);
			pm.AddLong("IDPARTNER", idPartner);
			pm.AddDateTime("NOW", DateTime.Now);

			// The DECODE shows the secondary type's code when the primary type is 4, the
			// SUBJECTDIRECTORY value. The left joins keep partners that have no detail valid now
			// or no secondary type.
			string sqlString = @"SELECT P.IDPARTNER, P.IDPARTNERTYPE, P.IDPARTNERTYPE2,
            P.NAME, P.SURNAME, P.FIRSTNAME1,
            P.IDENTNUMBER, P.IDENTIFICATIONNUMBER,
            DECODE(PT1.IDPARTNERTYPE, 4, PT2.CODE, PT1.CODE) AS PARTNERTYPECODE,
            p.IDPARTNER_SUCCESSOR, p.FUSION_ACCEPTEDAT, 
            RM_Partner_pkg.GetPartnerSiebel(P.IDPARTNER) SIEBEL, P.COCONUT, PD.REGISTR_SMLUV
            FROM RM_PARTNER P
            JOIN RM_PARTNERTYPE PT1 ON PT1.IDPARTNERTYPE = P.IDPARTNERTYPE
            LEFT JOIN RM_PARTNERDETAIL PD ON (PD.IDPARTNER = P.IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO)
            LEFT JOIN RM_PARTNERTYPE PT2 ON PT2.IDPARTNERTYPE = P.IDPARTNERTYPE2
            WHERE P.IDPARTNER = @IDPARTNER";

			DataTable dtTemp = db.GetDataTable(sqlString, pm);

			if (dtTemp.Rows.Count > 0)
				return dtTemp.Rows[0];
			else
				return null;
		}

		/// <summary>
		/// Returns the detail row valid at the current time, or null when none is valid.
		/// </summary>
		protected DataRow GetPartnerDetail(DBLib db, long idPartner)
		{
			ParameterCollection pm = new ParameterCollection(db);
			pm.AddLong("IDPARTNER", idPartner);
			pm.AddDateTime("NOW", DateTime.Now);

			string sqlString = @"SELECT PD.IDPARTNER, PD.REGISTR_SMLUV
							     FROM RM_PARTNERDETAIL PD
							     WHERE PD.IDPARTNER = @IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO";

			DataTable dtTemp = db.GetDataTable(sqlString, pm);

			if (dtTemp.Rows.Count > 0)
				return dtTemp.Rows[0];
			else
				return null;
		}

		/// <summary>
		/// Ulozi / odstrani informace o partnerech do cookie
		/// </summary>
		private void SetHeaderInfoCookie()
		{
			// The cookie starts empty on every call, so it carries only the values set below.
			// Response.Cookies.Set replaces an earlier cookie of the same name in this response,
			// so the last property assignment in a request wins.
			HttpCookie headerInfoCookie = new HttpCookie(HeaderInfoCookieName);
			// data do novinkove Cookie
			if (IdSelPartner != null)
			{
				headerInfoCookie.Values[IdSelPartnerValueName] = IdSelPartner.ToString();

				// Reloading the partner and saving it runs on every non-null assignment of either
				// property, not only when the partner changes.
				var partner = SubjectDirectory.GetPartnerByIdPartner(Db.GetConnectionDB(), Convert.ToInt64(idSelPartner), UserIdentity.Current.ShortName);
				if (IsrPartner.SavePartnerFromSd(Db.GetConnectionDB(), partner, UserIdentity.Current, false) > 0)
					this.Alert("Informace o partnerovi byly aktualizovány");
			}
			else
			{
				try
				{
					headerInfoCookie.Values.Remove(IdSelPartnerValueName);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			}
			if (IdSelFolder != null)
			{
				headerInfoCookie.Values[IdSelFolderValueName] = IdSelFolder.ToString();
			}
			else
			{
				try
				{
					headerInfoCookie.Values.Remove(IdSelFolderValueName);
				}
				catch (Exception ex)
				{
					log.Error(ex);
				}
			}

			// ulozeni zprav do Response
			// data ve Response budoucim requestem ulozi prohlize do jeho dat, je-li prohlizec povazuje za platne (nemaji explicitni expiraci)
			// a ne-starsi
			Response.Cookies.Set(headerInfoCookie);
		}

		/// <summary>
		/// Naplni menu daty z databaze
		/// </summary>
		private void BindMenu()
		{
			// Renders the menu for the current tab only. A fresh Literal is added to pnMenuBar on
			// each PreRender.
			AppUrlParameters appUrlPars = GetParams();
			List<MenuItem> listMenuItemParents = UserRightsDb.GetUserMenuItems(UserIdentity.Current.IdUser, appUrlPars.IdTab);
			StringBuilder sb = new StringBuilder();
			WriteMenu(sb, listMenuItemParents, appUrlPars);
			pnMenuBar.Controls.Add(new Literal() { Text = sb.ToString() });
		}

		/// <summary>
		/// Emits a nested list, recursing into children. For example, a parent with two children
		/// gives ul &gt; li(parent link, ul &gt; li, li). The same pars instance is reused
		/// throughout the recursion.
		/// </summary>
		private void WriteMenu(StringBuilder sb, List<MenuItem> menuItems, AppUrlParameters pars)
		{
			sb.AppendLine("<ul>");

			foreach (var menuItem in menuItems)
			{
				// PgUrl is overwritten for every item before its query string is taken, so each
				// link carries its own page while IdTab and the other values stay shared.
				pars.PgUrl = menuItem.PageUrl;
				menuItem.AppUrlPars = pars.GetUrlParamString();
				sb.Append("<li>");
				sb.Append(menuItem);

				if (menuItem.Children.Count > 0)
				{
					WriteMenu(sb, menuItem.Children, pars);
				}

				sb.Append("</li>");
			}

			sb.AppendLine("</ul>");
		}
		//
		// PRIVATE METHODS
		//

		private void ReadTabs()
		{
			// The first row's IdTab becomes the fallback tab for requests that name none.
			dtTabs = UserRightsDb.GetUserTabs(Db.GetConnectionDB(), UserIdentity.Current.IdUser);

			if (dtTabs.Rows.Count > 0)
				firstIdTab = dtTabs.Rows[0]["IdTab"].ToString();
		}

		/// <summary>
		/// Linear search with a case-insensitive match. It returns the first matching row and its
		/// index, or null with index -1 when nothing matches or dtTabs is null.
		/// </summary>
		private DataRow FindTab(string idTab, out int index)
		{
			index = -1;
			if (dtTabs != null)
			{
				for (int i = 0; i < dtTabs.Rows.Count; ++i)
				{
					DataRow dr = dtTabs.Rows[i];
					if (string.Equals(dr["IdTab"].ToString(), idTab, StringComparison.CurrentCultureIgnoreCase))
					{
						index = i;
						return dr;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the tab's DefaultPage and UrlParams, or two empty strings for an unknown tab.
		/// </summary>
		private string TabDefaultPage(string idTab, out string urlParams)
		{
			int index;

			DataRow dr = FindTab(idTab, out index);
			if (dr != null)
			{
				urlParams = dr["UrlParams"].ToString();
				return dr["DefaultPage"].ToString();
			}

			urlParams = string.Empty;
			return string.Empty;
		}

		/// <summary>
		/// The tab id is read first and mapped to an alias where needed (DM becomes MS, SG becomes
		/// ESSK). The first tab is used only when no id is given. An aliased id is not checked
		/// against dtTabs.
		/// </summary>
		private void InitParamsFromRequest()
		{
			urlPars.IdTab = Request["IdTab"];

			/* DO/DM Rozdeleni na Datova centra a stavajici spravu modulu - UI Tabuly v MainPage */
			if (urlPars.IdTab.ToUpper() == "DM")
				urlPars.IdTab = "MS";

			/* SG Zruseni akce */
			if (urlPars.IdTab.ToUpper() == "SG")
				urlPars.IdTab = "ESSK";

			if (urlPars.IdTab.Length == 0)
				urlPars.IdTab = firstIdTab;

			urlPars.PgUrl = Request["PgUrl"];

			urlPars.IdFolderType = Request["IdFolderType"];
			urlPars.FolderTypeCode = Request["FolderTypeCode"];
			urlPars.ClientSubmitTime = Request["ClientTime"];
			// When no page is requested, the tab's default page is used. The tab's stored
			// UrlParams then override IdFolderType, FolderTypeCode and ClientTime taken from the
			// request.
			if (urlPars.PgUrl.Length == 0)
			{
				string urlParams;
				urlPars.PgUrl = TabDefaultPage(urlPars.IdTab, out urlParams);

				// For example, "IdFolderType=3&FolderTypeCode=X" sets those two fields. Keys other
				// than the three listed are ignored.
				if (urlParams.Length > 0)
				{
					string[] pars;
					string[] s = urlParams.Split('&');
					foreach (string v in s)
					{
						pars = v.Split('=');
						if (pars[0] == "IdFolderType")
						{
							urlPars.IdFolderType = pars[1];
						}
						else if (pars[0] == "FolderTypeCode")
						{
							urlPars.FolderTypeCode = pars[1];
						}
						else if (pars[0] == "ClientTime")
						{
							urlPars.ClientSubmitTime = pars[1];
						}
					}
				}
			}
		}

		/// <summary>
		/// With no HeaderInfo cookie, both ids keep their null defaults.
		/// </summary>
		private void InitHeaderInfoParams()
		{
			HttpCookie headerInfoCookie = Request.Cookies[HeaderInfoCookieName];

			if (headerInfoCookie != null)
			{
				string temp = headerInfoCookie.Values[IdSelPartnerValueName];
				if (temp != null)
					idSelPartner = Convert.ToInt32(temp);
				else
					idSelPartner = null;

				temp = headerInfoCookie.Values[IdSelFolderValueName];
				if (temp != null)
					idSelFolder = Convert.ToInt32(temp);
				else
					idSelFolder = null;

				// A folder without a stored partner gets its main borrower, written to the field
				// so no cookie or sync is triggered here.
				if (IdSelFolder != null)
				{
					if (IdSelPartner == null)
						idSelPartner = GetFolderMainBorrower(Db.GetConnectionDB(), Convert.ToInt32(idSelFolder));
				}
			}
		}

		/// <summary>
		/// The folder block is built first and decides the partner. The folder's main borrower, or
		/// for APPROVALFILE_CORP folders the corporate partner, replaces the selection through the
		/// property. A corporate group title instead clears the partner so only group data shows.
		/// The register row from the corporate branch takes precedence over the one built from the
		/// partner's detail.
		/// </summary>
		private void ShowHeaderInfo()
		{
			StringBuilder partnerInfo = new StringBuilder();
			StringBuilder folderInfo = new StringBuilder();
			long? idPartner = null;
			string sPartRegSml = "";

			// When a folder is selected, the partner-only branch below is not taken; the partner
			// then comes only from the folder lookups.
			if (IdSelFolder != null && IdSelFolder > 0)
			{
				try
				{
					int idFolder = Convert.ToInt32(IdSelFolder);
					System.Data.DataRow drFolder = GetFolderInfo(Db.GetConnectionDB(), idFolder);
					
					#region MAIN BORROWER - spol ze SD

					// For an unknown folder both literals are left unassigned on this request.
					if (drFolder == null)
					{
						return;
					}
					
					folderInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_FolderName"), drFolder["FolderName"]);

					folderInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_FolderState"), drFolder["StateName"]);

					folderInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_InsertDate"), cz.belletix.isor.Utils.Format.DateToString(drFolder["CreatedAt"]));

					folderInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_CloseDate"), cz.belletix.isor.Utils.Format.DateToString(drFolder["DateClosed"]));

					// Assigning through the property resends the cookie and syncs the partner, and
					// a later branch may still replace or clear it.
					idPartner = GetFolderMainBorrower(Db.GetConnectionDB(), idFolder);
					if (idPartner != null)
						IdSelPartner = idPartner;
					// Only APPROVALFILE_CORP folders get the group or corporate-partner handling.
					if (drFolder["FolderTypeCode"].ToString() == "APPROVALFILE_CORP")
					{
						string CorpLMGroupTitle = GetLMGroupTitle(Db.GetConnectionDB(), idFolder);

						if (!string.IsNullOrEmpty(CorpLMGroupTitle))
						{
							#region informace z partnerske skupiny

							// The returned title attribute, or null, is placed just before the
							// class attribute inside the span tag.
							string classStr = AdjustHeaderName(ref CorpLMGroupTitle, 40);
							partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>", GetString("HeaderInfo_CompanyName"), null, classStr + " class=\"maininfovaluespec\"", CorpLMGroupTitle);

							bool existRS = ExistRegistrSmluvInLMGroup(Db.GetConnectionDB(), idFolder);
							existRS = existRS || ExistInSignedPartnersRS(Db.GetConnectionDB(), idFolder);
							partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_RegistrSmluv"), (existRS ? GetString("Yes") : GetString("No")));

							// The partner is cleared so the partner block below is skipped, and
							// the cookie is rewritten without a partner.
							idPartner = IdSelPartner = null;

							#endregion
						}
						else
						{
							// Used when the folder has no group title. A null result leaves the
							// main borrower selection in place.
							idPartner = GetCorpPartnerId(Db.GetConnectionDB(), idFolder);
							if (idPartner != null)
							{
								IdSelPartner = idPartner;

								var partnerDetail = GetPartnerDetail(Db.GetConnectionDB(), idPartner.Value);
								// The register flag counts as set when the partner's current
								// detail has REGISTR_SMLUV "Y" or when ExistInSignedPartnersRS
								// finds a flagged partner for the folder.
								bool existRS = partnerDetail != null && partnerDetail["REGISTR_SMLUV"].ToString() == "Y";
								existRS = existRS || ExistInSignedPartnersRS(Db.GetConnectionDB(), idFolder);
								sPartRegSml = string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_RegistrSmluv"), (existRS ? GetString("Yes") : GetString("No")));
							}
						}
					}

					#endregion
				}
				catch (Exception ex)
				{
					log.ErrorFormat("ShowHeaderFolder exception: {0}", ex);
					return;
				}
			}
			else if (IdSelPartner != null)
			{
				// With no folder selected, the stored partner is shown only when its id is
				// positive.
				if (IdSelPartner > 0)
				{
					idPartner = IdSelPartner;
				}
			}

			// Any exception in this block is logged, and the literals are left unassigned on this
			// request.
			if (idPartner != null && idPartner > 0)
			{
				try
				{
					#region PARTNER

					System.Data.DataRow drPartner = GetPartnerInfo(Db.GetConnectionDB(), Convert.ToInt32(idPartner));

					if (drPartner != null)
					{
						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_ClientNumber"), drPartner["SIEBEL"]);
						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_PartnerID"), drPartner["IdPartner"]);
						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_PartnerType"), drPartner["PartnerTypeCode"]);

						string partnerName, partnerIco;
						GetPartnerNameAndIdent(drPartner, out partnerName, out partnerIco);

						string successorState = null;
						// An accepted fusion takes precedence over a successor that is set but not
						// yet accepted.
						if (!string.IsNullOrEmpty(drPartner["FUSION_ACCEPTEDAT"].ToString()))
						{
							//fuze proveden rozhodnutim RB
							successorState = string.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" />", Resource.GetImagePath("i_cross.gif"), "Neaktivní partner, fúze akceptována " + Format.DateToStringShort(drPartner["FUSION_ACCEPTEDAT"].ToString()));
						}
						else if (!string.IsNullOrEmpty(drPartner["IDPARTNER_SUCCESSOR"].ToString()))
						{
							//zadana asi ale nerozhodnuta
							successorState = string.Format("<img src=\"{0}\" alt=\"{1}\" title=\"{1}\" />", Resource.GetImagePath("i_exclamation.gif"), "Neakceptovaná fúze");
						}

						// Trims long names to 40 characters and collects the tooltip before the
						// name is written.
						string adjustedTitle = AdjustHeaderName(ref partnerName, 40);

						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>", GetString("HeaderInfo_CompanyName"), successorState, adjustedTitle + " class=\"maininfovaluespec\"", partnerName);
						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_ICO"), partnerIco);
						partnerInfo.AppendFormat("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_COCONUT"), drPartner["COCONUT"]);

						var drPartnerDetail = GetPartnerDetail(Db.GetConnectionDB(), idPartner.Value);
						bool existRS = drPartnerDetail != null && drPartnerDetail["REGISTR_SMLUV"].ToString() == "Y";
						// A register row already built in the corporate branch is kept.
						if (string.IsNullOrEmpty(sPartRegSml))
							sPartRegSml = string.Format("<div><span>{0}&nbsp;</span><span>{1}&nbsp;</span></div>", GetString("HeaderInfo_RegistrSmluv"), (existRS ? GetString("Yes") : GetString("No")));
					}

					// The OKEC row is shown only on the RCB tab, in the folder block, even when no
					// folder is selected.
					string idTabValue = Util.GetUrlStringParameter("IdTab");

					if (idTabValue != null && idTabValue.ToUpper() == "RCB")
					{
						string okec = GetPartnerOkec(Db.GetConnectionDB(), Convert.ToInt32(idPartner));
						string adjustedTitle = AdjustHeaderName(ref okec, 40);
						folderInfo.AppendFormat("<div><span>{0}&nbsp;</span>{1}<span{2}>{3}&nbsp;</span></div>", GetString("Header_OKEC"), null, adjustedTitle, okec);
					}

					#endregion
				}
				catch (Exception ex)
				{
					log.ErrorFormat("ShowHeaderPartner exception: {0}", ex);
					return;
				}
			}

			ltPartnerInfo.Text = partnerInfo.ToString() + sPartRegSml;
			ltFolderInfo.Text = folderInfo.ToString();
		}

		/// <summary>
		/// For example, type 4 with secondary type 2 counts as a natural person and gives "Surname
		/// FirstName1" with IdentificationNumber. Any other combination gives Name with
		/// IdentNumber.
		/// </summary>
		private void GetPartnerNameAndIdent(DataRow dr, out string partnerName, out string partnerRcIco)
		{
			int partnerType = Convert.ToInt32(dr["IdPartnerType"]);
			object partnerType2 = dr["IdPartnerType2"];

			// The DBNull check keeps Convert.ToInt32 from running on an empty secondary type.
			bool isNaturalPerson = (partnerType == CITIZEN) || (partnerType == SUBJECTDIRECTORY && partnerType2 != DBNull.Value && Convert.ToInt32(partnerType2) == CITIZEN);

			if (!isNaturalPerson)
			{
				partnerName = dr["Name"].ToString();

				partnerRcIco = dr["IdentNumber"].ToString();

				return;
			}

			partnerName = string.Format("{0} {1}", dr["Surname"], dr["FirstName1"]);

			partnerRcIco = dr["IdentificationNumber"].ToString();
		}

		protected long? GetCorpPartnerId(DBLib db, int idFolder)
		{
			// The folder id is an int, so it is formatted straight into the call to the package
			// function.
			string sqlString = string.Format(@"SELECT rm_folder_pkg.GetCorpPartnerId({0}) from dual", idFolder.ToString());

			long result = db.GetLongResult(sqlString, null);

			if (result > 0)
				return result;
			else
				return null;
		}

		protected string GetLMGroupTitle(DBLib db, int idFolder)
		{
			string sqlString = string.Format(@"SELECT rm_folder_pkg.GetCorpLMGroupTitle({0}) from dual", idFolder.ToString());

			return db.GetResult(sqlString, null);
		}

		protected string GetPartnerOkec(DBLib db, int idPartner)
		{
			string sqlString = string.Format(@"SELECT rm_dtutils_pkg.GetNewestOKEC({0}) from dual", idPartner.ToString());

			return db.GetResult(sqlString, null);
		}

		/// <summary>
		/// Slisting if there is existing "Registr Smlouv" partner in the last OK approved LMGroup proceeding in given AG
		/// </summary>
		/// <param name="db"></param>
		/// <param name="aIdFolder"></param>
		/// <returns></returns>
		protected bool ExistRegistrSmluvInLMGroup(DBLib db, int aIdFolder)
		{
			// First takes the newest approval procedure of the fixed type for the folder. It then
			// counts members of that procedure's group that are still in the group, financed, and
			// have a current detail with REGISTR_SMLUV "Y".
			DataTable approvalProcedures = new DataTable();
			long idApprovalProcedure;
			ParameterCollection pm;
			string AND_REGISTR_SMLUV = "";

			pm = new ParameterCollection(db);
			pm.AddLong("IDFOLDER", aIdFolder);
			db.FillDataTable(approvalProcedures,
							@"SELECT IDAPPROVALPROCEDURE 
                                     FROM RM_APPROVALPROCEDURE 
                                     WHERE IDFOLDER = @IDFOLDER AND IDAPPROVALPROCEDURETYPE = 11101 
                                     ORDER BY CREATEDAT DESC",
							pm);
			// When the folder has no such procedure, Int64.MinValue is used as the procedure id in
			// the count query.
			idApprovalProcedure = approvalProcedures.Rows.Count > 0 ? Convert.ToInt64(approvalProcedures.Rows[0]["IDAPPROVALPROCEDURE"]) : Int64.MinValue;

			pm = new ParameterCollection(db);
			pm.AddLong("IDF", aIdFolder);
			pm.AddLong("IDAP", idApprovalProcedure);
			pm.AddDateTime("NOW", DateTime.Now);

			// The format placeholder receives AND_REGISTR_SMLUV as the query's last condition.
			string sqlString = string.Format(@"SELECT COUNT(1)
							     FROM RM_PARTNERDETAIL PD
							     WHERE PD.IDPARTNER IN 
                                    (SELECT GM.IDPARTNER
                                     FROM ID_LMGROUP G
							         JOIN ID_LMGROUPMEMBER GM ON (GM.IDLMGROUP = G.IDLMGROUP) 
							         WHERE G.IDFOLDER = @IDF 
                                           AND G.IDAPPROVALPROCEDURE = @IDAP 
                                           AND GM.OUTFROMGROUP = 'N' 
                                           AND GM.FINANCED = 'Y' 
                                    ) 
                                    AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO
                                    AND PD.REGISTR_SMLUV = 'Y'{0}", AND_REGISTR_SMLUV);

			return db.GetLongResult(sqlString, pm) > 0;
		}

         /// <summary>
         /// Is there a partner (in active DI) in this folder, that has signed particular document?
         /// </summary>
         /// <param name="db"></param>
         /// <param name="aIdFolder"></param>
         /// <returns></returns>
         public static bool ExistInSignedPartnersRS(DBLib db, int aIdFolder)
         {
             // The first query finds the folder's document item of the listed document and item
             // type codes, excluding canceled documents. The second counts related partners of
             // relation type 2 valid now.
             ParameterCollection pm;

             //find the corporate limit document item
             string sql1 = @"SELECT DI.IDDOCUMENTITEM 
                                 FROM RM_DOCINFOLDER DF 
                                 JOIN RM_DOCUMENT D ON (DF.IDDOCUMENT = D.IDDOCUMENT) 
                                 JOIN RM_DOCUMENTTYPE DT ON (D.IDDOCUMENTTYPE = DT.IDDOCUMENTTYPE AND DT.CODE = 'C_OLI/001') 
                                 JOIN RM_DOCUMENTSTATETYPE DS ON (D.IDDOCUMENTSTATETYPE = DS.IDDOCUMENTSTATETYPE AND DS.CODE <> 'CANCELED') 
                                 JOIN RM_DOCUMENTITEM DI ON (DI.IDDOCUMENT = D.IDDOCUMENT)
                                 JOIN RM_DOCUMENTITEMTYPE DIT ON (DIT.IDDOCUMENTITEMTYPE = DI.IDDOCUMENTITEMTYPE AND DIT.CODE = 'C_LIM')
                                 WHERE DF.IDFOLDER = @ID";

             pm = new ParameterCollection(db);
             pm.AddLong("ID", aIdFolder);
             var idkoncernovylimit = db.GetLongResult(sql1, pm);

             //find "Regisrt Smluv" in koncernovy limit
             var sql2 = @"SELECT COUNT(PD.IDPARTNER)
								  FROM ID_CORPLIMITPARTNERREL R 
                                  LEFT JOIN RM_PARTNERDETAIL PD ON (PD.IDPARTNER = R.IDPARTNER AND @NOW BETWEEN PD.VALIDFROM AND PD.VALIDTO AND PD.REGISTR_SMLUV = 'Y') 
								  WHERE R.IDDOCUMENTITEM = @IDDI 
                                        AND R.IDCORPLIMITPARTNERRELTYPE = 2 
                                        AND @NOW BETWEEN R.VALIDFROM AND R.VALIDTO ";

             pm = new ParameterCollection(db);
             pm.AddLong("IDDI", idkoncernovylimit);
             pm.AddDateTime("NOW", DateTime.Now);
             // COUNT(PD.IDPARTNER) ignores rows where the left join found no flagged detail, so
             // only partners flagged "Y" count.
             return db.GetLongResult(sql2, pm) > 0;
         }

		/// <summary>
		/// Adjust header content according to given length. 
		/// If the content is too long, cut it and add title attribute with the full text.
		/// </summary>
		/// <param name="name">Content (name of corporation, partner etc.)</param>
		/// <returns></returns>
		private static string AdjustHeaderName(ref string name, int length)
		{
			// For example, with length 40 a 45-character name gets a title attribute holding the
			// full text and is cut to 37 characters plus "…". Shorter names return null and only
			// have their spaces replaced.
			string tooltip = null;
			if (name.Length > length)
			{
				tooltip = string.Format(" title=\"{0}\"", name);
				name = string.Format("{0}…", name.Substring(0, length - 3));
			}

			// Runs after any trimming, and the tooltip keeps ordinary spaces.
			name = name.Replace(" ", "&nbsp;");

			return tooltip;
		}

		/// <summary>
		/// Aktualizuje zobrazeni historie navstivenich stranek
		/// </summary>
		private void InitHistory()
		{
			//naplneni
			History his;

			// The History object lives in session and is created on first use.
			if (Session[History.KEY_HISTORY] == null)
			{
				his = new History();
				Session.Add(History.KEY_HISTORY, his);
			}
			else
			{
				his = (History)Session[History.KEY_HISTORY];
			}

			//nejdrive schovam kde je treba
			for (int i = 1; i <= History.MaxItems; i++)
			{
				// All links up to History.MaxItems are hidden first, looked up as hl_history_1,
				// hl_history_2 and so on. Only the filled slots are then shown.
				pnHistory.FindControl("hl_history_" + i).Visible = false;
			}

			// Each later item enables the link before it and shows itself disabled, so the last
			// shown entry cannot be clicked. For example, three items leave links 1 and 2 enabled
			// and link 3 disabled.
			H_Item item = his.GetHItem(0);
			if (item != null)
			{
				hl_history_1.Enabled = false;
				hl_history_1.Visible = true;
				hl_history_1.Text = GetString(item.pageId);
				hl_history_1.NavigateUrl = item.pageParam;
			}

			item = his.GetHItem(1);
			if (item != null)
			{
				hl_history_1.Enabled = true;

				hl_history_2.Visible = true;
				hl_history_2.Enabled = false;
				hl_history_2.Text = " - " + GetString(item.pageId);
				hl_history_2.NavigateUrl = item.pageParam;
			}

			item = his.GetHItem(2);
			if (item != null)
			{
				hl_history_2.Enabled = true;
				hl_history_3.Visible = true;
				hl_history_3.Enabled = false;
				hl_history_3.Text = " - " + GetString(item.pageId);
				hl_history_3.NavigateUrl = item.pageParam;
			}

			item = his.GetHItem(3);
			if (item != null)
			{
				hl_history_3.Enabled = true;
				hl_history_4.Visible = true;
				hl_history_4.Enabled = false;
				hl_history_4.Text = " - " + GetString(item.pageId);
				hl_history_4.NavigateUrl = item.pageParam;
			}

			item = his.GetHItem(4);
			if (item != null)
			{
				hl_history_4.Enabled = true;
				hl_history_5.Visible = true;
				hl_history_5.Enabled = false;
				hl_history_5.Text = " - " + GetString(item.pageId);
				hl_history_5.NavigateUrl = item.pageParam;
			}
		}

		private void CheckMaintenance()
		{
			// The check for upcoming maintenance, and the message, apply only to logged-in users.
			MaintenanceDb m = new MaintenanceDb();
			//maintenance zobrazim jen v Login stranke
			m.ShowMaintenance(Db.GetConnectionDB(), "../pub/Upgrade.aspx");
			bool w = false;
			//maintenanci zobrazim jenom kdyz uzivatel je prihlasen
			if (UserIdentity.Current != null)
				w = m.WillBeMaintenanced(Db.GetConnectionDB());

			// The message joins localized labels with the reason, start, end and user fields of
			// the maintenance record, separated by non-breaking spaces.
			if (w)
				MaintenanceMessage = GetString("WillBeUpgrade") + "&nbsp;&nbsp;" +
									GetString("Upgrade_Reason") + ": " + m.reason + ".&nbsp;&nbsp;" +
									GetString("Upgrade_ValidFrom") + ": " + m.validFrom + ".&nbsp;&nbsp;" +
									GetString("Upgrade_ValidTo") + ": " + m.validTo + ".&nbsp;&nbsp;" +
									GetString("Upgrade_SettedBy") + ": " + m.user + ".";
		}

		/// <summary>
		/// There are three cases. A record left open by a redirect is closed with SaveRedirect.
		/// With logging on, a new record is opened, timed from the client clock on postback or from
		/// the URL's ClientTime on GET. With logging off, only the checkbox is cleared.
		/// </summary>
		private void CheckPerformanceLogging()
		{
			try
			{
				if (Session["Session_IdLogPerformance"] != null)
				{
					PerformanceLog.SaveRedirect(Db.GetConnectionDB(), Convert.ToInt64(Session["Session_IdLogPerformance"]), Request.Url.ToString(), urlPars.PgUrl);
				}
				else if (PerformanceLog.Logging)
				{
					Performance_Logging.Checked = true;
					if (IsPostBack)
					{
						//postback
						string[] s1 = Performance_ClientTime.Text.Split('/');
						// Performance_ClientTime must hold six slash-separated integers: year,
						// month, day, hour, minute and second. Bad text raises FormatException,
						// which is handled below.
						DateTime clientTime = new System.DateTime(Convert.ToInt32(s1[0]), Convert.ToInt32(s1[1]), Convert.ToInt32(s1[2]), Convert.ToInt32(s1[3]), Convert.ToInt32(s1[4]), Convert.ToInt32(s1[5]));

						Save_PerformanceLog(clientTime, (DateTime)Session["Session_ServerAccessTime"], "PostBack from " + Performance_SubmitSender.Text);
					}
					else
						if (urlPars.ClientSubmitTime != null)
						{
							// Without a ClientTime in the URL, DateTime.MinValue is recorded as
							// the client time.
							DateTime clientTime = (DateTime)urlPars.ClientSubmitTime;
							Save_PerformanceLog(clientTime, (DateTime)Session["Session_ServerAccessTime"], "Redirect");
						}
						else
						{
							Save_PerformanceLog(DateTime.MinValue, (DateTime)Session["Session_ServerAccessTime"], "Redirect");
						}
				}
				else
				{
					Performance_Logging.Checked = false;
				}
			}
			catch (System.FormatException)
			{
				// A FormatException is recorded as an Ajax postback, with the server access time
				// used as both the client and the server time.
				Save_PerformanceLog((DateTime)Session["Session_ServerAccessTime"], (DateTime)Session["Session_ServerAccessTime"], "Ajax postback " + Performance_SubmitSender.Text);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("Nastala chyba performance testování:  {0}", ex);
			}
		}

		/// <summary>
		/// Opens a timing record and keeps its id in session. Page_PreRender completes it with
		/// SaveServerResponse, or the next request closes it as a redirect.
		/// </summary>
		private void Save_PerformanceLog(DateTime aClientSubmitTime, DateTime aServerTime, string aAction)
		{
			Int64 idLogPerformance = PerformanceLog.SaveRequest(Db.GetConnectionDB(), Request.UserHostAddress, aClientSubmitTime, Request.Url.ToString(), urlPars.PgUrl, aAction, aServerTime, UserIdentity.Current.ShortName, UserIdentity.Current.IdUser);
			Session["Session_IdLogPerformance"] = idLogPerformance;
		}
	}
}
