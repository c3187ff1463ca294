// Stand-in for IIS's Windows sign-in (not rebuilt here): a request carrying the header
// "X-Windows-User: DOMAIN\name" gets a WindowsPrincipal of that account; without it the request stays anonymous.
using System;
using System.Security.Principal;
using System.Web;

namespace NORSATIX.Isor.Common.Services
{
	public class WindowsSignInModule : IHttpModule
	{
		public const string Header = "X-Windows-User";

		private class AccountIdentity : WindowsIdentity
		{
			private readonly string account;

			public AccountIdentity(string account) : base(IntPtr.Zero)
			{
				this.account = account;
			}

			public override string Name
			{
				get { return account; }
			}

			public override bool IsAuthenticated
			{
				get { return true; }
			}
		}

		public void Init(HttpApplication application)
		{
			application.AuthenticateRequest += (sender, e) =>
			{
				HttpContext context = ((HttpApplication)sender).Context;
				string account = context.Request.Headers[Header];
				if (!string.IsNullOrEmpty(account))
					context.User = new WindowsPrincipal(new AccountIdentity(account));
			};
		}

		public void Dispose()
		{
		}
	}
}
