/*
 * Calls the data layer directly against the seeded database: password authentication, the forms
 * ticket and the identity read from it, menus and tabs per user, upcoming maintenance, and the
 * ReturnUrl check at sign-in. Data.Request sets HttpContext.Current before calls that read the
 * request. Tests that add maintenance rows delete them in finally, so later tests see an empty
 * table.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using cz.belletix.isor.Frame;
using Xunit;

namespace Frame.Tests
{
	/// <summary>The first commit's data layer against the seeded stand-in database, in-process.</summary>
	public class DatabaseTests
	{
		/// <summary>
		/// The password comparison is case-sensitive. For the user denied password sign-in, a wrong
		/// password is still reported as Failed, not AuthTypeDenied.
		/// </summary>
		[Theory]
		[InlineData("novak", "heslo1", AuthResult.Ok)]
		[InlineData("nikdo", "heslo1", AuthResult.UserNotFound)]
		[InlineData("novak", "HESLO1", AuthResult.Failed)]
		[InlineData("dvorak", "heslo3", AuthResult.AuthTypeDenied)]
		[InlineData("dvorak", "spatne", AuthResult.Failed)]
		public void AuthByPassword_answers_for_the_seeded_users(string user, string password, AuthResult expected)
		{
			using (var db = Data.Open())
			{
				HttpCookie ticket;
				Assert.Equal(expected, Authentication.AuthByPassword(db, user, password, "CZA\\" + user, out ticket));
				// A ticket cookie is produced only on Ok.
				Assert.Equal(expected == AuthResult.Ok, ticket != null);
			}
		}

		[Fact]
		public void Ticket_round_trip_gives_the_user_identity()
		{
			Data.Request();
			// The arguments come back on the identity in this order: user id, language, date, time
			// and number format ids, admin user id, and auth name.
			HttpCookie cookie = Authentication.CreateAuthenticationTicket(2, "Svoboda Petr", "cs-CZ", 1, 2, 3, 4, "CZA\\svoboda");
			var user = new UserIdentity(FormsAuthentication.Decrypt(cookie.Value));

			Assert.Equal(FormsAuthentication.FormsCookieName, cookie.Name);
			Assert.Equal(new object[] { 2, "cs-CZ", 1, 2, 3, 4, "CZA\\svoboda" },
				new object[] { user.IdUser, user.LangCode, user.IdDateFormat, user.IdTimeFormat, user.IdNumberFormat, user.IdAdminUser, user.AuthName });
			// ShortName is the initial of the name's second word followed by its first word.
			// DisplayName appends, in brackets, the name of the user given as admin user id 4.
			Assert.Equal("PSvoboda", user.ShortName);
			Assert.Equal("Svoboda Petr (Správce Adam)", user.DisplayName);
		}

		[Fact]
		public void Menu_lists_submenus_with_their_items_and_subitems_in_order()
		{
			Data.Request();
			var menu = UserRightsDb.GetUserMenuItems(1, "ess");

			Assert.Equal(new[] { "Osobní", "Ostatní" }, menu.Select(m => m.Name));
			Assert.Equal(new[] { "Příklad", "Nastavení" }, menu[0].Children.Select(m => m.Name));
			var settings = menu[0].Children[1];
			Assert.True(settings.IsSubSubMenu);
			Assert.Equal(new[] { "Chybějící", "Jiná" }, settings.Children.Select(m => m.Name));
			Assert.Equal(new[] { "Ess/Other.ascx", "Mode=1" }, new[] { settings.Children[1].PageUrl, settings.Children[1].UrlPars });
			// A submenu has no page URL of its own, and a subsystem without items yields an empty
			// list.
			Assert.Equal("", menu[0].PageUrl);
			Assert.Empty(UserRightsDb.GetUserMenuItems(1, "ADMIN"));
		}

		[Fact]
		public void Tabs_are_the_subsystems_with_a_menu_item_the_user_may_use()
		{
			using (var db = Data.Open())
			{
				Data.Request();
				Assert.Equal(new[] { "ESS", "RCB", "ESSK", "MS" }, UserRightsDb.GetUserTabs(db, 1).Rows.Cast<System.Data.DataRow>().Select(r => r["IdTab"]));
				// User 4 gets a fifth row, ADMIN.
				Assert.Equal("ADMIN", UserRightsDb.GetUserTabs(db, 4).Rows[4]["IdTab"]);
			}
		}

		[Fact]
		public void Maintenance_to_come_is_read_with_its_reason_times_and_author()
		{
			using (var db = Data.Open())
			{
				Assert.False(new MaintenanceDb().WillBeMaintenanced(db));
				try
				{
					// The row lies far in the future, so it counts as maintenance to come. Its
					// times come back as day.month.year hour:minute, and its author id 4 comes
					// back as that user's name.
					Data.Execute("INSERT INTO RM_MAINTENANCE VALUES ('Záloha', 4, TIMESTAMP'2999-01-05 08:00:00', TIMESTAMP'2999-01-05 10:30:00')");
					var maintenance = new MaintenanceDb();
					Assert.True(maintenance.WillBeMaintenanced(db));
					Assert.Equal(new object[] { "Záloha", "5.1.2999 08:00", "5.1.2999 10:30", "Správce Adam" },
						new[] { maintenance.reason, maintenance.validFrom, maintenance.validTo, maintenance.user });
				}
				finally
				{
					Data.Execute("DELETE FROM RM_MAINTENANCE");
				}
			}
		}

		/// <summary>
		/// Only the local ReturnUrl is kept. Absolute, scheme-relative, backslash and space-led
		/// values all fall back to the default URL.
		/// </summary>
		[Theory]
		[InlineData("/frame/app/MainFrame.aspx?IdTab=RCB", "/frame/app/MainFrame.aspx?IdTab=RCB")]
		[InlineData("http://evil.example/", "/frame/app/MainFrame.aspx")]
		[InlineData("//evil.example/", "/frame/app/MainFrame.aspx")]
		[InlineData("/\\evil.example/", "/frame/app/MainFrame.aspx")]
		[InlineData(" /frame/", "/frame/app/MainFrame.aspx")]
		public void Sign_in_returns_only_to_a_local_ReturnUrl(string returnUrl, string expected)
		{
			HttpContext ctx = Data.Request("ReturnUrl=" + HttpUtility.UrlEncode(returnUrl));
			Authentication.RedirectFromLoginPage(ctx, "/frame/app/MainFrame.aspx");
			Assert.Equal(expected, ctx.Response.RedirectLocation);
		}
	}
}
