/*
 * Builds an editable two-column table of name/value text boxes from the hidden FieldValue field
 * and appends one blank row for a new pair. FieldValue's text alternates names and values on
 * separate lines. Page_Load rebuilds the table on every request, including postbacks, and wires
 * the save button to the client-side SaveData script. Both server button handlers only close the
 * window.
 */
namespace Privotia.TrackIT.Web
{
	using System;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;

	/// <summary>
	///		Summary description for customfields.
	/// </summary>
	public class customfields : System.Web.UI.Page
	{
		protected System.Web.UI.WebControls.Button cmdSave;
		protected System.Web.UI.WebControls.Button cmdClose;
		protected System.Web.UI.HtmlControls.HtmlInputHidden FieldValue;
		protected System.Web.UI.HtmlControls.HtmlInputHidden flag;
		protected System.Web.UI.WebControls.Table Table1;
	
		private void Page_Load(object sender, System.EventArgs e)
		{
			cmdSave.Attributes.Add("onClick", "SaveData();");
			ListData();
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		#region Define Public Method
		public void ListData()
		{
			// Elements pair up as a name followed by its value, so "a\n1\nb\n2" yields the rows
			// (a,1) and (b,2).
			string[] arrVal = FieldValue.Value.Split('\n');
			int i = 0;
			TableRow tr;
			TableCell tc;
			TextBox txtinput;

			if(FieldValue.Value != "")
			{
				// Steps by two and stops before the last element, so arrVal[i+1] always exists. An
				// unpaired trailing element, such as the empty string after a final newline, gets
				// no row.
				for(i=0; i < arrVal.Length -1;i++,i++)
				{
					tr = new TableRow();

					tc = new TableCell();
					txtinput = new TextBox();
					// IDs follow the array index, so the second pair gets NAME2 and VALUE3.
					txtinput.ID = "NAME" + i;
					txtinput.Text = arrVal[i];
					tc.Controls.Add(txtinput);
					tr.Cells.Add(tc);

					txtinput = new TextBox();
					tc = new TableCell();
					txtinput.ID = "VALUE" + (i + 1);
					txtinput.Text = arrVal[i+1];
					tc.Controls.Add(txtinput);
					tr.Cells.Add(tc);

					Table1.Rows.Add(tr);
				}
			}
			tr = new TableRow();

			tc = new TableCell();
			txtinput = new TextBox();
			txtinput.ID = "NAME_ADD";
			tc.Controls.Add(txtinput);
			tr.Cells.Add(tc);

			tc = new TableCell();
			txtinput = new TextBox();
			txtinput.ID = "VALUE_ADD";
			tc.Controls.Add(txtinput);
			tr.Cells.Add(tc);

			Table1.Rows.Add(tr);
		}
		#endregion

		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			Response.Write("<script> window.close();</script>");
			Response.End();
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			Response.Write("<script> window.close();</script>");
			Response.End();
		}
	}
}
