/*
 * Reads scheduled maintenance windows from RM_MAINTENANCE, joined to RM_USER for the name of the
 * user who set each one. A successful query copies the first matching row into the public reason,
 * user, validFrom and validTo fields, so a single instance reflects whichever check ran last.
 * ShowMaintenance uses the current window to fill the Upgrade_* session entries and redirect,
 * while WillBeMaintenanced finds the next window that has not started yet.
 */
using System;
using System.Data;
using System.Web;
using cz.belletix.db;

namespace cz.belletix.isor.Frame
{
	public class MaintenanceDb
	{
		public string reason = string.Empty;
		/// <summary>
		/// Stays DBNull until a query finds a row; DBNull.ToString gives an empty string in the
		/// session entries.
		/// </summary>
		public object validFrom = Convert.DBNull;
		public object validTo = Convert.DBNull;
		public string user = string.Empty;

		public void ShowMaintenance(DBLib DB, string PgUrl)
		{
			if (this.IsInMaintenance(DB))
			{
				HttpContext.Current.Session.Add("Upgrade_Reason", reason);
				HttpContext.Current.Session.Add("Upgrade_SettedBy", user);
				HttpContext.Current.Session.Add("Upgrade_ValidFrom", validFrom.ToString());
				HttpContext.Current.Session.Add("Upgrade_ValidTo", validTo.ToString());
				// false does not end the response, so the calling page keeps running after the
				// redirect is queued.
				HttpContext.Current.Response.Redirect(PgUrl, false);
			}
		}

		private bool IsInMaintenance(DBLib DB)
		{
			// Dates come back already formatted as text such as "5.3.2024 22:00", because the fm
			// prefix drops leading zeros from day and month.
			const string SQL = @"SELECT M.REASON as Reason, U.SURNAME || ' ' || U.FIRSTNAME as UserName,TO_CHAR(VALIDFROM, 'fmDD.MM.YYYY') || ' ' || TO_CHAR(VALIDFROM, 'HH24:MI') as ValidFrom,TO_CHAR(VALIDTO, 'fmDD.MM.YYYY') || ' ' ||TO_CHAR(VALIDTO, 'HH24:MI') as ValidTo FROM RM_MAINTENANCE M JOIN RM_USER U ON(M.IDUSERSETTEDBY = U.IDUSER) WHERE @NOW BETWEEN VALIDFROM AND VALIDTO";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddDateTime("NOW", DateTime.Now);
			DataTable dt = DB.GetDataTable(SQL, pc);

			// If several windows overlap the current time, the query has no ORDER BY, so which row
			// is taken is left to the database.
			if (dt.Rows.Count > 0)
			{
				DataRow dr = dt.Rows[0];
				this.reason = dr["Reason"].ToString();
				this.user = dr["UserName"].ToString();
				this.validFrom = dr["ValidFrom"];
				this.validTo = dr["ValidTo"];
				return true;
			}

			return false;
		}

		public bool WillBeMaintenanced(DBLib DB)
		{
			// Only windows that start after now are selected, ordered by start, so the first row
			// is the nearest upcoming one.
			const string SQL = @"SELECT M.REASON as Reason, U.SURNAME || ' ' || U.FIRSTNAME as UserName,       TO_CHAR(VALIDFROM, 'fmDD.MM.YYYY') || ' ' || TO_CHAR(VALIDFROM, 'HH24:MI') as ValidFrom,		TO_CHAR(VALIDTO, 'fmDD.MM.YYYY') || ' ' ||TO_CHAR(VALIDTO, 'HH24:MI') as ValidTo  FROM RM_MAINTENANCE M JOIN RM_USER U ON (M.IDUSERSETTEDBY = U.IDUSER) WHERE @NOW < VALIDFROM ORDER BY M.VALIDFROM";
			ParameterCollection pc = new ParameterCollection(DB);
			pc.AddDateTime("NOW", DateTime.Now);
			DataTable dt = DB.GetDataTable(SQL, pc);

			if (dt.Rows.Count > 0)
			{
				DataRow dr = dt.Rows[0];
				this.reason = dr["Reason"].ToString();
				this.user = dr["UserName"].ToString();
				this.validFrom = dr["ValidFrom"];
				this.validTo = dr["ValidTo"];
				return true;
			}

			return false;
		}
	}
}
