/*
 * Tests Windows sign-in and the end of an impersonation over HTTP. The Windows account travels
 * with each request as the Account name and a value. A fresh Browser is used for each case, so no
 * cookie from an earlier case leaks into a later one.
 */
using System;
using System.Data;
using Xunit;

namespace Frame.Tests
{
	/// <summary>Automatic sign-in of a Windows user and the end of an administrator's impersonation, over HTTP.</summary>
	public class SignInTests
	{
		private const string Account = "X-Windows-User";

		[Fact]
		public void Windows_user_signs_in_automatically()
		{
			var signedIn = new Browser().Get("pub/WebFormLoginAut.aspx", Account, "CZA\\svoboda");
			// A known account is redirected to the main frame and receives the .ISORAUTH cookie.
			Assert.Equal("/frame/app/MainFrame.aspx", signedIn.Location);
			Assert.NotNull(signedIn.Cookie(".ISORAUTH"));

			var unknown = new Browser().Get("pub/WebFormLoginAut.aspx", Account, "CZA\\nikdo");
			Assert.Contains("alert('V systému není uživatel s automatickým přihlášením pro účet CZA\\\\nikdo');", unknown.Body);
			Assert.Null(unknown.Cookie(".ISORAUTH"));
			// A request with no account gets a different alert than an unknown account does.
			Assert.Contains("alert('Nepodařilo se zjistit vaši síťovou identitu.');", new Browser().Get("pub/WebFormLoginAut.aspx").Body);
			Assert.Null(new Browser().Get("pub/WebFormLoginAut.aspx", Account, "CZA\\novak").Cookie(".ISORAUTH"));

			var frame = new Browser();
			var page = frame.Get("app/MainFrame.aspx", Account, "CZA\\svoboda");
			Assert.Contains("href=\"Logout.aspx\">Svoboda Petr</a>", page.Body);
			Assert.NotNull(page.Cookie(".ISORAUTH"));
			Assert.Contains("Svoboda Petr", frame.Get("app/MainFrame.aspx").Body);
		}

		/// <summary>What the module that starts impersonation does: administrator 4 acts as user 1.</summary>
		private static void StartImpersonation(Browser browser)
		{
			Assert.NotNull(browser.GetTicket("cz.belletix.isor.Frame.Authentication.CreateAuthenticationTicket(1, \"Novák Jan\", \"cs-CZ\", 1, 1, 1, 4, \"CZA\\\\admin\")").Cookie(".ISORAUTH"));
		}

		[Fact]
		public void Sign_out_of_an_impersonation_returns_to_the_administrator()
		{
			try
			{
				Data.Execute("INSERT INTO RM_ADMINIDENTITYCHANGE VALUES (4, 1, SYSDATE - INTERVAL 1 HOUR, TIMESTAMP'2999-12-31 00:00:00', 'AAdmin', SYSDATE)");
				var browser = new Browser();
				browser.SignIn("admin", "admin1");
				StartImpersonation(browser);
				Assert.Contains("Novák Jan (Správce Adam)", browser.Get("app/MainFrame.aspx").Body);

				var response = browser.Get("app/Logout.aspx");
				// Signing out during an impersonation redirects back to the frame instead of
				// ending the session.
				Assert.Equal("/frame/app/MainFrame.aspx", response.Location);
				Assert.Contains("href=\"Logout.aspx\">Správce Adam</a>", browser.Get("app/MainFrame.aspx").Body);
				using (var db = Data.Open())
				{
					DataRow row = db.GetDataTable("SELECT VALIDTO, LASTLYEDITEDBY FROM RM_ADMINIDENTITYCHANGE", null).Rows[0];
					Assert.Equal("JNovák|AAdmin", row["LASTLYEDITEDBY"]);
					// VALIDTO set within the last two minutes shows the impersonation record was
					// closed by the sign-out.
					Assert.InRange((DateTime)row["VALIDTO"], DateTime.Now.AddMinutes(-2), DateTime.Now);
				}
			}
			finally
			{
				// Deletes every row so the inserted record does not outlive the test.
				Data.Execute("DELETE FROM RM_ADMINIDENTITYCHANGE");
			}
		}
	}
}
