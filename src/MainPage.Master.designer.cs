namespace cz.belletix.isor.Frame
{
	public partial class MainPage
	{
		protected global::System.Web.UI.HtmlControls.HtmlGenericControl BODY;
		protected global::System.Web.UI.HtmlControls.HtmlForm Form_MainPage;
		protected global::AjaxControlToolkit.ToolkitScriptManager ScriptManager_MainPage;
		protected global::System.Web.UI.UpdatePanel upNoWait;
		protected global::System.Web.UI.HtmlControls.HtmlInputHidden hiddenNoWait;
		protected global::System.Web.UI.WebControls.CheckBox Performance_Logging;
		protected global::System.Web.UI.WebControls.TextBox Performance_IdLog;
		protected global::System.Web.UI.WebControls.TextBox Performance_ClientTime;
		protected global::System.Web.UI.WebControls.TextBox Performance_SubmitSender;
		protected global::System.Web.UI.WebControls.HyperLink linkActiveModule;
		protected global::System.Web.UI.WebControls.Repeater rptTabs;
		protected global::System.Web.UI.WebControls.HyperLink Link_Logout;
		protected global::System.Web.UI.WebControls.Panel pnMenuBar;
		protected global::System.Web.UI.WebControls.Literal ltPartnerInfo;
		protected global::System.Web.UI.WebControls.Literal ltFolderInfo;
		protected global::System.Web.UI.WebControls.Panel pnHistory;
		protected global::System.Web.UI.WebControls.Label Label_IdentForm;
		protected global::System.Web.UI.WebControls.HyperLink hl_history_1;
		protected global::System.Web.UI.WebControls.HyperLink hl_history_2;
		protected global::System.Web.UI.WebControls.HyperLink hl_history_3;
		protected global::System.Web.UI.WebControls.HyperLink hl_history_4;
		protected global::System.Web.UI.WebControls.HyperLink hl_history_5;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder c;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder_Scroll;
		protected global::System.Web.UI.UpdateProgress UpdateProgress_Master;
	}
}
