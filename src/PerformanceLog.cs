/*
 * Records per-request timing in the RM_LOGPERFORMANCE table. SaveRequest takes a new id from a
 * sequence, inserts the row and returns the id. The other Save methods then update that same row
 * by id with the redirect target, the server and client response times and an extra code.
 * SaveExtraCode reads the id from the session key "Session_IdLogPerformance", so it only works
 * once that id has been stored there. The Logging switch comes from an app setting and is kept in
 * the ASP.NET cache.
 */
namespace cz.belletix.isor.Frame
{
	using cz.belletix.db;
	using System;
	using System.Configuration;
  using System.Reflection;
  using log4net;
  using System.Web;

	public class PerformanceLog
	{
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public static bool Logging
    {
      get
      {
        // The cached value has an absolute expiry of 20 minutes, so a change to the setting shows
        // up only after the entry expires.
        object log = HttpContext.Current.Cache.Get("LoggingPerformance");
        if (log == null)
        {
          log = ConfigurationManager.AppSettings["LoggingPerformance"];

          // A missing or empty setting becomes "0" and is cached as well, so the config is not
          // reread on every call.
          if (log == null || log.ToString() == String.Empty)
            log = "0";

          HttpContext.Current.Cache.Add("LoggingPerformance", log, null, DateTime.Now.AddMinutes(20),
            System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Normal, null);
        }

        // Only the value 1 turns logging on. A setting that is not an integer makes
        // Convert.ToInt32 throw.
        return Convert.ToInt32(log) == 1;
      }
    }

    public static long SaveRequest(cz.belletix.db.DBLib aDb, String aIP, DateTime aClientSubmit, String aURL, String aForm, 
      String aAction, DateTime aServerAccess, String aUser, long aIdUser)
		{
      // The id is taken from the sequence before the insert so it can be returned for the later
      // updates to the same row.
      String sql = @"SELECT RM_LOGPERFORMANCE_SEQ.NextVal FROM DUAL";
      long id = aDb.GetLongResult(sql, null);

      // URL_TO and FORM_TO reuse the @URL and @FRM parameters, so a request without a redirect
      // still has a target; SaveRedirect overwrites them.
      sql =           @"INSERT INTO RM_LOGPERFORMANCE (IDLOG, IP, URL, FORM, URL_TO, FORM_TO, ACTION, CLIENTREQUEST, " +
      @"SERVERREQUEST, USERNAME, IDUSER) VALUES (@ID, @IP, @URL, @FRM, @URL, @FRM, @ACT, @CR, @SR, @U, @IDU)";

      ParameterCollection pc = new ParameterCollection(aDb);
      pc.AddLong("ID", id);
      pc.AddString("IP", aIP);
      // The URL goes through Util.CutString with a limit of 1000, as in SaveRedirect.
      pc.AddString("URL", isor.Utils.Util.CutString(aURL, 1000));
      pc.AddString("FRM", aForm);
      pc.AddString("ACT", aAction);
      pc.AddDateTime("CR", aClientSubmit);
      pc.AddDateTime("SR", aServerAccess);
      pc.AddString("U", aUser);
      pc.AddLong("IDU", aIdUser);

      aDb.ExecuteNonQuery(sql, pc);

      return id;
		}

    public static void SaveRedirect(cz.belletix.db.DBLib aDb, long aIdLog, String aURL, String aForm)
    {
      String sql = @"UPDATE RM_LOGPERFORMANCE SET URL_TO = @URL, FORM_TO = @FRM WHERE IDLOG = @ID";

      ParameterCollection pc = new ParameterCollection(aDb);
      pc.AddLong("ID", aIdLog);
      pc.AddString("URL", isor.Utils.Util.CutString(aURL, 1000));
      pc.AddString("FRM", aForm);

      aDb.ExecuteNonQuery(sql, pc);
    }

    public static void SaveServerResponse(cz.belletix.db.DBLib aDb, long aIdLog, DateTime aTime)
    {
      String sql = @"UPDATE RM_LOGPERFORMANCE SET SERVERRESPONSE = @SR WHERE IDLOG = @ID";

      ParameterCollection pc = new ParameterCollection(aDb);
      pc.AddLong("ID", aIdLog);
      pc.AddDateTime("SR", aTime);

      aDb.ExecuteNonQuery(sql, pc);
    }

    /// <summary>
    /// Returns the id on success and -1 on any exception; the exception is swallowed without
    /// logging, unlike in SaveExtraCode.
    /// </summary>
    public static long SaveClientResponse(cz.belletix.db.DBLib aDb, long aIdLog, DateTime aTime)
    {
      try
      {
        String sql = @"UPDATE RM_LOGPERFORMANCE SET CLIENTRESPONSE = @CR WHERE IDLOG = @ID";

        ParameterCollection pc = new ParameterCollection(aDb);
        pc.AddLong("ID", aIdLog);
        pc.AddDateTime("CR", aTime);

        aDb.ExecuteNonQuery(sql, pc);

        return aIdLog;
      }
      catch (Exception)
      {
        return -1;
      }
    }

    public static void SaveExtraCode(cz.belletix.db.DBLib aDb, String aCode)
    {
      try
      {
        // The unboxing cast throws if the session key is missing or holds something other than a
        // long; the catch below logs it and no code is saved.
        long id = (long)HttpContext.Current.Session["Session_IdLogPerformance"];

        String sql = @"UPDATE RM_LOGPERFORMANCE SET EXTRACODE = @C WHERE IDLOG = @ID";

        ParameterCollection pc = new ParameterCollection(aDb);
        pc.AddLong("ID", id);
        pc.AddString("C", aCode);

        aDb.ExecuteNonQuery(sql, pc);
      }
      catch (Exception e)
      {
        log.Error(e);
      }
    }
	}
}
