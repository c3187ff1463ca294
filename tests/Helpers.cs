using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml.Linq;
using cz.belletix.db;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Frame.Tests
{
	public class Response
	{
		public HttpStatusCode Status;
		public string Location;
		public string Body;
		public HttpResponseMessage Message;

		public string Cookie(string name)
		{
			IEnumerable<string> values;
			if (!Message.Headers.TryGetValues("Set-Cookie", out values))
				return null;
			foreach (string v in values)
				if (v.StartsWith(name + "="))
					return v;
			return null;
		}
	}

	/// <summary>A browser-like client of the started frame: cookies kept, redirects not followed.</summary>
	public class Browser
	{
		public static readonly string Base = Environment.GetEnvironmentVariable("FRAME_URL") ?? "http://127.0.0.1:8088/frame";
		public readonly CookieContainer Cookies = new CookieContainer();
		public readonly HttpClient Http;

		public Browser(string userAgent = "Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0")
		{
			Http = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
			Http.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", userAgent);
		}

		public Response Send(string path, Dictionary<string, string> form = null, params string[] headers)
		{
			Uri uri = new Uri(new Uri(Base + "/"), path.StartsWith("/frame/") ? path : path.TrimStart('/'));
			HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (form != null)
				request.Content = new FormUrlEncodedContent(form);
			for (int i = 0; i < headers.Length; i += 2)
				request.Headers.TryAddWithoutValidation(headers[i], headers[i + 1]);
			HttpResponseMessage message = Http.SendAsync(request).Result;
			return new Response
			{
				Status = message.StatusCode,
				Location = message.Headers.Location == null ? null : message.Headers.Location.ToString(),
				Body = message.Content.ReadAsStringAsync().Result,
				Message = message
			};
		}

		public Response Get(string path, params string[] headers)
		{
			return Send(path, null, headers);
		}

		/// <summary>Posts the page's form back: its hidden fields plus the given values.</summary>
		public Response PostBack(string path, Response page, params string[] values)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(page.Body, "<input[^>]*type=\"hidden\"[^>]*>"))
			{
				Match name = Regex.Match(m.Value, "name=\"([^\"]+)\""), value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
				if (name.Success)
					form[name.Groups[1].Value] = HttpUtility.HtmlDecode(value.Groups[1].Value);
			}
			for (int i = 0; i < values.Length; i += 2)
				form[values[i]] = values[i + 1];
			return Send(path, form);
		}

		/// <summary>A browser signed in by password.</summary>
		public static Browser SignedIn(string user = "novak", string password = "heslo1")
		{
			var browser = new Browser();
			Assert.Equal(HttpStatusCode.Found, browser.SignIn(user, password).Status);
			return browser;
		}

		/// <summary>
		/// Gets the ticket cookie that the given expression makes. Mono's tickets are bound to the application
		/// instance, so the ticket is made by a page of the started frame, written for this request.
		/// </summary>
		public Response GetTicket(string cookie)
		{
			string page = Path.Combine(Data.WebRoot, "pub", "TestTicket.aspx");
			File.WriteAllText(page, "<%@ Page Language=\"C#\" %><% Response.Cookies.Add(" + cookie + "); %>");
			try
			{
				return Get("pub/TestTicket.aspx");
			}
			finally
			{
				File.Delete(page);
			}
		}

		public Response SignIn(string user, string password, string query = "")
		{
			string path = "pub/WebFormLogin2.aspx" + query;
			return PostBack(path, Get(path), "EditUserName", user, "EditPassword", password, "ButtonLogin.x", "1", "ButtonLogin.y", "1");
		}
	}

	/// <summary>The seeded stand-in database, and an HttpContext like the frame's for in-process calls.</summary>
	public static class Data
	{
		public static readonly string WebRoot = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../src/"));
		private static readonly string connectionString;

		/// <summary>
		/// Joins the program as the web application /frame on src/ with its Web.config's connection string
		/// (Mono reads no Web.config outside a web server).
		/// </summary>
		static Data()
		{
			AppDomain.CurrentDomain.SetData(".appVPath", "/frame");
			AppDomain.CurrentDomain.SetData(".appPath", WebRoot);
			XElement config = XElement.Load(WebRoot + "Web.config");
			connectionString = (string)config.Descendants("add").First(e => (string)e.Attribute("name") == "Isor").Attribute("connectionString");
			ConfigurationManager.ConnectionStrings.Add(new ConnectionStringSettings("Isor", connectionString));
			cz.belletix.isor.Frame.Db.InitConnectionString();

		}

		/// <summary>The frame's Web.config; the frame restarts when it is written.</summary>
		public static string Config
		{
			get { return File.ReadAllText(WebRoot + "Web.config"); }
			set
			{
				File.WriteAllText(WebRoot + "Web.config", value);
				System.Threading.Thread.Sleep(3000);
			}
		}

		public static DBLib Open()
		{
			return new DBLib(connectionString);
		}

		public static void Execute(string sql, params object[] values)
		{
			using (DBLib db = Open())
			{
				ParameterCollection pars = new ParameterCollection(db);
				for (int i = 0; i < values.Length; i++)
					pars.AddString("P" + i, Convert.ToString(values[i]));
				db.ExecuteNonQuery(sql, pars);
			}
		}

		public static HttpContext Request(string query = "")
		{
			return HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/frame/app/MainFrame.aspx", query), new HttpResponse(new StringWriter()));
		}
	}
}
