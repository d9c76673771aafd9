/*
 * Builds in code a fixed dialog whose OK and Cancel buttons close it with their DialogResult;
 * Enter picks OK and Escape Cancel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Confirm
{
	/// <summary>Asks before the checked files and folders are deleted: OK deletes, Cancel keeps them.</summary>
	[Borland.Delphi.TUnitNameAttribute("Confirm")]
	public class TFormConfirm : Form
	{
		private Label LabelText;
		private Button BtnOK;
		private Button BtnCancel;

		private void InitializeComponent()
		{
			this.LabelText = new Label();
			this.BtnOK = new Button();
			this.BtnCancel = new Button();
			this.LabelText.Location = new Point(12, 12);
			this.LabelText.Name = "LabelText";
			this.LabelText.Size = new Size(266, 36);
			this.LabelText.Text = "Delete the checked files and folders?";
			this.BtnOK.DialogResult = DialogResult.OK;
			this.BtnOK.Location = new Point(122, 56);
			this.BtnOK.Name = "BtnOK";
			this.BtnOK.Size = new Size(75, 23);
			this.BtnOK.Text = "OK";
			this.BtnCancel.DialogResult = DialogResult.Cancel;
			this.BtnCancel.Location = new Point(203, 56);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new Size(75, 23);
			this.BtnCancel.Text = "Cancel";
			this.AcceptButton = this.BtnOK;
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new Size(290, 91);
			this.Controls.Add(this.LabelText);
			this.Controls.Add(this.BtnOK);
			this.Controls.Add(this.BtnCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TFormConfirm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		public TFormConfirm()
		{
			InitializeComponent();
			Text = "Clear";
		}
	}
}
