/*
 * Exercises the module API inside real frame requests. ProbeModule writes a control at
 * app/Ess/Other.ascx when the test class starts and deletes it on Dispose. The control's Case
 * value picks the API calls to run, and their results are printed as out paragraphs that Out reads
 * back. ModuleTests checks the history bar, navigation stack, facade calls, mail, alerts, header
 * selection, and the partner-search and referrer redirects.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Frame.Tests
{
	/// <summary>
	/// A module of the larger system as the frame loads it: app/Ess/Other.ascx (a form the seed allows), written for these
	/// tests, calls the module API named by the URL value Case and prints what comes back.
	/// </summary>
	public sealed class ProbeModule : IDisposable
	{
		public const string Url = "app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Other.ascx";
		private readonly string path = Path.Combine(Data.WebRoot, "app", "Ess", "Other.ascx");

		public ProbeModule()
		{
			// Before any case runs, the control prints whether the navigation stack is empty and,
			// after PageLoad, its top URL. Case results therefore start at the third printed
			// entry.
			File.WriteAllText(path, @"<%@ Control Language=""C#"" Inherits=""NORSATIX.Isor.Web.UI.Controls.IsorAppUserControl"" %>
<%@ Import Namespace=""cz.belletix.isor.Frame"" %>
<%@ Import Namespace=""cz.belletix.isor.Utils"" %>
<%@ Import Namespace=""System.Collections.Generic"" %>
<script runat=""server"">
public override string Subsystem { get { return ""Ess""; } }
protected override AppUrlParameters GetCurrentReturnUrl() { return mMainFrame.GetParams(); }
void Out(object value) { Controls.Add(new LiteralControl(""<p class=\""out\"">"" + HttpUtility.HtmlEncode(Convert.ToString(value)) + ""</p>"")); }
void Page_Load(object sender, EventArgs e)
{
	Out(NavigationStack.GetNS().IsEmpty);
	PageLoad();
	Out(NavigationStack.GetNS().GetTopFullUrl());
	var facade = new cz.belletix.isor.Frame.Code.ApplicationFacade();
	Exception error;
	switch (Request[""Case""])
	{
		case ""rcb"": CheckRcbPartnerSelected(mMainFrame); Out(""selected""); break;
		case ""select"": SelectPartner(mMainFrame); break;
		case ""folder"": mMainFrame.IdSelFolder = 100; Out(mMainFrame.IdSelFolder); AsyncAlertAndRedirect(""redirect1"", ""x.aspx""); break;
		case ""referrer"": if (IsPostBack) mMainFrame.GoToReferrer(); else mMainFrame.SaveReferrer(); break;
		case ""extra"": PerformanceLog.SaveExtraCode(Db.GetConnectionDB(), ""X1""); break;
		case ""error"": throw new InvalidOperationException(""Chyba modulu"");
		case ""calls"":
			Out(MainFrame.GetDefaultSubsystemUrl(MainFrame.SUBSYSTEM_ESS));
			Session[""FblPartnerCnt""] = 3;
			Out(facade.IsCurrentUserInGroup(""ADMINS"") + "" "" + facade.IsCurrentUserInGroup(""USERS""));
			Out(facade.GetUsersForUserGroup(""ADMINS"").Tables[0].Rows[0][""AUTHNAME""]);
			Out(facade.GetUrl(""RCB"", ""RcbCorp/PartnerList.ascx"", true, new Dictionary<string, string> { { ""Name"", ""A B"" } }));
			Out(facade.SendEmail(""Zpráva z rámce"", ""Text zprávy"", 2, out error) + "" "" + error);
			Out(facade.SendEmail(""Zpráva z rámce"", ""Text zprávy"", 999, out error) + "" "" + error.Message);
			var example = (NORSATIX.Isor.Web.UI.Controls.IsorAppUserControl)LoadControl(""~/app/Ess/Example.ascx"");
			Out(example.PageName + "" "" + example.PageUrl + "" "" + example.PageTitle);
			Alert(""alert1""); AsyncAlertDelayed(""delayed1""); AsyncConfirm(""confirm1"", ""hidConfirm"", ""btnConfirm"");
			break;
	}
}
</script>
");
		}

		/// <summary>What the module printed.</summary>
		public static string[] Out(Response page)
		{
			// The control HTML-encodes each value, and this decodes it; the lazy match stops at
			// the first closing tag.
			return Regex.Matches(page.Body, "<p class=\"out\">(.*?)</p>").Cast<Match>().Select(m => System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
		}

		public void Dispose()
		{
			File.Delete(path);
		}
	}

	/// <summary>The module API as modules use it, inside requests of the started frame with a signed-in user.</summary>
	public class ModuleTests : IClassFixture<ProbeModule>
	{
		private const string Example = "app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Example.ascx";
		private const string FrameUrl = "/frame/app/MainFrame.aspx";

		private static string[] History(Response page)
		{
			// An enabled history link yields 'text -> href', and a disabled one yields only its
			// text.
			return Regex.Matches(page.Body, "<a id=\"ctl00_hl_history_\\d\"( href=\"([^\"]*)\"| class=\"aspNetDisabled\")?>([^<]*)</a>").Cast<Match>()
				.Select(m => m.Groups[3].Value + (m.Groups[2].Success ? " -> " + System.Net.WebUtility.HtmlDecode(m.Groups[2].Value) : "")).ToArray();
		}

		[Fact]
		public void Example_module_shows_its_title_and_enters_the_history()
		{
			var browser = Browser.SignedIn();
			Assert.Contains("<h1><span id=\"ctl00_c_c_Label_Title\">Příklad modulu</span></h1>", browser.Get(Example).Body);

			Assert.Equal(new[] { "History_Example" }, History(browser.Get(Example)));
			var other = browser.Get(ProbeModule.Url);
			// Opening another page turns the previous page into a history link.
			Assert.Equal(new[] { "History_Example -> " + FrameUrl + "?IdTab=ESS&PgUrl=Ess/Example.ascx", " - History_IsorAppUserControl" }, History(other));
			Assert.Equal(new[] { "False", FrameUrl + "?IdTab=ESS&PgUrl=Ess/Other.ascx" }, ProbeModule.Out(other));
			Assert.Equal(new[] { "History_Example" }, History(browser.Get(Example)));

			// InvokedFromMenu starts with an empty navigation stack, so the first print is True.
			Assert.Equal("True", ProbeModule.Out(browser.Get(ProbeModule.Url + "&InvokedFromMenu=Yes"))[0]);
			const string referrer = "/frame/app/MainFrame.aspx?IdTab=RCB";
			string returnUrl = FrameUrl + "?IdTab=ESS&PgUrl=Ess/Example.ascx&From=1";
			browser.Get(Example);
			// A ReturnUrl into the frame becomes the previous page's link. A value that is not a
			// frame URL gives way to the Referer.
			var returned = browser.Get(ProbeModule.Url + "&ReturnUrl=" + Uri.EscapeDataString(returnUrl), "Referer", "http://127.0.0.1:8088" + referrer);
			Assert.Equal("History_Example -> " + returnUrl, History(returned)[0]);
			browser.Get(Example);
			var referred = browser.Get(ProbeModule.Url + "&ReturnUrl=elsewhere", "Referer", "http://127.0.0.1:8088" + referrer);
			Assert.Equal("History_Example -> " + referrer, History(referred)[0]);
		}

		[Fact]
		public void Module_api_calls_work_inside_the_frame()
		{
			var browser = Browser.SignedIn();
			var calls = browser.Get(ProbeModule.Url + "&Case=calls");
			// In order: the ESS default URL, membership in ADMINS and USERS, the first ADMINS auth
			// name, an encoded facade URL, a sent mail with no error, a refused mail for user 999
			// with its message, and the Example control's name, URL and title.
			Assert.Equal(new[]
			{
				FrameUrl + "?IdTab=ESS&PgUrl=Ess/Example.ascx&IdFolderType=7&FolderTypeCode=EX",
				"False True",
				"admin",
				FrameUrl + "?IdTab=RCB&PgUrl=RcbCorp%2fPartnerList.ascx&Name=A+B",
				"True ",
				"False Uživatel 999 nemá e-mailovou adresu.",
				"Example Ess/Example.ascx Příklad modulu"
			}, ProbeModule.Out(calls).Skip(2));
			// Mail is written as files to /tmp/frame-mail, and the subject is checked in its
			// encoded header form.
			Assert.Contains(Directory.GetFiles("/tmp/frame-mail").Select(File.ReadAllText), m => m.Contains("To: svoboda@example.test") && m.Contains("Subject: =?utf-8?Q?Zpr=C3=A1va=20z=20r=C3=A1mce?="));
			foreach (string script in new[] { "var txt = 'alert1';", "var txt = 'delayed1';", "var txtConfirmhidConfirm = 'confirm1';" })
				Assert.Contains(script, calls.Body);

			var method = new HttpRequestMessage(HttpMethod.Post, Browser.Base + "/app/MainFrame.aspx/GetFblCount") { Content = new StringContent("{}", Encoding.UTF8, "application/json") };
			// The page method returns the FblPartnerCnt session value that the calls case set, as
			// a string in the d property.
			Assert.Equal("{\"d\":\"3\"}", browser.Http.SendAsync(method).Result.Content.ReadAsStringAsync().Result);

			var folder = browser.Get(ProbeModule.Url + "&Case=folder");
			Assert.Equal("100", ProbeModule.Out(folder)[2]);
			Assert.Contains("<span>Úvěr Novák&nbsp;</span>", folder.Body);
			// Setting IdSelFolder fills the header and the cookie, as HeaderInfoTests shows.
			Assert.StartsWith("HeaderInfo=IdSelPartner=500&IdSelFolder=100;", folder.Cookie("HeaderInfo"));
			Assert.Contains("alert('redirect1');\nwindow.location = 'x.aspx';", folder.Body);
		}

		[Fact]
		public void Module_redirects_to_partner_search_and_back_to_the_referrer()
		{
			var browser = Browser.SignedIn();
			string search = FrameUrl + "?IdTab=ESS&PgUrl=RcbCorp/PartnerSearch.ascx&SearchType=P";
			// With no partner selected, the rcb check redirects to the partner search, and the
			// next frame page alerts that a partner must be chosen first.
			Assert.Equal(search, browser.Get(ProbeModule.Url + "&Case=rcb").Location);
			Assert.Contains("var txt = 'Nejprve je třeba vybrat partnera!';", browser.Get("app/MainFrame.aspx").Body);
			Assert.Equal(search, browser.Get(ProbeModule.Url + "&Case=select").Location);

			const string referrer = "/frame/app/MainFrame.aspx?IdTab=RCB";
			var page = browser.Get(ProbeModule.Url + "&Case=referrer", "Referer", "http://127.0.0.1:8088" + referrer);
			// The GET stores the Referer, and the postback redirects to that absolute URL.
			Assert.Equal("http://127.0.0.1:8088" + referrer, browser.PostBack(ProbeModule.Url + "&Case=referrer", page).Location);
		}
	}
}
