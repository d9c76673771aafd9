// The About box of the exe parts: shows the program's name and version (005_Main links this file).
using System;
using System.Drawing;
using System.Windows.Forms;

namespace About
{
	[Borland.Delphi.TUnitNameAttribute("About")]
	public class TFormAbout : Form
	{
		private Label LabelName;
		private Label LabelVersion;
		private Button BtnOK;

		/// <summary>
		/// Enter and Escape both press OK, whose DialogResult closes the box.
		/// </summary>
		private void InitializeComponent()
		{
			this.LabelName = new Label();
			this.LabelVersion = new Label();
			this.BtnOK = new Button();
			this.LabelName.Font = new Font(this.Font.FontFamily, 12F, FontStyle.Bold);
			this.LabelName.Location = new Point(12, 12);
			this.LabelName.Name = "LabelName";
			this.LabelName.Size = new Size(266, 24);
			this.LabelVersion.Location = new Point(12, 42);
			this.LabelVersion.Name = "LabelVersion";
			this.LabelVersion.Size = new Size(266, 18);
			this.BtnOK.DialogResult = DialogResult.OK;
			this.BtnOK.Location = new Point(203, 70);
			this.BtnOK.Name = "BtnOK";
			this.BtnOK.Size = new Size(75, 23);
			this.BtnOK.Text = "OK";
			this.AcceptButton = this.BtnOK;
			this.CancelButton = this.BtnOK;
			this.ClientSize = new Size(290, 105);
			this.Controls.Add(this.LabelName);
			this.Controls.Add(this.LabelVersion);
			this.Controls.Add(this.BtnOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TFormAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		public TFormAbout()
		{
			InitializeComponent();
			// Name and version are read from the entry assembly, so they describe the exe that
			// links this form.
			Text = "About " + Application.ProductName;
			LabelName.Text = Application.ProductName;
			LabelVersion.Text = "Version " + Application.ProductVersion;
		}
	}
}
