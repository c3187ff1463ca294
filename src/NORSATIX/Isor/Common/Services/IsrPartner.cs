/*
 * Copies a subject-directory partner onto its RM_PARTNER row, matched by IDPARTNER, and stamps the
 * editing user's short name and the current time.
 */
using System;
using cz.belletix.db;
using Utils.Interfaces;

namespace NORSATIX.Isor.Common.Services
{
	public static class IsrPartner
	{
		/// <summary>
		/// Writes the subject directory's data of the partner into RM_PARTNER where it differs (always with forceUpdate);
		/// returns the number of rows changed.
		/// </summary>
		public static int SavePartnerFromSd(DBLib db, SdPartner partner, IUserIdentity user, bool forceUpdate)
		{
			// A null partner, such as the one SubjectDirectory returns for an unknown id, changes
			// nothing and yields 0.
			if (partner == null)
				return 0;

			ParameterCollection pc = new ParameterCollection(db);
			pc.AddString("NAME", partner.Name);
			pc.AddString("SURNAME", partner.Surname);
			pc.AddString("FIRSTNAME1", partner.FirstName1);
			pc.AddString("IDENTNUMBER", partner.IdentNumber);
			pc.AddString("IDENTIFICATIONNUMBER", partner.IdentificationNumber);
			pc.AddString("COCONUT", partner.Coconut);
			pc.AddString("USR", user.ShortName);
			pc.AddDateTime("NOW", DateTime.Now);
			pc.AddLong("ID", partner.IdPartner);

			string sql = @"UPDATE RM_PARTNER SET NAME = @NAME, SURNAME = @SURNAME, FIRSTNAME1 = @FIRSTNAME1, IDENTNUMBER = @IDENTNUMBER,
				IDENTIFICATIONNUMBER = @IDENTIFICATIONNUMBER, COCONUT = @COCONUT, LASTLYEDITEDBY = @USR, LASTLYEDITEDAT = @NOW
				WHERE IDPARTNER = @ID";
			// Without forceUpdate, a row whose six values all match already is skipped, so its
			// edit stamp stays. DECODE counts two NULLs as equal where plain = would not, so a
			// NULL column left as NULL does not count as a change.
			if (!forceUpdate)
				sql += @" AND NOT (DECODE(NAME, @NAME, 1, 0) = 1 AND DECODE(SURNAME, @SURNAME, 1, 0) = 1
					AND DECODE(FIRSTNAME1, @FIRSTNAME1, 1, 0) = 1 AND DECODE(IDENTNUMBER, @IDENTNUMBER, 1, 0) = 1
					AND DECODE(IDENTIFICATIONNUMBER, @IDENTIFICATIONNUMBER, 1, 0) = 1 AND DECODE(COCONUT, @COCONUT, 1, 0) = 1)";
			return db.ExecuteNonQuery(sql, pc);
		}
	}
}
