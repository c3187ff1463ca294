using System;
using System.Web.UI.WebControls;
using cz.belletix.isor.Frame;
using cz.belletix.isor.Utils;
using NORSATIX.Isor.Web.UI.Controls;

[assembly: ResourceName("Example.Resources.Texts")]

namespace Example
{
	/// <summary>An example module: loaded by the frame as app/Ess/Example.ascx, it enters the history and shows its title.</summary>
	public class Example : IsorAppUserControl
	{
		protected Label Label_Title;

		public override string Subsystem
		{
			get { return "Ess"; }
		}

		protected override AppUrlParameters GetCurrentReturnUrl()
		{
			return mMainFrame.GetParams();
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			PageLoad();
			Label_Title.Text = PageTitle;
		}
	}
}
