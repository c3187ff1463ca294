using System;
using System.ComponentModel;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
	public class GenericError : BasePage
	{
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.HyperLink HyperLink_OK;
		protected System.Web.UI.WebControls.Image Image_OK;
		protected System.Web.UI.WebControls.HyperLink HyperLink_Info;
		protected System.Web.UI.WebControls.Image Image_Info;

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// IdTab is passed through so that OK leads back to the same tab of the main frame.
			string idTab = Util.GetUrlStringParameter("IdTab");
            HyperLink_OK.NavigateUrl = MainFrame.PgUrl + "?IdTab=" + idTab;
			Image_OK.ImageUrl = GetImagePath("b_OK.gif");

			// Global.Application_Error puts the message here. It is removed after use so a later
			// visit to this page shows no stale error.
			object errorInfo = Session["ErrorInfo"];
			if (errorInfo != null)
			{
				// The message is escaped for a JavaScript string literal and shown in an alert box
				// when the info link is clicked.
				HyperLink_Info.NavigateUrl = "javascript:alert('" + Util.ConvertStringForJS(errorInfo.ToString()) + "');";
				Session.Remove("ErrorInfo");
			}

			Image_Info.ImageUrl = GetImagePath("b_Info.gif");
		}
	}
}
