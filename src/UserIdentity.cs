/*
 * Forms-authentication identity built from a ticket whose UserData holds fields joined with
 * Authentication.SplitChar: user id, language code, date, time and number format ids, the
 * administrator id and, optionally, an authentication name. DisplayName queries RM_USER to add the
 * administrator's name, and ShortName shortens the ticket name. The static members give the
 * current request's identity, reading it again after WebFormLoginAut.LogInUser when needed, and
 * run helper queries on RM_USER and RM_ADMINIDENTITYCHANGE.
 */
using System;
using System.Web;
using System.Data;
using System.Web.Security;
using System.Security.Principal;
using cz.belletix.db;
using log4net;
using Utils.Interfaces;


namespace cz.belletix.isor.Frame
{
	public class UserIdentity : IIdentity, IUserIdentity
	{
		/// <summary>
		/// logger
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		private const string DEFAULT_CODE_LANGUAGE = "CZ";
		private readonly FormsAuthenticationTicket ticket;

		public string AuthName { get; set; }
		public int IdAdminUser { get; set; }
		public int IdUser { get; set; }
		public string LangCode { get; set; }
		public int IdDateFormat { get; set; }
		public int IdTimeFormat { get; set; }
		public int IdNumberFormat { get; set; }

		public UserIdentity(FormsAuthenticationTicket ticket)
		{
			this.ticket = ticket;

			// UserData must have at least six fields; fewer makes the indexing below throw, and a
			// non-numeric field makes Convert.ToInt32 throw.
			string[] data = ticket.UserData.Split(Authentication.SplitChar);
			IdUser = Convert.ToInt32(data[0]);
			LangCode = data[1];
			IdDateFormat = Convert.ToInt32(data[2]);
			IdTimeFormat = Convert.ToInt32(data[3]);
			IdNumberFormat = Convert.ToInt32(data[4]);
			IdAdminUser = Convert.ToInt32(data[5]);
			// pokud je zadaný uživatel pro přihlašování do aplikace jiný než v session (může se lišit u jednorázových reportů) = pak ho nastavit
			if (data.Length > 6)
			{
				AuthName = data[6];
			}
		}

		public string AuthenticationType
		{
			get { return "Forms"; }
		}

		public bool IsAuthenticated
		{
			get { return true; }
		}

		/// <summary>
		/// Celé jméno uživatele, zobrazuje se v pravém horním rohu
		/// </summary>
		public string DisplayName
		{
			get
			{
				// -1 means no administrator stands behind the identity, so no lookup is made.
				if (IdAdminUser == -1)
				{
					return this.Name;
				}
				DataRow dr = GetUser(Db.GetConnectionDB(), IdAdminUser);
				// e.g. Name "jnovak" with the administrator row Svoboda Petr gives "jnovak
				// (Svoboda Petr)"; an unknown administrator id falls back to plain Name.
				return dr == null ? this.Name : string.Format("{0} ({1} {2})", this.Name, dr["SurName"], dr["FirstName"]);
			}
		}

		public string Name
		{
			get { return ticket.Name; }
		}

		/// <summary>
		/// Zkrácené jméno uživatele, zobrazuje se v reportech a při registraci nových požadavků
		/// </summary>
		public string ShortName
		{
			get
			{
				// The first letter of the last word is put before the first word, e.g. "Petr
				// Svoboda" gives "SPetr"; a name without spaces is returned as it is.
				string[] names = this.Name.Split(' ');
				if (names.Length > 1)
					return names[names.Length - 1].Substring(0, 1) + names[0];
				else
					return this.Name;
			}
		}

		#region  Statické metody

		/// <summary>
		/// Aktuální identita uživatele
		/// </summary>
		public static IUserIdentity Current
		{
			get
			{
				try
				{
					// If the identity is not yet an IUserIdentity, LogInUser is called and the
					// identity is read again; any exception on the way is logged at Info level and
					// null is returned.
					object userIdentity = HttpContext.Current.User.Identity;
					if (!(userIdentity is IUserIdentity))
						WebFormLoginAut.LogInUser();

					userIdentity = HttpContext.Current.User.Identity;
					return (IUserIdentity)userIdentity;
				}
				catch (Exception ex)
				{
					log.Info(ex);
				}

				return null;
			}
		}

		#endregion
		public static DataRow GetUser(DBLib db, int idUser)
		{
			ParameterCollection pars = new ParameterCollection(db);

			pars.AddInt("IdUser", idUser);

			DataTable dtIsorUser;

			dtIsorUser = db.GetDataTable(@"SELECT U.Surname, U.FirstName,
							U.IdDateFormat, U.IdTimeFormat, U.IdNumberFormat
							FROM RM_USER U WHERE U.IdUser = @IdUser",
														pars);

			if (dtIsorUser.Rows.Count > 0)
			{
				return dtIsorUser.Rows[0];
			}

			return null;
		}

		public static void RevertUserIdentity(DBLib db, int idAdministrator, int idNewIdentity, string user)
		{
			// Ends the active identity change by setting VALIDTO one second before now, so the row
			// no longer matches "now BETWEEN VALIDFROM AND VALIDTO". The editor is prefixed to
			// LASTLYEDITEDBY and cut to 30 characters.
			const string SQL = @"UPDATE RM_ADMINIDENTITYCHANGE
							SET VALIDTO = @ValidTo,
							LASTLYEDITEDBY = SUBSTR(@AUser || '|' || LASTLYEDITEDBY, 1, 30),
							LASTLYEDITEDAT = @ANow
							WHERE IDADMINISTRATOR = @IdAdministrator
							AND IDNEWIDENTITY = @IdNewIdentity
							AND @ANow BETWEEN VALIDFROM AND VALIDTO";

			ParameterCollection pars = new ParameterCollection(db);
			DateTime now = DateTime.Now;
			pars.AddDateTime("ValidTo", now.AddSeconds(-1));
			pars.AddString("AUser", user);
			pars.AddDateTime("ANow", now);
			pars.AddInt("IdAdministrator", idAdministrator);
			pars.AddInt("IdNewIdentity", idNewIdentity);
			
			bool tr = db.BeginTransaction();

			db.ExecuteNonQuery(SQL, pars);

			// Commits only when BeginTransaction returned true; otherwise the update stays in
			// whatever transaction the caller opened.
			if (tr)
			{
				db.CommitTransaction();
			}
		}

		/// <summary>
		/// Načtení kódu jazyka uživatele z kódu jazyka. Default je CZ.
		/// </summary>
		/// <param name="db">DBLib</param>
		/// <param name="idUser">idUser</param>
		/// <returns></returns>
		public static string GetUserCodeLanguage(DBLib db, object idUser)
		{
			ParameterCollection pars = new ParameterCollection(db);
			pars.AddLong("U", idUser);
			DataTable dt = new DataTable();
			db.FillDataTable(dt, "SELECT CODELANGUAGE FROM RM_USER WHERE IDUSER = @U", pars);

			// A missing user or an empty CODELANGUAGE both fall back to "CZ".
			if (dt.Rows.Count > 0 && dt.Rows[0]["CODELANGUAGE"].ToString() != string.Empty)
			{
				return dt.Rows[0]["CODELANGUAGE"].ToString();
			}

			return DEFAULT_CODE_LANGUAGE;
		}
	}
}
