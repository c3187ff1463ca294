using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace cz.belletix.isor.Frame
{
    /// <summary>
    /// Summary description for RequiredBrowser.
    /// </summary>
    public class RequiredBrowser : BasePage
    {
        /// <summary>
        /// Text comes from the localized resource, so the message follows the user's language.
        /// </summary>
        protected System.Web.UI.WebControls.Label Msg;

        protected void Page_Load(object sender, System.EventArgs e)
        {
            this.Msg.Text = GetString("RequiredBrowser_Msg");
        }

        #region Web Form Designer generated code
        override protected void OnInit(EventArgs e)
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
    }
}
