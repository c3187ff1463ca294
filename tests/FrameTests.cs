/*
 * Drives the running frame over HTTP as a browser does. Each Browser has its own cookies and does
 * not follow redirects, so redirects are checked through Location. Results are read from the HTML
 * and the Set-Cookie headers. The ProbeModule fixture keeps app/Ess/Other.ascx present for the
 * whole class, and tests that change the database or Web.config undo the change in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Frame.Tests
{
	/// <summary>The started frame, used over HTTP as a browser uses it.</summary>
	public class FrameTests : IClassFixture<ProbeModule>
	{
		private const string Frame = "/frame/app/MainFrame.aspx";

		[Theory]
		[InlineData("", "", "Zadejte uživatelské jméno.</li><li>Zadejte heslo.")]
		[InlineData("nikdo", "heslo1", "alert('Uživatel neexistuje.')")]
		[InlineData("novak", "spatne", "alert('Chybné jméno nebo heslo.')")]
		[InlineData("dvorak", "heslo3", "alert('Přihlášení heslem vám není povoleno.')")]
		public void Password_sign_in_refused_says_why(string user, string password, string expected)
		{
			// A refused sign-in answers 200 with the login page and its message instead of
			// redirecting, and it sets no auth cookie.
			var response = new Browser().SignIn(user, password);
			Assert.Equal(HttpStatusCode.OK, response.Status);
			Assert.Contains(expected, response.Body);
			Assert.Null(response.Cookie(".ISORAUTH"));
		}

		[Theory]
		[InlineData("?ReturnUrl=%2fframe%2fapp%2fMainFrame.aspx%3fIdTab%3dRCB", Frame + "?IdTab=RCB")]
		[InlineData("?ReturnUrl=http%3a%2f%2fevil.example%2f", Frame)]
		[InlineData("?ReturnUrl=%2f%2fevil.example%2f", Frame)]
		public void Password_sign_in_sets_the_ticket_and_returns_only_to_a_local_url(string query, string expected)
		{
			var response = new Browser().SignIn("novak", "heslo1", query);
			Assert.Equal(expected, response.Location);
			Assert.NotNull(response.Cookie(".ISORAUTH"));
		}

		[Fact]
		public void Sign_in_from_the_url_and_browser_check()
		{
			Assert.Equal(Frame, new Browser().Get("pub/WebFormLogin2.aspx?user=novak&pass=heslo1").Location);
			var oldIe = new Browser("Mozilla/4.0 (compatible; MSIE 6.0; Windows NT 5.1)");
			// An old Internet Explorer user agent is sent to the required-browser page before any
			// sign-in.
			Assert.Equal("/frame/pub/RequiredBrowser.aspx", oldIe.Get("pub/WebFormLogin2.aspx").Location);
			Assert.Contains("Váš prohlížeč není podporován.", oldIe.Get("pub/RequiredBrowser.aspx").Body);

			var expired = new Browser();
			// The expression is compiled inside the frame's process. Because the ticket expired an
			// hour ago, the frame treats the request as signed out and redirects it to login with
			// a ReturnUrl.
			expired.GetTicket("new HttpCookie(FormsAuthentication.FormsCookieName, FormsAuthentication.Encrypt(new FormsAuthenticationTicket(1, \"Novák Jan\", " +
				"DateTime.Now.AddHours(-2), DateTime.Now.AddHours(-1), false, \"1,cs-CZ,1,1,1,-1,CZA\\\\novak\")))");
			Assert.StartsWith("/frame/pub/WebFormLogin2.aspx?ReturnUrl=", expired.Get("app/MainFrame.aspx").Location);
		}

		[Fact]
		public void Main_frame_shows_tabs_menu_user_and_title()
		{
			var browser = Browser.SignedIn();
			string page = browser.Get("app/MainFrame.aspx").Body;

			Assert.Contains("<title>RB - 1.0</title>", page);
			Assert.Matches("<body id=\"ctl00_BODY\"[^>]* class=\"INTRANET\"", page);
			// The default tab links to its subsystem's full start URL, and only the active tab
			// carries the active class.
			Assert.Contains("<li class=\"active\"><a href=\"MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Example.ascx&IdFolderType=7&FolderTypeCode=EX&InvokedFromMenu=Yes&InvokedFromHeader=Yes\">ESS</a></li>", page);
			Assert.Equal(new[] { "ESS", "RCB", "ESSK", "MS" }, Tabs(page));
			Assert.Contains(">Zaměstnanci</a>", page);
			Assert.Contains("<a id=\"ctl00_Link_Logout\" href=\"Logout.aspx\">Novák Jan</a>", page);
			Assert.Contains("<li><a href=\"/frame/app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Other.ascx&IdFolderType=7&FolderTypeCode=EX&Mode=1&InvokedFromMenu=Yes\"><span>Jiná</span></a></li>", page);
			Assert.DoesNotContain("Neplatná", page);
			Assert.Contains("FID 1", page);

			// Tab codes outside the list still activate a tab: DM maps to MS and SG maps to ESSK.
			// An unknown code activates none, but the page still renders for the signed-in user.
			Assert.Equal(new[] { "MS" }, Tabs(browser.Get("app/MainFrame.aspx?IdTab=DM").Body, "class=\"active\""));
			Assert.Equal(new[] { "ESSK" }, Tabs(browser.Get("app/MainFrame.aspx?IdTab=SG").Body, "class=\"active\""));
			string unknownTab = browser.Get("app/MainFrame.aspx?IdTab=NONE").Body;
			Assert.Empty(Tabs(unknownTab, "class=\"active\""));
			Assert.Contains("href=\"Logout.aspx\">Novák Jan</a>", unknownTab);
			Assert.Equal(new[] { "ESS", "RCB", "ESSK", "MS", "ADMIN" }, Tabs(Browser.SignedIn("admin", "admin1").Get("app/MainFrame.aspx").Body));
		}

		/// <summary>
		/// Returns the link text of each tab item that links to MainFrame.aspx. A given attribute
		/// must follow '&lt;li ' directly, so passing the active class picks only the active tab.
		/// </summary>
		private static string[] Tabs(string page, string attribute = "")
		{
			return Array.ConvertAll(Regex.Matches(page, "<li " + attribute + "[^>]*><a href=\"MainFrame.aspx[^\"]*\">(\\w+)</a>").Cast<Match>().ToArray(), m => m.Groups[1].Value);
		}

		[Fact]
		public void Main_frame_announces_maintenance_to_come()
		{
			try
			{
				Data.Execute("INSERT INTO RM_MAINTENANCE VALUES ('Záloha', 4, TIMESTAMP'2999-01-05 08:00:00', TIMESTAMP'2999-01-05 10:30:00')");
				Assert.Contains("Plánovaná údržba systému.&nbsp;&nbsp;Důvod: Záloha.&nbsp;&nbsp;Od: 5.1.2999 08:00.&nbsp;&nbsp;Do: 5.1.2999 10:30.&nbsp;&nbsp;Nastavil: Správce Adam.",
					Browser.SignedIn().Get("app/MainFrame.aspx").Body);
			}
			finally
			{
				Data.Execute("DELETE FROM RM_MAINTENANCE");
			}
		}

		[Fact]
		public void Modules_load_by_right_and_keep_the_scroll()
		{
			var browser = Browser.SignedIn();
			string missing = browser.Get("app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Missing.ascx").Body;
			// A missing control still renders the frame with the loader's message, and the form
			// identifier's title shows the requested PgUrl.
			Assert.Contains("Stránku se nepodařilo načíst: <span id=\"ctl00_c_c_Label_Msg\">The file '/frame/app/Ess/Missing.ascx' does not exist.</span>", missing);
			Assert.Contains("title=\"Ess/Missing.ascx\" class=\"identform\">FID 2</span>", missing);

			// A PgUrl outside the tab's subsystem is refused, and the Back link comes from the
			// Referer header.
			string denied = browser.Get("app/MainFrame.aspx?IdTab=ESS&PgUrl=Admin/Secret.ascx", "Referer", Browser.Base + "/app/MainFrame.aspx?IdTab=RCB").Body;
			Assert.Contains("Na tuto stránku nemáte přístup.", denied);
			Assert.Contains("<a id=\"ctl00_c_c_HyperLink_Back\" href=\"/frame/app/MainFrame.aspx?IdTab=RCB\">Zpět</a>", denied);
			Assert.Contains("FID -1", denied);

			Assert.Contains("The file '/frame/app/RcbCorp/PartnerList.ascx' does not exist.", browser.Get("app/MainFrame.aspx?IdTab=RCB&PgUrl=Rcb/PartnerList.ascx").Body);

			const string path = "app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Missing.ascx";
			// Posting back with a scroll position makes the response restore it; a plain GET
			// afterwards does not.
			string back = browser.PostBack(path, browser.Get(path), "ctl00$ContentPlaceHolder_Scroll$SaveScroll$__SAVESCROLLY", "350").Body;
			Assert.Contains("onload=\"restoreScroll();\"", back);
			Assert.Contains("id=\"ctl00_ContentPlaceHolder_Scroll_SaveScroll___SAVESCROLLY\" type=\"hidden\" value=\"350\"", back);
			Assert.DoesNotContain("restoreScroll();", browser.Get(path).Body);

			string config = Data.Config;
			try
			{
				// Removing the ShowIdentForm key hides the form identifier. The Config setter
				// waits for the frame to restart, and finally writes the old text back.
				Data.Config = Regex.Replace(config, "<add key=\"ShowIdentForm\"[^>]*>", "");
				string example = browser.Get("app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Example.ascx").Body;
				Assert.Contains("Příklad modulu", example);
				Assert.DoesNotContain("FID", example);
			}
			finally
			{
				Data.Config = config;
			}
		}

		[Fact]
		public void Sign_out_removes_the_ticket_and_header_info()
		{
			var browser = Browser.SignedIn();
			browser.Cookies.Add(new Uri(Browser.Base), new Cookie("HeaderInfo", "IdSelFolder=100"));
			var response = browser.Get("app/Logout.aspx");

			// Sign-out expires the auth cookie with a past date and blanks HeaderInfo, after which
			// the frame redirects to login.
			Assert.Contains("expires=Tue, 12 Oct 1999", response.Cookie(".ISORAUTH"));
			Assert.Matches("^HeaderInfo=;.*expires=", response.Cookie("HeaderInfo"));
			Assert.StartsWith("/frame/pub/WebFormLogin2.aspx?ReturnUrl=", browser.Get("app/MainFrame.aspx").Location);
		}

		[Fact]
		public void Maintenance_now_sends_sign_in_and_frame_to_the_upgrade_page()
		{
			var browser = Browser.SignedIn();
			try
			{
				// The window spans the current time, so maintenance is under way. CHR(13) splits
				// the reason into the two table rows that the upgrade page shows.
				Data.Execute("INSERT INTO RM_MAINTENANCE VALUES ('Výměna serveru' || CHR(13) || 'Záloha dat', 4, SYSDATE - INTERVAL 1 HOUR, SYSDATE + INTERVAL 1 HOUR)");
				Assert.Equal("/frame/pub/Upgrade.aspx", new Browser().Get("pub/WebFormLogin2.aspx").Location);
				Assert.Equal("/frame/pub/Upgrade.aspx", browser.Get("app/MainFrame.aspx").Location);
				var upgrade = browser.Get("pub/Upgrade.aspx");
				Assert.Contains("<td>V&#253;měna serveru</td>\n\t</tr><tr>\n\t\t<td>Z&#225;loha dat</td>", upgrade.Body.Replace("\r", ""));
				Assert.Matches("value=\"\\d+\\.\\d+\\.\\d{4} \\d\\d:\\d\\d\"[^>]*name=\"TextBox_ValidFrom\"", upgrade.Body);
				Assert.Contains("value=\"Správce Adam\"", upgrade.Body);
				Assert.Contains("expires=Tue, 12 Oct 1999", upgrade.Cookie(".ISORAUTH"));
			}
			finally
			{
				Data.Execute("DELETE FROM RM_MAINTENANCE");
			}
		}

		[Fact]
		public void Unhandled_error_is_logged_and_ends_on_the_error_page()
		{
			var browser = Browser.SignedIn();
			var response = browser.Get(ProbeModule.Url + "&Case=error");
			Assert.StartsWith("/frame/pub/GenericError.aspx", response.Location);

			string page = browser.Get(response.Location).Body;
			Assert.Contains("<a id=\"HyperLink_OK\" href=\"/frame/app/MainFrame.aspx?IdTab=\">", page);
			Assert.Contains("href=\"javascript:alert(&#39;Chyba modulu\\r\\nRequest path: /frame/app/MainFrame.aspx?PgUrl=Ess/Other.ascx", page);
			// The log is read from the run folder, four levels above the test binaries. It must
			// name the failing URL, the user and the host.
			string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../run/frame.log"));
			Assert.Contains("ERROR cz.belletix.isor.Frame.Global Url=" + Browser.Base + "/" + ProbeModule.Url + "&Case=error User=Novák Jan Host=127.0.0.1", log);
		}
	}
}
