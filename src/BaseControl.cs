/*
 * Base user control that routes alerts and confirm dialogs to the hosting MainFrame held in
 * mMainFrame, and keeps a per-session page history. The alert and confirm methods dereference
 * mMainFrame directly, so it must be set before they run; only CodeLanguage falls back to
 * MainFrame.GetCodeLanguage when it is null. The static history methods read the History object
 * and the previous page id, name and full URL from session state, then update them. They write
 * History back under History.KEY_HISTORY and do nothing when no History is stored.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	public class BaseControl : System.Web.UI.UserControl
	{
        /// <summary>
        /// The hosting frame; it stays null unless the hosting code assigns it.
        /// </summary>
        public MainFrame mMainFrame;

        #region Properties


        public string CodeLanguage
        {
            get
            {
                if (mMainFrame != null)
                {
                    return mMainFrame.CodeLanguage;
                }

                return MainFrame.GetCodeLanguage();
            }
        }

        #endregion

		#region Static Methods

		public static string GetString(string name)
		{
			return Utils.Resource.GetString(name);
		}

		public static string GetImagePath ( string filename )
		{
			return Utils.Resource.GetImagePath ( filename );
		}

		#endregion
		#region Private Methods

		protected void Alert(string text)
		{
			mMainFrame.Alert ( text );
		}

		protected void AsyncAlert(string text)
		{
            mMainFrame.AsyncAlert ( text );
		}

        public void AsyncAlertAndRedirect(string aText, string url)
        {
            mMainFrame.AsyncAlertAndRedirect(aText, url);
        }

        protected void AsyncAlertDelayed(string text)
        {
            mMainFrame.AsyncAlertDelayed ( text );
        }

        protected void SetSessionAlert(string text)
        {
            // Appends to any pending session alert, joining messages with a newline; a null or
            // empty value starts fresh. For example, "A" then "B" gives "A\nB".
            if ((Session["ALERT"] == null) || string.IsNullOrEmpty(Session["ALERT"].ToString()))
            {
                Session["ALERT"] = text;
            }
            else
            {
                Session["ALERT"] = Session["ALERT"].ToString() + "\n" + text;
            }
        }

        protected Control GetAsyncPostbackSender()
        {
            Control senderControl = null;
            // Requires a ScriptManager on the page. Returns null on a normal postback, or when no
            // control matches the source element id.
            ScriptManager scriptManager = ScriptManager.GetCurrent(Page);
            if (scriptManager.IsInAsyncPostBack) {
                senderControl = Page.FindControl(scriptManager.AsyncPostBackSourceElementID);
            }
            return senderControl;
        }

		///<summary>
		///<para>
		///Metoda pro volani potvrzovaciho dialogu z CS.<br/>
		///Dotaz se vola pomoci javascriptu, coz znamena, ze v CS se zastavi (ale strankce se nepostbackuje) a po stisku OK je hodnota nastavena do hidden promenne 
		///a je zavolan Asynchronni buton.
		///</para>
		///</summary>
		///<param name="stText">text dotazu, ktery bude uzivatel konfrontovan</param>
		///<param name="stInputTypeHiddenId">ClientId prvku typu INPUT TYPE="hidden"</param>
		///<param name="asyncButtonId">ID Asynchronniho Buttonu</param>
		public void AsyncConfirm(string stText, string stInputTypeHiddenId, string asyncButtonId)
		{
			AsyncConfirm(stText, stInputTypeHiddenId, asyncButtonId, false);
		}

		///<summary>
		///<para>
		///Metoda pro volani potvrzovaciho dialogu z CS.<br/>
		///Dotaz se vola pomoci javascriptu, coz znamena, ze v CS se zastavi (ale strankce se nepostbackuje) a po stisku OK je hodnota nastavena do hidden promenne 
		///a je zavolan Asynchronni buton.
		///</para>
		///</summary>
		///<param name="stText">text dotazu, ktery bude uzivatel konfrontovan</param>
		///<param name="stInputTypeHiddenId">ClientId prvku typu INPUT TYPE="hidden"</param>
		///<param name="asyncButtonId">ID Asynchronniho Buttonu</param>
        ///<param name="bSubmitOnlyOK">Odesle dotaz pouze pri kliknuti na tlacitko OK</param>
		public void AsyncConfirm(string stText, string stInputTypeHiddenId, string asyncButtonId, bool bSubmitOnlyOK)
        {
            mMainFrame.AsyncConfirm(stText, stInputTypeHiddenId, asyncButtonId, bSubmitOnlyOK);
		}

        public void SetCalendarButton(System.Web.UI.WebControls.ImageButton aImageButton, System.Web.UI.WebControls.TextBox aTextBox)
        {
            // The click returns f_showcalendar's result, built from both client ids, so the
            // script's return value decides whether the click continues.
            aImageButton.Attributes.Add("onclick", "return f_showcalendar('" + aTextBox.ClientID + "','" + aImageButton.ClientID + "')");
            Util.SetCalendar(this.Page);
        }

        public string GetServerBaseUrl()
        {
            int nServerPortNumber = Convert.ToInt32( HttpContext.Current.Request.ServerVariables["SERVER_PORT"] );
            string stCurrentServer =
                "http://" + HttpContext.Current.Request.ServerVariables["SERVER_NAME"];
            if ( nServerPortNumber != 80)
            {
                stCurrentServer += ":" + nServerPortNumber.ToString();
            }
            return stCurrentServer;
        }

        public static void ResetHistory()
        {
            HttpContext lcCtx = HttpContext.Current;
            History lcHistory = (History)lcCtx.Session[History.KEY_HISTORY];
            if (lcHistory == null)
            {
                return;
            }
            lcHistory.RemoveAllHItems();

            // Writes the emptied History back under the same session key.
            lcCtx.Session.Add(History.KEY_HISTORY, lcHistory);
        }

        public static void SetHistoryExtra(string aPageId)
        {
            HttpContext lcCtx = HttpContext.Current;
            History lcHistory = (History)lcCtx.Session[History.KEY_HISTORY];
            if (lcHistory == null)
            {
                return;
            }
            lcHistory.RemoveHItemsAt(aPageId);
            lcCtx.Session.Add(History.KEY_HISTORY, lcHistory);
        }

        /// <summary>
        /// If a previous page id is in session, that page first gets a back URL chosen below. Then
        /// the session keys are overwritten with this page, and this page is inserted with an empty
        /// URL. The next call treats aPageId and aPageUrl as the previous page.
        /// </summary>
        public static void SetHistory(string aPageId,
            string aPageUrl)
        {
            HttpContext lcCtx = HttpContext.Current;

            History lcHistory = (History)lcCtx.Session[History.KEY_HISTORY];
            if (lcHistory == null)
            {
                return;
            }

            // With an empty query string, the result still ends in '?'.
            string lcCurrentFullUrl = MainFrame.PgUrl + '?' + lcCtx.Request.ServerVariables["QUERY_STRING"];

            string lcPreviousPageId =
                (string)lcCtx.Session[History.KEY_PAGEID];
            string lcPreviousScreenName =
                (string)lcCtx.Session[History.KEY_PAGENAME];
            string lcPreviousFullUrl =
                (string)lcCtx.Session[History.KEY_FULLURL];

            if (lcPreviousPageId != null
                && lcPreviousPageId != string.Empty)
            {
                string navigateUrl = string.Empty;
                string stReturnUrl = Util.GetUrlStringParameter("ReturnUrl");
                // ReturnUrl wins unless a referrer exists and either no previous page name is
                // stored or the decoded ReturnUrl lacks that name; then the referrer's path and
                // query is used. For example, previous name "A.aspx" with ReturnUrl
                // "%2fA.aspx%3fid%3d1" keeps the ReturnUrl.
                if (stReturnUrl != string.Empty)
                {
                    navigateUrl = stReturnUrl;
                    Uri urlReferrer = HttpContext.Current.Request.UrlReferrer;
                    if (urlReferrer != null)
                    {
                        if (lcPreviousScreenName == null)
                        {
                            navigateUrl = urlReferrer.PathAndQuery;
                        }
                        else
                        {
                            if (HttpContext.Current.Server.UrlDecode(navigateUrl).IndexOf(lcPreviousScreenName) == -1)
                            {
                                navigateUrl = urlReferrer.PathAndQuery;
                            }
                        }
                    }
                }
                else
                {
                    NavigationStack ns = NavigationStack.GetNS();
                    // Without ReturnUrl, the top full URL of the navigation stack is used only
                    // when its page URL equals the previous page name; otherwise the stored
                    // previous full URL is used.
                    if (!ns.IsEmpty
                        && ns.GetTopPgUrl() == lcPreviousScreenName)
                    {
                        navigateUrl = ns.GetTopFullUrl();
                    }
                    else
                    {
                        navigateUrl = lcPreviousFullUrl;
                    }
                }

                lcHistory.InsertParamHItem(lcPreviousPageId, navigateUrl);
            }

            // These overwrite the previous-page keys read above, so the next call sees this page
            // as the previous one.
            lcCtx.Session.Add(History.KEY_PAGEID, aPageId);
            lcCtx.Session.Add(History.KEY_PAGENAME, aPageUrl);
            lcCtx.Session.Add(History.KEY_FULLURL, lcCurrentFullUrl);

            lcHistory.InsertHItem(aPageId, "");

            lcCtx.Session.Add(History.KEY_HISTORY, lcHistory);
        }
		#endregion
	}
}
