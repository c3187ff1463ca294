/*
 * Three small objects whose ToString reads the current HTTP request each time it is called, giving
 * the request URL, the client host address or the signed-in user's display name. Global registers
 * them as log4net global properties, so each log event picks up the values of the request being
 * served on the logging thread. A missing context, request, principal or identity gives an empty
 * string.
 */
using System.Web;

namespace cz.belletix.isor.Frame.Code.Logging
{
	public class CurrentRequestUrl
	{
		public override string ToString()
		{
			HttpContext context = HttpContext.Current;
			if (context != null && context.Request != null && context.Request.Url != null)
				return context.Request.Url.ToString();
			return string.Empty;
		}
	}

	public class CurrentRequestHost
	{
		public override string ToString()
		{
			HttpContext context = HttpContext.Current;
			if (context == null)
				return string.Empty;

			if (context.Request != null)
				return context.Request.UserHostAddress;
			return string.Empty;
		}
	}

	public class CurrentRequestUser
	{
		public override string ToString()
		{
			HttpContext context = HttpContext.Current;
			if (context == null)
				return string.Empty;

			if (context.User == null)
				return string.Empty;

			// Only a GenericPrincipal whose Identity is a UserIdentity yields a name; any other
			// principal or identity type gives an empty string.
			System.Security.Principal.GenericPrincipal gen = HttpContext.Current.User as System.Security.Principal.GenericPrincipal;
			if (gen == null)
				return string.Empty;

			UserIdentity user = HttpContext.Current.User.Identity as UserIdentity;
			if (user == null)
				return string.Empty;

			return user.DisplayName;
		}
	}
}
