using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;

namespace NORSATIX.Isor.Web.UI.Controls
{
	/// <summary>
	/// Base for application user controls. PageName, PageTitle and PageUrl derive from the
	/// control's class name, and PageLoad records the page in history and pushes it onto the
	/// NavigationStack. The partner helpers redirect the main frame to the partner search.
	/// </summary>
	public abstract class IsorAppUserControl : IsorUserControl
	{
		public abstract string Subsystem { get; }

		protected abstract AppUrlParameters GetCurrentReturnUrl();

		public string PageName
		{
			// ASP.NET compiles each .ascx into a subclass of its code-behind class, so BaseType
			// yields the code-behind name, e.g. PartnerSearch.
			get { return this.GetType().BaseType.Name; }
		}

		public string PageTitle
		{
			get { return GetResourceString(PageName + "_PageTitle"); }
		}

		public string PageUrl
		{
			// e.g. Subsystem "RcbCorp" and PageName "PartnerSearch" give
			// "RcbCorp/PartnerSearch.ascx".
			get { return Subsystem + "/" + PageName + ".ascx"; }
		}

		protected void PageLoad()
		{
			PageLoad(false);
		}

		protected void PageLoad(bool CanBeSubpageOfPage)
		{
			// History is set on every load, postbacks included, while the navigation stack below
			// changes only on the first load.
			SetHistoryExtra("History_" + PageName);
			SetHistory("History_" + PageName, mMainFrame.GetParams().PgUrl);
			if (!this.Page.IsPostBack)
			{
				if (CanBeSubpageOfPage)
				{
					// Subpages are stored together with their URL parameters, so returning
					// restores the same view.
					NavigationStack.GetNS().PushOrSetTopUrlWithParams(GetCurrentReturnUrl());
					return;
				}
				NavigationStack.GetNS().PushOrSetTopUrl(GetCurrentReturnUrl());
			}
		}

		public void CheckRcbPartnerSelected(MainFrame framePage)
		{
			if (framePage.IdSelPartner == null)
			{
				// Saves the current URL so the search page can come back here once a partner is
				// chosen.
				framePage.Session["RETURN"] = framePage.Request.Url;
				AppUrlParameters pars = framePage.GetParams();
				pars.PgUrl = "RcbCorp/PartnerSearch.ascx";
				pars.AddParameter("SearchType", "P");
				framePage.Session["ALERT"] = "Nejprve je třeba vybrat partnera!";
				// true ends the current response, so nothing after this call runs.
				framePage.Response.Redirect(MainFrame.PgUrl + '?' + pars.GetUrlParamString(), true);
			}
		}

		public void SelectPartner(MainFrame framePage)
		{
			AppUrlParameters pars = framePage.GetParams();
			pars.PgUrl = "RcbCorp/PartnerSearch.ascx";
			pars.AddParameter("SearchType", "P");
			framePage.Response.Redirect(MainFrame.PgUrl + '?' + pars.GetUrlParamString(), true);
		}
	}
}
