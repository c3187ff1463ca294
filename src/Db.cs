/*
 * Keeps one DBLib per HTTP request in HttpContext.Current.Items, built on first use by
 * GetConnectionDB from the "Isor" connection string, which is read once into a static field shared
 * by all requests. Each Close method disposes the instance stored under its key and removes it, so
 * a later GetConnectionDB in the same request builds a new one.
 */
using System.Configuration;
using System.Web;
using cz.belletix.db;

namespace cz.belletix.isor.Frame
{
	/// <summary>The request's database connections, each opened on first use and closed at the end of the request.</summary>
	public static class Db
	{
		private const string KeyDb = "Db.Isor";
		private static string connectionString;

		public static void InitConnectionString()
		{
			connectionString = ConfigurationManager.ConnectionStrings["Isor"].ConnectionString;
		}

		public static DBLib GetConnectionDB()
		{
			DBLib db = HttpContext.Current.Items[KeyDb] as DBLib;
			if (db == null)
			{
				if (connectionString == null)
					InitConnectionString();
				// Stored before it is returned, so every later call in this request gets the same
				// instance and any transaction it holds.
				HttpContext.Current.Items[KeyDb] = db = new DBLib(connectionString);
			}
			return db;
		}

		private static void Close(string key)
		{
			DBLib db = HttpContext.Current == null ? null : HttpContext.Current.Items[key] as DBLib;
			if (db != null)
			{
				db.Dispose();
				HttpContext.Current.Items.Remove(key);
			}
		}

		public static void CloseConnectionDB()
		{
			Close(KeyDb);
		}

		public static void CloseConnection()
		{
			Close("Db.Default");
		}

		public static void CloseConnectionRtl()
		{
			Close("Db.Rtl");
		}

		public static void CloseConnectionTS()
		{
			Close("Db.TS");
		}

		public static void CloseConnectionDWH()
		{
			Close("Db.DWH");
		}

		public static void CloseConnectionWF()
		{
			Close("Db.WF");
		}
	}
}
