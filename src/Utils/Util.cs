using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace cz.belletix.isor.Utils
{
	public static class Util
	{
		private const string LoggedUsersKey = "LoggedUsers";

		/// <summary>The query-string value, "" when it is missing.</summary>
		public static string GetUrlStringParameter(string name)
		{
			return HttpContext.Current.Request.QueryString[name] ?? string.Empty;
		}

		/// <summary>The text made safe inside a JavaScript '…' literal.</summary>
		public static string ConvertStringForJS(string text)
		{
			return EscapeQuotesAndLines((text ?? string.Empty).Replace("\\", "\\\\"));
		}

		private static string EscapeQuotesAndLines(string text)
		{
			return text.Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("</", "<\\/");
		}

		/// <summary>An alert shown once the page has loaded, for pages without the master; the caller doubles backslashes itself.</summary>
		public static void Alert(Page page, string text)
		{
			page.ClientScript.RegisterStartupScript(page.GetType(), "Alert", "alert('" + EscapeQuotesAndLines(text) + "');", true);
		}

		/// <summary>False for a request without a User-Agent and for Internet Explorer before version 8.</summary>
		public static bool IsSupportedBrowser()
		{
			string agent = HttpContext.Current.Request.UserAgent;
			if (string.IsNullOrEmpty(agent))
				return false;
			Match msie = Regex.Match(agent, @"MSIE (\d+)");
			return !msie.Success || int.Parse(msie.Groups[1].Value) >= 8;
		}

		public static string AppPathWithSlash()
		{
			string path = HttpContext.Current.Request.ApplicationPath;
			return path.EndsWith("/") ? path : path + "/";
		}

		public static string CutString(string text, int maxLength)
		{
			return text != null && text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}

		public static long? ConvertObjectToNullableLong(object value)
		{
			if (value == null || value == DBNull.Value || value.ToString().Length == 0)
				return null;
			return Convert.ToInt64(value);
		}

		/// <summary>Records the session in the application-wide table of signed-in sessions.</summary>
		public static void SetSessionLoggedUser(HttpApplicationState application, string sessionId, int idUser)
		{
			application.Lock();
			Hashtable users = application[LoggedUsersKey] as Hashtable ?? new Hashtable();
			users[sessionId] = idUser;
			application[LoggedUsersKey] = users;
			application.UnLock();
		}

		public static void RemoveSessionLoggedUser(HttpApplicationState application, string sessionId)
		{
			application.Lock();
			Hashtable users = application[LoggedUsersKey] as Hashtable;
			if (users != null)
				users.Remove(sessionId);
			application.UnLock();
		}

		/// <summary>Registers f_showcalendar(textBoxId, buttonId): asks for a date (d.M.yyyy) and writes it into the text box.</summary>
		public static void SetCalendar(Page page)
		{
			page.ClientScript.RegisterClientScriptBlock(typeof(Util), "Calendar",
				"function f_showcalendar(textId, buttonId) { var t = document.getElementById(textId); " +
				"var v = prompt('d.M.yyyy', t.value); if (v !== null) t.value = v; return false; }", true);
		}

		/// <summary>A table row for each part of the text.</summary>
		public static void ParseTextToTable(Table table, string text, char separator)
		{
			foreach (string part in text.Split(separator))
			{
				TableRow row = new TableRow();
				row.Cells.Add(new TableCell { Text = HttpUtility.HtmlEncode(part.Trim('\n')) });
				table.Rows.Add(row);
			}
		}
	}
}
