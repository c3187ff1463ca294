/*
 * Hosts a single user control, chosen by a URL parameter, inside the MainPage master page, and
 * passes most UI calls (alerts, confirms, selected folder and partner) on to that master. During
 * Init it reads the parameters from the master and checks access to the requested control,
 * retrying two remapped paths and falling back to AccessDenied.ascx. It then loads the control
 * into Div_Frame, or LoadFail.ascx if loading throws, and adds a SaveScroll control to Div_Scroll.
 * During Load it moves the posted vertical scroll position through the session key SCROLLY so the
 * browser can restore it. Static properties read service URLs and credentials from appSettings on
 * first use and cache them for the whole application domain.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Data;
using System.Configuration;
using System.Xml.Serialization;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Permissions;
using log4net;
using System.Web.Services;
using cz.belletix.isor.Utils;
using cz.belletix.db;
using ParameterCollection = cz.belletix.db.ParameterCollection;

namespace cz.belletix.isor.Frame
{
	public class MainFrame : BasePage
	{
		/// <summary>
		/// The selected folder is stored on the master page, not here, so it is shared by whatever
		/// the master hosts; the setter converts any incoming object with
		/// Util.ConvertObjectToNullableLong before storing it.
		/// </summary>
		public object IdSelFolder 
		{
			get 
			{ 
				return MasterPage().IdSelFolder;
			}

			set 
			{
				MasterPage().IdSelFolder = Util.ConvertObjectToNullableLong(value);
			}
		}

		public object IdSelPartner
		{
			get
			{
				return MasterPage().IdSelPartner;
			}

			set
			{
				MasterPage().IdSelPartner = Util.ConvertObjectToNullableLong(value);
			}
		}
		
		/// <summary>
		/// Static cache shared by every request in the application domain; it is filled on the
		/// first successful read of DMS_WS_URL.
		/// </summary>
		private static string dmsWebServiceUrl;
		public static string DmsWebServiceUrl 
		{
			get 
			{
				// A value is cached only when the setting is non-empty, so a missing or empty key
				// throws on every access rather than once.
				if ( String.IsNullOrEmpty(dmsWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["DMS_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						dmsWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby DMS");
				}
				return dmsWebServiceUrl;
			}
			private set 
			{
				dmsWebServiceUrl = value;
			}
		}

		private static string workFlowWebServiceUrl;
		public static string WorkFlowWebServiceUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(workFlowWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["WORKFLOW_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						workFlowWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby WorkFlow");
				}
				return workFlowWebServiceUrl;
			} 
			private set 
			{
				workFlowWebServiceUrl = value;
			}
		}

		private static string approveWebServiceUrl;
		public static string ApproveWebServiceUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(approveWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["APPROVE_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						approveWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby Approve");
				}
				return approveWebServiceUrl;
			}
			private set 
			{
				approveWebServiceUrl = value;
			}
		}

		private static string accountingWebServiceUrl;
		public static string AccountingWebServiceUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(accountingWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["ACCOUNTING_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						accountingWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby Accounting");
				}
				return accountingWebServiceUrl;
			}
			private set 
			{
				accountingWebServiceUrl = value;
			}
		}

		private static string taskWebServiceUrl;
		public static string TaskWebServiceUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(taskWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["TASKS_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						taskWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby Task");
				}
				return taskWebServiceUrl;
			}
			private set 
			{
				taskWebServiceUrl = value;
			}
		}

		/// <summary>
		/// Same lazy appSettings pattern as above, but with no setter, so the value can only come
		/// from ESSK_WS_URL.
		/// </summary>
		private static string mEsskWebServiceUrl;
		public static string EsskWebServiceUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(mEsskWebServiceUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["ESSK_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						mEsskWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby ESSK");
				}
				return mEsskWebServiceUrl;
			}
		}

		private static string mUserDirectoryWebServiceUrl;
		public static string UserDirectoryWebServiceUrl
		{
			get
			{
				if (String.IsNullOrEmpty(mUserDirectoryWebServiceUrl))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["USER_WS_URL"];
					if (!String.IsNullOrEmpty(s))
						mUserDirectoryWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby UserDirectory");
				}
				return mUserDirectoryWebServiceUrl;
			}
		}

		/// <summary>
		/// Credentials for the user directory service follow the same lazy pattern, read from
		/// USER_WS_USERNAME and USER_WS_PASSWORD.
		/// </summary>
		private static string mUserDirectoryUsername;
		public static string UserDirectoryUsername
		{
			get
			{
				if (String.IsNullOrEmpty(mUserDirectoryUsername))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["USER_WS_USERNAME"];
					if (!String.IsNullOrEmpty(s))
						mUserDirectoryUsername = s;
					else
						throw new Exception("nelze načíst username web. služby UserDirectory");
				}
				return mUserDirectoryUsername;
			}
		}

		private static string mUserDirectoryPassword;
		public static string UserDirectoryPassword
		{
			get
			{
				if (String.IsNullOrEmpty(mUserDirectoryPassword))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["USER_WS_PASSWORD"];
					if (!String.IsNullOrEmpty(s))
						mUserDirectoryPassword = s;
					else
						throw new Exception("nelze načíst password web. služby UserDirectory");
				}
				return mUserDirectoryPassword;
			}
		}

		private static string mSubjectDirectoryWebServiceUrl;
		public static string SubjectDirectoryWebServiceUrl
		{
			get
			{
				if (String.IsNullOrEmpty(mSubjectDirectoryWebServiceUrl))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["SUBJECT_WS_URL"];
					if (!String.IsNullOrEmpty(s))
						mSubjectDirectoryWebServiceUrl = s;
					else
						throw new Exception("nelze načíst url web. služby SubjectDirectory");
				}
				return mSubjectDirectoryWebServiceUrl;
			}
		}

		private static string mSubjectDirectoryUsername;
		public static string SubjectDirectoryUsername
		{
			get
			{
				if (String.IsNullOrEmpty(mSubjectDirectoryUsername))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["SUBJECT_WS_USERNAME"];
					if (!String.IsNullOrEmpty(s))
						mSubjectDirectoryUsername = s;
					else
						throw new Exception("nelze načíst username web. služby SubjectDirectory");
				}
				return mSubjectDirectoryUsername;
			}
		}

		private static string mSubjectDirectoryPassword;
		public static string SubjectDirectoryPassword
		{
			get
			{
				if (String.IsNullOrEmpty(mSubjectDirectoryPassword))
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["SUBJECT_WS_PASSWORD"];
					if (!String.IsNullOrEmpty(s))
						mSubjectDirectoryPassword = s;
					else
						throw new Exception("nelze načíst password web. služby SubjectDirectory");
				}
				return mSubjectDirectoryPassword;
			}
		}
		
		private static string mDocxWsUrl;
		public static string DocxWsUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(mDocxWsUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["DOCX_WS_URL"];
					if ( !String.IsNullOrEmpty(s) )
						mDocxWsUrl = s;
					else
						throw new Exception("nelze načíst url web. služby OpenXML.DOCX");
				}
				return mDocxWsUrl;
			}
		}
		
		private static string mImportSubjectUrl;
		public static string ImportSubjectUrl 
		{
			get 
			{
				if ( String.IsNullOrEmpty(mImportSubjectUrl) )
				{
					string s = System.Configuration.ConfigurationManager.AppSettings["SUBJECT_IMPORT_URL"];
					if ( !String.IsNullOrEmpty(s) )
						mImportSubjectUrl = s;
					else
						throw new Exception("nelze načíst url pro import subjektu");
				}
				return mImportSubjectUrl;
			}
		}
		
		/// <summary>
		/// Cached per page instance, so the database is queried at most once per request;
		/// GetCodeLanguage below queries on every call. Both need UserIdentity.Current to be
		/// non-null.
		/// </summary>
		private string mCodeLanguage;
		public string CodeLanguage 
		{
			get 
			{
				if (String.IsNullOrEmpty(mCodeLanguage))
				{
					mCodeLanguage = UserIdentity.GetUserCodeLanguage(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
				}	
				return mCodeLanguage;
			}
		}

		public static string GetCodeLanguage()
		{
			return UserIdentity.GetUserCodeLanguage(Db.GetConnectionDB(), UserIdentity.Current.IdUser);
		}

		/// <summary>
		/// ViewState key under which SaveReferrer stores the referring URL across postbacks of this
		/// page.
		/// </summary>
		public const string referrerViewStateItem = "UrlReferrer";

		public void SaveReferrer()
		{
			// UrlReferrer is null when the request carried no Referer header; in that case
			// GoToReferrer later does nothing.
			ViewState[ referrerViewStateItem ] = System.Web.HttpContext.Current.Request.UrlReferrer;
		}

		public void GoToReferrer()
		{
			object o = ViewState[ referrerViewStateItem ];
			if ( o != null )
				Response.Redirect( o.ToString(), false );
		}

		public const string Name = "MainFrame.aspx";

		/// <summary>
		/// Page_Init is attached here rather than in InitializeComponent, because
		/// InitializeComponent is itself called from Page_Init.
		/// </summary>
		public MainFrame()
		{
			Init += new EventHandler(Page_Init);

			// pokud uzivatel neni aut., chovam se jako by byl z offline stranky
			if (UserIdentity.Current == null)
				WebFormLoginAut.LogInUser(this);
		}

		public static string PgUrl
		{
			get 
			{
				// For example, if AppPathWithSlash returns "/isor/", the result is
				// "/isor/app/MainFrame.aspx".
				return Util.AppPathWithSlash() + "app/" + MainFrame.Name;
			}
		}


		//.............................................................

		private MainPage MasterPage()
		{
			// The direct cast throws InvalidCastException if this page is given a master page that
			// is not a MainPage.
			return (MainPage)Master;
		}

		//.............................................................

		public AppUrlParameters GetParams()
		{
			return MasterPage().GetParams();
		}

		//.............................................................

		public static bool IsPageInvokedFromMenu()
		{
			return MainPage.IsPageInvokedFromMenu();
		}

		//.............................................................

		public static bool IsPageInvokedFromHeader()
		{
			return MainPage.IsPageInvokedFromHeader();
		}

		//.............................................................

		public void SetHiddenNoWait(bool nowait)
		{
			MasterPage().SetHiddenNoWait(nowait);
		}

		//.............................................................

		public new void Alert( string text )
		{
			MasterPage().Alert( text );
		}

		//.............................................................

		public void AsyncAlert(string text)
		{
			MasterPage().AsyncAlert(text);
		}

		//.............................................................

		public void AsyncAlertAndRedirect( string aText, string url )
		{
			MasterPage().AsyncAlertAndRedirect( aText, url );
		}

		//.............................................................

		public void AsyncAlertDelayed( string text )
		{
			MasterPage().AsyncAlertDelayed( text );
		}

		//.............................................................

		public void AsyncConfirm( string text, string id, string asyncButtonId, bool submitOk )
		{
			MasterPage().AsyncConfirm( text, id, asyncButtonId, submitOk );
		}

		//.............................................................

		public static string AppendStringLine( string txt, string name )
		{
			// Appends the text that GetString returns for name, followed by CRLF, so repeated
			// calls build a multi-line message.
			return txt + GetString( name ) + "\r\n";
		}

		//.............................................................

		protected void Page_Init(object sender, System.EventArgs e)
		{
			// All three calls keep the server and the browser from caching the frame, so each
			// request rebuilds the hosted control.
			Response.Cache.SetNoServerCaching();
			Response.Cache.SetCacheability( HttpCacheability.NoCache );
			Response.Cache.SetNoStore();
			
			// Wires Page_Load; it must run during Init so that the Load handler is attached before
			// the Load event fires.
			InitializeComponent();
			
			// nacteni parametru URL
			AppUrlParameters par = MasterPage().GetParams();

			// With an empty PgUrl no control is loaded and no SaveScroll is added, so the
			// FindControl lookup in SaveScrolling fails and the exception is logged.
			if ( par.PgUrl.Length > 0 )
			{
				string originalUrl = par.PgUrl;
				// A negative result means access is denied. The first result and the unmapped URL
				// are kept so that ShowIdentForm sees the original request.
				int isAllowedPage = MasterPage().IsAllowedPage( par.PgUrl );
				if ( isAllowedPage < 0 ) 
				{
					//tymto to zpetne prevedu, protoze tabulky byly se spatnymi nazvy
					if ( par.PgUrl == "Rcb/PartnerSearch.ascx" )
					{
						par.PgUrl = "RcbCorp/PartnerSearch.ascx";
					}
					
					if ( par.PgUrl == "Rcb/PartnerList.ascx" )
					{
						par.PgUrl = "RcbCorp/PartnerList.ascx";
					}

					// Example: "Rcb/PartnerList.ascx" is denied, retried as
					// "RcbCorp/PartnerList.ascx", and loaded if that is allowed; any other denied
					// path, or a remapped path that is still denied, becomes AccessDenied.ascx.
					if ( MasterPage().IsAllowedPage( par.PgUrl ) < 0 )
						par.PgUrl = "AccessDenied.ascx";
				}

				// The setting is copied into the session once per session; only the exact string
				// "1" turns on the identification form.
				if ( Session["ShowIdentForm"] == null )
				{
					Session["ShowIdentForm"] = ConfigurationManager.AppSettings["ShowIdentForm"];
				}

				if ( Convert.ToString( Session["ShowIdentForm"] ) == "1" )
				{
					MasterPage().ShowIdentForm( isAllowedPage, originalUrl );
				}

				BaseControl b;
				try
				{
					// Any failure is caught, including a missing file and a control that does not
					// derive from BaseControl (the cast throws), and is replaced by LoadFail
					// showing the exception message.
					b = (BaseControl)this.LoadControl( Request.ApplicationPath + "/app/" + par.PgUrl );
				}
				catch ( Exception ex)
				{
					LoadFail lf = (LoadFail)this.LoadControl( Request.ApplicationPath + "/app/LoadFail.ascx" );
					lf.Msg = ex.Message;
					b = lf;
				}
				
				// Gives the hosted control a back-reference to this page so it can call the
				// forwarding methods above.
				b.mMainFrame = this;

				//nastaveni atributu ID aby uz nevypadavaly z postbacku
				b.ID = "c";

				Div_Frame.Controls.Add( b );

				//nacte userControlu starajici se o ukladani scrollLeft a Top
				System.Web.UI.Control ctrl = LoadControl( Request.ApplicationPath+ "/app/SaveScroll.ascx" );
				ctrl.ID = "SaveScroll";
				Div_Scroll.Controls.Add( ctrl );
			}
		}

		//.............................................................

		protected void Page_Load(object sender, System.EventArgs e)
		{
			//ulozi naposledy explicitne nastaveny X a Y scroll
			SaveScrolling( this.Master );

			//obnovi posledni ulozene X a Y scrollovani
			RestoreScrolling( this.Master );

		}

		//.............................................................

		public void SaveScrolling( MasterPage mp )
		{
			try
			{
				// If the control is not found, the cast result is null and reading Value throws;
				// the catch only logs it, so the page still renders.
				string s = ((HtmlInputHidden)(mp.FindControl( "ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY" ))).Value;
				// Session.Add replaces any earlier SCROLLY value instead of failing on a duplicate
				// key.
				System.Web.HttpContext.Current.Session.Add( "SCROLLY", s );
			}
			catch ( Exception ex )
			{
				log.ErrorFormat( "SaveScrolling method failed. {0}", ex );
			}
		}

		//.............................................................

		public static void RestoreScrolling( MasterPage mp )
		{
			// A missing session entry is treated as an empty string.
			string s = System.Web.HttpContext.Current.Session["SCROLLY"] == null ? "" : System.Web.HttpContext.Current.Session["SCROLLY"].ToString();

			// Empty and "0" both mean there is nothing to restore; only then is any earlier onload
			// handler removed from body.
			if ( !string.IsNullOrEmpty( s ) && s != "0" )
			{
				((HtmlInputHidden)(mp.FindControl( "ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY" ))).Value = s;

				//s je nastaveno null aby se nastavovala hodnota pro scroll Y jen v pripade
				//kdy se tuto udalost submitnu do backu a pri tom se uz nenastavi hodnota
				//v SaveScroll.ascx.cs
				System.Web.HttpContext.Current.Session.Remove( "SCROLLY" );

				//vyvola metodu v SubmitSc.script - restoreScroll();
				((HtmlGenericControl)(mp.FindControl( "body" ))).Attributes["onload"] = "restoreScroll();";
			}
			else
				((HtmlGenericControl)(mp.FindControl( "body" ))).Attributes.Remove( "onload" );

			// Expiring the response immediately keeps the browser from showing a cached page with
			// an old scroll position.
			mp.Page.Response.Cache.SetCacheability( HttpCacheability.NoCache );
			mp.Page.Response.Cache.SetExpires( DateTime.Now );
		}

		//.............................................................

		public static string GetDefaultSubsystemUrl( int subsystem )
		{
			//nastaveni defaultni stranky podle subsystemu
			//pro ESS - RM_SUBSYSTEM.ID_SUBSYSTEM = 1
			//pro ZCB - RM_SUBSYSTEM.ID_SUBSYSTEM = 2
			//pro ADMIN - RM_SUBSYSTEM.ID_SUBSYSTEM = 3
			//nastavuje se v ASPX

			DBLib db = Db.GetConnectionDB();

			// The database is queried by subsystem id; if no row matches, Rows[0] throws, so the
			// id must exist in RM_SUBSYSTEM.
			string sql = @"SELECT IDSUBSYSTEM,CODE,DEFAULTPAGE,URLPARAMS
						   FROM RM_SUBSYSTEM
						   WHERE IDSUBSYSTEM = @aIdSubsystem";

			ParameterCollection pc = new ParameterCollection( db );
			pc.AddLong( "aIdSubsystem", subsystem );

			DataTable urlDefParams = db.GetDataTable( sql, pc );
			DataRow urlDefaultParams = urlDefParams.Rows[0];

			AppUrlParameters aup = new AppUrlParameters();
			aup.PgUrl = urlDefaultParams["DEFAULTPAGE"].ToString();
			aup.IdTab = urlDefaultParams["CODE"].ToString();

			// Example: DEFAULTPAGE "X.ascx", CODE "ESS" and URLPARAMS "a=1" give PgUrl, "?", the
			// string that GetUrlParamString renders from page and tab, then "&a=1"; a NULL
			// URLPARAMS adds nothing.
			string defaultUrl = PgUrl + '?' + aup.GetUrlParamString();

			if ( urlDefaultParams["URLPARAMS"] != DBNull.Value )
			{
				defaultUrl += '&' + urlDefaultParams["URLPARAMS"].ToString();
			}

			return defaultUrl;

		}

		/// <summary>
		/// vraci pocet poli v partner/fbl jeho klicem v sessione je FblPartnerCnt
		/// </summary>
		/// <returns>Pocet poli</returns>
		[WebMethod]
		public static String GetFblCount()
		{
			// Static page method callable from client script; it throws NullReferenceException
			// when FblPartnerCnt has not been stored in the session.
			return System.Web.HttpContext.Current.Session["FblPartnerCnt"].ToString();
		}

		#region Web Form Designer generated code
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// One logger shared by all instances; it is used only by SaveScrolling.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger( MethodBase.GetCurrentMethod().DeclaringType );

		/// <summary>
		/// These ids are the IDSUBSYSTEM values that callers pass to GetDefaultSubsystemUrl.
		/// </summary>
		public const int SUBSYSTEM_ESS = 1;
		public const int SUBSYSTEM_RCB = 2;
		public const int SUBSYSTEM_ADMIN = 3;
		public const int SUBSYSTEM_LM = 4;
		public const int SUBSYSTEM_ESSK = 5;
		public const int SUBSYSTEM_SIMPLE = 6;
		public const int SUBSYSTEM_DM = 7;
		public const int SUBSYSTEM_KU = 8;

		/// <summary>
		/// Container for the control loaded in Page_Init; it receives one child per request, or
		/// none when PgUrl is empty.
		/// </summary>
		protected System.Web.UI.HtmlControls.HtmlGenericControl Div_Frame;
		protected System.Web.UI.HtmlControls.HtmlGenericControl Div_Scroll;
	}
}
