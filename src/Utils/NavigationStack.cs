using System;
using System.Collections.Generic;
using System.Web;
using cz.belletix.isor.Frame;

namespace cz.belletix.isor.Utils
{
	/// <summary>The session's stack of module URLs that a page returns along.</summary>
	[Serializable]
	public class NavigationStack
	{
		private const string SessionKey = "NavigationStack";
		private readonly List<AppUrlParameters> stack = new List<AppUrlParameters>();

		public static NavigationStack GetNS()
		{
			NavigationStack ns = HttpContext.Current.Session[SessionKey] as NavigationStack;
			if (ns == null)
				HttpContext.Current.Session[SessionKey] = ns = new NavigationStack();
			return ns;
		}

		public bool IsEmpty
		{
			get { return stack.Count == 0; }
		}

		private AppUrlParameters Top
		{
			get { return stack[stack.Count - 1]; }
		}

		public void Clear()
		{
			stack.Clear();
		}

		private void PushOrSetTop(AppUrlParameters pars, bool sameTop)
		{
			if (sameTop)
				stack[stack.Count - 1] = pars;
			else
				stack.Add(pars);
		}

		/// <summary>Replaces the top entry when it is the same page, else pushes.</summary>
		public void PushOrSetTopUrl(AppUrlParameters pars)
		{
			PushOrSetTop(pars, !IsEmpty && Top.PgUrl == pars.PgUrl);
		}

		/// <summary>Replaces the top entry only when it is the same page with the same parameters, else pushes.</summary>
		public void PushOrSetTopUrlWithParams(AppUrlParameters pars)
		{
			PushOrSetTop(pars, !IsEmpty && Top.GetUrlParamString() == pars.GetUrlParamString());
		}

		public string GetTopPgUrl()
		{
			return Top.PgUrl;
		}

		public string GetTopFullUrl()
		{
			return MainFrame.PgUrl + "?" + Top.GetUrlParamString();
		}
	}
}
