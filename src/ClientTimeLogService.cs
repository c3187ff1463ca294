/*
 * HTTP handler that saves a client-reported time against a performance log id, but only when the
 * cached "LoggingPerformance" flag equals 1. It answers "NOT" when logging is off, "Y" when saving
 * returned the same id, and "N" otherwise.
 */
using System;
using System.Web;

namespace cz.belletix.isor.Frame
{
    public class ClientTimeLogService : System.Web.IHttpHandler
    {

        object mIdLog;
        object mClientTime;
        
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                context.Response.ClearContent();
                object bLogged = HttpContext.Current.Cache.Get("LoggingPerformance");
                if (bLogged == null || Convert.ToInt32(bLogged) != 1)
                {
                    context.Response.Write("NOT");
                    return;
                }

                mIdLog = HttpContext.Current.Request.Params["id"];
                mClientTime = HttpContext.Current.Request.Params["ClientTime"];

                // string DateTime.ToString() spravne zpravoduje jen s locale EN-us. (Poradi Rok, Mesic - dle nastaveni uzivatele se to muze prohodit). 
                string[] timeParts = mClientTime.ToString().Split('/');
                // ClientTime must be six '/'-separated integers in year, month, day, hour, minute,
                // second order. Malformed input throws into the empty catch, leaving the response
                // body empty.
                DateTime d = new DateTime(Convert.ToInt32(timeParts[0]),Convert.ToInt32(timeParts[1]),Convert.ToInt32(timeParts[2]), 
                                            Convert.ToInt32(timeParts[3]), Convert.ToInt32(timeParts[4]), Convert.ToInt32(timeParts[5]));

                long id = PerformanceLog.SaveClientResponse(Db.GetConnectionDB(), Convert.ToInt64(mIdLog), d);
                context.Response.Write(id == Convert.ToInt64(mIdLog) ? "Y" : "N");
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Instances keep per-request values in fields, so they are not shared between requests.
        /// </summary>
        public bool IsReusable
        {
            get { return false; }
        }
    }
}
