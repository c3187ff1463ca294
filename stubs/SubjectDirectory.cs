// Stand-in for the subject directory service: answers from its own table SD_PARTNER (filled by seed.sql).
using System.Data;
using cz.belletix.db;

namespace NORSATIX.Isor.Common.Services
{
	public class SdPartner
	{
		public long IdPartner { get; set; }
		public string Name { get; set; }
		public string Surname { get; set; }
		public string FirstName1 { get; set; }
		public string IdentNumber { get; set; }
		public string IdentificationNumber { get; set; }
		public string Coconut { get; set; }
	}

	public static class SubjectDirectory
	{
		/// <summary>The directory's record of the partner, null for a partner it does not know.</summary>
		public static SdPartner GetPartnerByIdPartner(DBLib db, long idPartner, string user)
		{
			ParameterCollection pc = new ParameterCollection(db);
			pc.AddLong("ID", idPartner);
			DataTable dt = db.GetDataTable("SELECT * FROM SD_PARTNER WHERE IDPARTNER = @ID", pc);
			if (dt.Rows.Count == 0)
				return null;
			DataRow r = dt.Rows[0];
			return new SdPartner
			{
				IdPartner = idPartner, Name = r["NAME"] as string, Surname = r["SURNAME"] as string, FirstName1 = r["FIRSTNAME1"] as string,
				IdentNumber = r["IDENTNUMBER"] as string, IdentificationNumber = r["IDENTIFICATIONNUMBER"] as string, Coconut = r["COCONUT"] as string
			};
		}
	}
}
