/*
 * Checks the header lines the frame builds from the HeaderInfo cookie. A selected folder fills
 * both the folder and partner lines, and a selected partner fills the partner lines. The frame
 * rewrites the cookie to carry the folder's partner. Every request sets the cookie on the same
 * Browser before fetching the main frame, and rows a test adds or changes are restored in finally.
 */
using System;
using System.Net;
using Xunit;

namespace Frame.Tests
{
	/// <summary>The header's folder and partner lines from the HeaderInfo cookie, over HTTP.</summary>
	public class HeaderInfoTests
	{
		/// <summary>
		/// Adding the cookie replaces the same-named one in this browser's container, so each
		/// request carries only the given value.
		/// </summary>
		private static Response Frame(Browser browser, string headerInfo, string query = "")
		{
			browser.Cookies.Add(new Uri(Browser.Base), new Cookie("HeaderInfo", headerInfo));
			return browser.Get("app/MainFrame.aspx" + query);
		}

		private static string Line(string label, string value)
		{
			// A non-breaking space follows both label and value, so an empty value still leaves
			// one.
			return "<div><span>" + label + "&nbsp;</span><span>" + value + "&nbsp;</span></div>";
		}

		[Fact]
		public void Header_shows_the_selected_folder_and_partner()
		{
			var browser = Browser.SignedIn();

			var folder = Frame(browser, "IdSelFolder=100");
			Assert.Contains(Line("Složka:", "Úvěr Novák") + Line("Stav:", "Otevřená") + Line("Založeno:", "5.3.2024") + Line("Uzavřeno:", ""), folder.Body);
			Assert.Contains(Line("Číslo klienta:", "1-ABC") + Line("ID partnera:", "500") + Line("Typ:", "PO") +
				"<div><span>Název:&nbsp;</span><span class=\"maininfovaluespec\">Alfa&nbsp;Stavby&nbsp;s.r.o.&nbsp;</span></div>" +
				Line("IČO/RČ:", "12345678") + Line("COCONUT:", "C500") + Line("Registr smluv:", "Ano"), folder.Body);
			// The rewritten cookie names the folder's partner ahead of the folder.
			Assert.StartsWith("HeaderInfo=IdSelPartner=500&IdSelFolder=100;", folder.Cookie("HeaderInfo"));

			string corporate = Frame(browser, "IdSelFolder=101").Body;
			Assert.Contains("<div id=\"partnerinfo\"><div><span>Název:&nbsp;</span><span class=\"maininfovaluespec\">Skupina&nbsp;Gama&nbsp;holding&nbsp;</span></div>" + Line("Registr smluv:", "Ano") + "</div>", corporate);
			// Folder 102's Registr smluv line reads Ne until a limit relation row for partner 503
			// exists.
			Assert.Contains(Line("Registr smluv:", "Ne"), Frame(browser, "IdSelFolder=102").Body);
			try
			{
				Data.Execute("INSERT INTO ID_CORPLIMITPARTNERREL VALUES (3001, 503, 2, DATE'2000-01-01', DATE'2999-12-31')");
				Assert.Contains(Line("Registr smluv:", "Ano"), Frame(browser, "IdSelFolder=102").Body);
			}
			finally
			{
				Data.Execute("DELETE FROM ID_CORPLIMITPARTNERREL WHERE IDPARTNER = 503");
			}

			string merged = Frame(browser, "IdSelPartner=501").Body;
			// Partner 501 shows the inactive icon with its merge acceptance date, and no folder
			// lines.
			Assert.Contains("<img src=\"/frame/images/i_cross.gif\" alt=\"Neaktivní partner, fúze akceptována 30.6.2025\"", merged);
			Assert.Contains("<span class=\"maininfovaluespec\">Malá&nbsp;Eva&nbsp;</span>", merged);
			Assert.Contains(Line("IČO/RČ:", "8001011234") + Line("COCONUT:", "C501") + Line("Registr smluv:", "Ne"), merged);
			Assert.Contains("<div id=\"folderinfo\"></div>", merged);

			string successor = Frame(browser, "IdSelPartner=502").Body;
			Assert.Contains("<img src=\"/frame/images/i_exclamation.gif\" alt=\"Neakceptovaná fúze\"", successor);
			// The long name is cut with an ellipsis, and the full name moves into the title
			// attribute.
			Assert.Contains("<span title=\"Beta Obchodní a Výrobní Společnost Moravská a.s.\" class=\"maininfovaluespec\">Beta&nbsp;Obchodní&nbsp;a&nbsp;Výrobní&nbsp;Společnost&nbsp;Mo…&nbsp;</span>", successor);

			Assert.Contains("<div id=\"folderinfo\"><div><span>OKEČ:&nbsp;</span><span>41200&nbsp;Výstavba&nbsp;budov&nbsp;</span></div></div>", Frame(browser, "IdSelPartner=500", "?IdTab=RCB").Body);
			// An unknown folder leaves the partner area empty.
			Assert.Contains("<div id=\"partnerinfo\"></div>", Frame(browser, "IdSelFolder=999").Body);
		}

		[Fact]
		public void Subject_directory_data_update_the_partner_once()
		{
			var browser = Browser.SignedIn();
			try
			{
				const string alert = "var txt = 'Informace o partnerovi byly aktualizovány';";
				// The first display of folder 103 updates partner 502's name from the subject
				// directory and alerts. The second display does not alert, and finally restores
				// the name.
				string updated = Frame(browser, "IdSelFolder=103").Body;
				Assert.Contains(alert, updated);
				Assert.Contains("title=\"Beta Obchodní a Výrobní Společnost Moravská a.s. v likvidaci\"", updated);
				Assert.DoesNotContain(alert, Frame(browser, "IdSelFolder=103").Body);
			}
			finally
			{
				Data.Execute("UPDATE RM_PARTNER SET NAME = 'Beta Obchodní a Výrobní Společnost Moravská a.s.' WHERE IDPARTNER = 502");
			}
		}
	}
}
