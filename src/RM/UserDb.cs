/*
 * Reads RM_USER rows into UserDb objects that cannot be changed after loading, and answers
 * group-membership questions over RM_USERINGROUP joined to RM_USERGROUP by group code. Both user
 * lookups go through Find, which appends its own condition on parameter @N to a fixed column list
 * and compares case-insensitively. The group queries use the request's shared Db connection and
 * count only memberships whose validity range contains the database's current date.
 */
using System;
using System.Data;
using cz.belletix.db;
using cz.belletix.isor.Frame;
using Utils.Interfaces;

namespace cz.belletix.isor.RM
{
	/// <summary>A row of RM_USER and the user-group queries.</summary>
	public class UserDb
	{
		/// <summary>
		/// Ends in WHERE so that Find can append its condition directly after it.
		/// </summary>
		private const string SelectUser = @"SELECT IDUSER, SURNAME, FIRSTNAME, PASSWORD, AUTHBYPASSWORD, AUTHAUTOMATIC, LANGCODE,
			IDDATEFORMAT, IDTIMEFORMAT, IDNUMBERFORMAT FROM RM_USER WHERE ";

		private const string GroupJoin = " FROM RM_USERINGROUP UIG JOIN RM_USERGROUP G ON G.IDUSERGROUP = UIG.IDUSERGROUP";
		/// <summary>
		/// BETWEEN includes both bounds, so a membership counts on its VALIDFROM and VALIDTO
		/// instants as well.
		/// </summary>
		private const string GroupWhere = " WHERE G.CODE = @G AND SYSDATE BETWEEN UIG.VALIDFROM AND UIG.VALIDTO";

		public int IdUser { get; private set; }
		public string SurName { get; private set; }
		public string FirstName { get; private set; }
		public string Password { get; private set; }
		public bool AuthByPassword { get; private set; }
		public bool AuthAutomatic { get; private set; }
		public string LangCode { get; private set; }
		public int IdDateFormat { get; private set; }
		public int IdTimeFormat { get; private set; }
		public int IdNumberFormat { get; private set; }

		/// <summary>The user whose sign-in name is the given one, case ignored.</summary>
		public static bool GetUserFromName(DBLib db, string name, out UserDb user)
		{
			user = Find(db, "UPPER(AUTHNAME) = UPPER(@N)", name);
			return user != null;
		}

		/// <summary>The user with the user directory's employee id, null when there is none.</summary>
		public static UserDb GetUserByWsId(DBLib db, string employeeId)
		{
			return Find(db, "UPPER(EMPLOYEEID) = UPPER(@N)", employeeId);
		}

		private static UserDb Find(DBLib db, string condition, string value)
		{
			ParameterCollection pc = new ParameterCollection(db);
			pc.AddString("N", value);
			DataTable dt = db.GetDataTable(SelectUser + condition, pc);
			// Only the first row is used; without an ORDER BY, which user comes back when several
			// match is up to the database.
			if (dt.Rows.Count == 0)
				return null;
			DataRow r = dt.Rows[0];
			return new UserDb
			{
				IdUser = Convert.ToInt32(r["IDUSER"]),
				SurName = r["SURNAME"].ToString(),
				FirstName = r["FIRSTNAME"].ToString(),
				Password = r["PASSWORD"].ToString(),
				AuthByPassword = r["AUTHBYPASSWORD"].ToString() == "Y",
				AuthAutomatic = r["AUTHAUTOMATIC"].ToString() == "Y",
				LangCode = r["LANGCODE"].ToString(),
				IdDateFormat = Convert.ToInt32(r["IDDATEFORMAT"]),
				IdTimeFormat = Convert.ToInt32(r["IDTIMEFORMAT"]),
				IdNumberFormat = Convert.ToInt32(r["IDNUMBERFORMAT"])
			};
		}

		public static bool IsCurrentInGroup(IUserIdentity user, string groupCode)
		{
			DBLib db = Db.GetConnectionDB();
			ParameterCollection pc = new ParameterCollection(db);
			pc.AddString("G", groupCode);
			pc.AddInt("U", user.IdUser);
			// COUNT(1) is 0 when no valid membership exists; any count above zero, including one
			// from duplicate membership rows, means the user is in the group.
			return db.GetLongResult("SELECT COUNT(1)" + GroupJoin + GroupWhere + " AND UIG.IDUSER = @U", pc) > 0;
		}

		/// <summary>The group's current members (IDUSER, AUTHNAME, SURNAME, FIRSTNAME, EMAIL), by surname.</summary>
		public static DataSet GetUsersForUserGroup(IUserIdentity user, string groupCode)
		{
			DBLib db = Db.GetConnectionDB();
			ParameterCollection pc = new ParameterCollection(db);
			pc.AddString("G", groupCode);
			DataSet ds = new DataSet();
			// The join has no DISTINCT, so a user with two valid membership rows in the group
			// appears twice.
			ds.Tables.Add(db.GetDataTable("SELECT U.IDUSER, U.AUTHNAME, U.SURNAME, U.FIRSTNAME, U.EMAIL" + GroupJoin + " JOIN RM_USER U ON U.IDUSER = UIG.IDUSER" + GroupWhere + " ORDER BY U.SURNAME", pc));
			return ds;
		}
	}
}
