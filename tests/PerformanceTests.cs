/*
 * Checks performance logging over HTTP. The test switches the LoggingPerformance setting on,
 * requests frame pages through a signed-in browser, reads each page's log id from a text field and
 * loads the matching RM_LOGPERFORMANCE row. The finally block switches logging off again, even
 * when an assertion fails.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using cz.belletix.db;
using Xunit;

namespace Frame.Tests
{
	/// <summary>Performance logging of frame requests and ClientTimeLogService, over HTTP.</summary>
	public class PerformanceTests : IClassFixture<ProbeModule>
	{
		/// <summary>Sets the appSetting LoggingPerformance in Web.config; the frame restarts on the change.</summary>
		private static void SetLogging(string value)
		{
			// Only the single digit after the value attribute is replaced. "${1}" is used instead
			// of "$1" so that a digit value such as "1" does not form "$11", which would mean
			// group 11.
			Data.Config = Regex.Replace(Data.Config, "(key=\"LoggingPerformance\" value=\")\\d", "${1}" + value);
		}

		private static DataRow Row(string id)
		{
			using (DBLib db = Data.Open())
			{
				var pars = new ParameterCollection(db);
				pars.AddString("ID", id);
				DataTable rows = db.GetDataTable("SELECT * FROM RM_LOGPERFORMANCE WHERE IDLOG = @ID", pars);
				return rows.Rows.Count > 0 ? rows.Rows[0] : null;
			}
		}

		private static string LogId(Response page)
		{
			return Regex.Match(page.Body, "type=\"text\" value=\"(\\d+)\" name=\"ctl00\\$Performance_IdLog\"").Groups[1].Value;
		}

		[Fact]
		public void Frame_requests_and_client_times_are_logged_when_switched_on()
		{
			var browser = Browser.SignedIn();
			Assert.Equal("", LogId(browser.Get("app/MainFrame.aspx")));
			Assert.Equal("NOT", browser.Get("ClientTimeLogService.ashx?id=1&ClientTime=2026/1/2/3/4/5").Body);
			try
			{
				SetLogging("1");
				const string path = "app/MainFrame.aspx?IdTab=ESS&PgUrl=Ess/Missing.ascx";
				var view = browser.Get(path);
				DataRow row = Row(LogId(view));
				// The plain GET sends no client time, so CLIENTREQUEST is expected to hold
				// DateTime.MinValue.
				Assert.Equal(new object[] { "127.0.0.1", Browser.Base + "/" + path, "Ess/Missing.ascx", "Redirect", DateTime.MinValue, "JNovák", 1m },
					new[] { row["IP"], row["URL"], row["FORM"], row["ACTION"], row["CLIENTREQUEST"], row["USERNAME"], row["IDUSER"] });
				Assert.InRange((DateTime)row["SERVERRESPONSE"], (DateTime)row["SERVERREQUEST"], DateTime.Now);

				// The postback sends the client time and the sender id, and ACTION is expected to
				// name that sender.
				var postBack = browser.PostBack(path, view, "ctl00$Performance_ClientTime", "2026/12/13/8/9/10", "ctl00$Performance_SubmitSender", "ctl00_c_Save");
				string id = LogId(postBack);
				row = Row(id);
				Assert.Equal(new object[] { "PostBack from ctl00_c_Save", new DateTime(2026, 12, 13, 8, 9, 10) }, new[] { row["ACTION"], row["CLIENTREQUEST"] });

				Assert.Equal("Y", browser.Get("ClientTimeLogService.ashx?id=" + id + "&ClientTime=2026/12/13/8/9/11").Body);
				Assert.Equal(new DateTime(2026, 12, 13, 8, 9, 11), Row(id)["CLIENTRESPONSE"]);
				Assert.Equal("X1", Row(LogId(browser.Get(ProbeModule.Url + "&Case=extra")))["EXTRACODE"]);
				// The service still answers "Y" for an unknown id, but it creates no row.
				Assert.Equal("Y", browser.Get("ClientTimeLogService.ashx?id=999999&ClientTime=2026/12/13/8/9/11").Body);
				Assert.Null(Row("999999"));
			}
			finally
			{
				SetLogging("0");
			}
		}
	}
}
