using System;
using System.Configuration;
using System.Net.Configuration;
using System.Net.Mail;
using cz.belletix.db;

namespace cz.belletix.isor.Utils
{
	public static class Mail
	{
		/// <summary>
		/// Sends the mail to the user's address in RM_USER through Web.config's mailSettings (its delivery method set here too,
		/// as Mono's SmtpClient does not take it); false with the exception on failure.
		/// </summary>
		public static bool SendEmail(DBLib db, string subject, string message, long userId, out Exception exception)
		{
			exception = null;
			try
			{
				ParameterCollection pc = new ParameterCollection(db);
				pc.AddLong("ID", userId);
				string address = db.GetResult("SELECT EMAIL FROM RM_USER WHERE IDUSER = @ID", pc);
				if (address.Length == 0)
					throw new ArgumentException("Uživatel " + userId + " nemá e-mailovou adresu.");

				SmtpSection smtp = (SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp");
				using (SmtpClient client = new SmtpClient { DeliveryMethod = smtp.DeliveryMethod, PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation })
				using (MailMessage mail = new MailMessage(smtp.From, address, subject, message))
					client.Send(mail);
				return true;
			}
			catch (Exception ex)
			{
				exception = ex;
				return false;
			}
		}
	}
}
