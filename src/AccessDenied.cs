using cz.belletix.isor.Utils;
using System;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Summary description for AccessDenied.
	/// </summary>
	public class AccessDenied : BaseControl
	{
		protected System.Web.UI.WebControls.HyperLink HyperLink_Back;

		#region Web Form Designer generated code

		override protected void OnInit(EventArgs e)
		{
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

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // UrlReferrer is null when the browser sent no Referer header. In that case the
                // back link is hidden instead of pointing nowhere.
                if (System.Web.HttpContext.Current.Request.UrlReferrer != null)
                {
                    // Only the path and query are kept, so the link stays on the current host.
                    HyperLink_Back.NavigateUrl = System.Web.HttpContext.Current.Request.UrlReferrer.PathAndQuery;
                    HyperLink_Back.Text = GetString("AccessDenied_Back");
                }
                else
                {
                    HyperLink_Back.Visible = false;
                }
            } 
        }

    }
}
