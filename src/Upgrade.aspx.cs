/*
 * Shows a maintenance notice after ending the user's login. It logs out, expires the HeaderInfo
 * cookie and removes this session id from the application's logged-user list. It then reads the
 * reason, validity window and setter from session state under the four key constants. Each value
 * is removed as it is read, so it appears only once. The reason fills a table and the rest fill
 * text boxes. The login page hands this page's URL to MaintenanceDb.ShowMaintenance.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using cz.belletix.isor.Utils;

namespace cz.belletix.isor.Frame
{
    public class Upgrade : BasePage
    {
        /// <summary>
        /// Session keys are public constants, so the code that stores the notice and this page use
        /// the same names.
        /// </summary>
        public const string UpgradeReason = "Upgrade_Reason";
        public const string UpgradeValidFrom = "Upgrade_ValidFrom";
        public const string UpgradeValidTo = "Upgrade_ValidTo";
        public const string UpgradeSettedBy = "Upgrade_SettedBy";

        protected System.Web.UI.WebControls.Table Table_Reason;
        protected System.Web.UI.WebControls.TextBox TextBox_ValidFrom;
        protected System.Web.UI.WebControls.TextBox TextBox_ValidTo;
        protected System.Web.UI.WebControls.TextBox TextBox_SettedBy;

        protected void Page_Load(object sender, EventArgs e)
        {
            Authentication.Logout();
            Response.Cookies.Add(new HttpCookie("HeaderInfo") { Expires = DateTime.Now.AddYears(-1) });

            cz.belletix.isor.Utils.Util.RemoveSessionLoggedUser(HttpContext.Current.ApplicationInstance.Application, HttpContext.Current.Session.SessionID); 
            
            // Defaults stay empty when a key is absent, which leaves that field blank.
            string reason = string.Empty;
            string validFrom = string.Empty;
            string validTo = string.Empty;
            string settedBy = string.Empty;
            // Read-then-remove means a reload of the page shows blank fields.
            if (HttpContext.Current.Session[UpgradeReason] != null)
            {
                reason = HttpContext.Current.Session[UpgradeReason].ToString();
                HttpContext.Current.Session.Remove(UpgradeReason);
            }

            if (HttpContext.Current.Session[UpgradeValidFrom] != null)
            {
                validFrom = HttpContext.Current.Session[UpgradeValidFrom].ToString();
                HttpContext.Current.Session.Remove(UpgradeValidFrom);
            }
            
            if (HttpContext.Current.Session[UpgradeValidTo] != null)
            {
                validTo = HttpContext.Current.Session[UpgradeValidTo].ToString();
                HttpContext.Current.Session.Remove(UpgradeValidTo);
            }

            if (HttpContext.Current.Session[UpgradeSettedBy] != null)
            {
                settedBy = HttpContext.Current.Session[UpgradeSettedBy].ToString();
                HttpContext.Current.Session.Remove(UpgradeSettedBy);
            }

            // The reason is split into table content at each carriage return. An absent reason
            // passes an empty string.
            Util.ParseTextToTable(Table_Reason, reason, '\r');
            this.TextBox_ValidFrom.Text = validFrom;
            this.TextBox_ValidTo.Text = validTo;
            this.TextBox_SettedBy.Text = settedBy;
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
