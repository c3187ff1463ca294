using cz.belletix.db;
using System;

namespace cz.belletix.isor.Frame
{
	/// <summary>
	/// Summary description for LoadFail.
	/// </summary>
	public class LoadFail : BaseControl
	{
		protected System.Web.UI.WebControls.Label Label_Msg;
		/// <summary>
		/// Must be set before Load, because Page_Load copies it into the label. A null value shows
		/// an empty label.
		/// </summary>
		public string Msg;

		#region Page Events
		protected void Page_Load(object sender, System.EventArgs e)
		{
			Label_Msg.Text = Msg;
		}
		#endregion

		#region Properties
		#endregion

		#region Public methods
		#endregion

		#region Private methods
		#endregion

		#region Event Handling
		#endregion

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
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
