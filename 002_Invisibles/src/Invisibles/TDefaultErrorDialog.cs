/*
 * Builds an error window from an exception, showing its message, with the full details in a
 * read-only box that starts collapsed. The constructor measures the designed height before
 * shrinking the form, and those two heights let More switch between showing and hiding the details
 * panel. Continue closes only this window, while Close ends the whole application, and Copy puts
 * the full details text on the clipboard.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Borland.Delphi;


namespace Invisibles
{
	[TUnitName("Invisibles.ExceptionHandler")]
	public class TDefaultErrorDialog : System.Windows.Forms.Form
	{
		internal System.Windows.Forms.Button ContinueBtn;
		private System.Windows.Forms.Button CloseBtn;
		private System.Windows.Forms.Panel SeparatorPanel;
		private System.Windows.Forms.Button CopyBtn;
		private System.Windows.Forms.Panel TopPanel;
		private System.Windows.Forms.Panel CenterPanel;
			private System.Windows.Forms.Label lblDescription;
			private System.Windows.Forms.Label lblErrorText;
		private System.Windows.Forms.Panel BottomPanel;
		private System.Windows.Forms.Button MoreBtn;
		private System.Windows.Forms.RichTextBox eFullErrorText;
		
		/// <summary>
		/// Heights of the expanded and collapsed form, set once in the constructor and used by
		/// MoreBtn_Click.
		/// </summary>
		internal int OriginalHeight;
		internal int ShortHeight;


		private System.ComponentModel.Container Components;

		private void InitializeComponent() 
		{
			this.BottomPanel = new System.Windows.Forms.Panel();
			this.SeparatorPanel = new System.Windows.Forms.Panel();
			this.CloseBtn = new System.Windows.Forms.Button();
			this.ContinueBtn = new System.Windows.Forms.Button();
			this.CopyBtn = new System.Windows.Forms.Button();
			this.TopPanel = new System.Windows.Forms.Panel();
			this.MoreBtn = new System.Windows.Forms.Button();
			this.lblErrorText = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.CenterPanel = new System.Windows.Forms.Panel();
			this.eFullErrorText = new System.Windows.Forms.RichTextBox();
			this.BottomPanel.SuspendLayout();
			this.TopPanel.SuspendLayout();
			this.CenterPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// BottomPanel
			// 
			this.BottomPanel.Controls.Add(this.SeparatorPanel);
			this.BottomPanel.Controls.Add(this.CloseBtn);
			this.BottomPanel.Controls.Add(this.ContinueBtn);
			this.BottomPanel.Controls.Add(this.CopyBtn);
			this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomPanel.Location = new System.Drawing.Point(0, 242);
			this.BottomPanel.Name = "BottomPanel";
			this.BottomPanel.Size = new System.Drawing.Size(468, 46);
			this.BottomPanel.TabIndex = 1;
			// 
			// SeparatorPanel
			// 
			this.SeparatorPanel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.SeparatorPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.SeparatorPanel.Location = new System.Drawing.Point(0, 0);
			this.SeparatorPanel.Name = "SeparatorPanel";
			this.SeparatorPanel.Size = new System.Drawing.Size(468, 4);
			this.SeparatorPanel.TabIndex = 3;
			// 
			// CloseBtn
			// 
			this.CloseBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CloseBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.CloseBtn.Location = new System.Drawing.Point(385, 14);
			this.CloseBtn.Name = "CloseBtn";
			this.CloseBtn.TabIndex = 1;
			this.CloseBtn.Text = "Close";
			this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
			// 
			// ContinueBtn
			// 
			this.ContinueBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.ContinueBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.ContinueBtn.Location = new System.Drawing.Point(304, 14);
			this.ContinueBtn.Name = "ContinueBtn";
			this.ContinueBtn.TabIndex = 0;
			this.ContinueBtn.Text = "Continue";
			this.ContinueBtn.Click += new System.EventHandler(this.ContinueBtn_Click);
			// 
			// CopyBtn
			// 
			this.CopyBtn.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.CopyBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.CopyBtn.Location = new System.Drawing.Point(8, 14);
			this.CopyBtn.Name = "CopyBtn";
			this.CopyBtn.Size = new System.Drawing.Size(108, 23);
			this.CopyBtn.TabIndex = 2;
			this.CopyBtn.Text = "&Copy to Clipboard";
			this.CopyBtn.Click += new System.EventHandler(this.CopyBtn_Click);
			// 
			// TopPanel
			// 
			this.TopPanel.Controls.Add(this.MoreBtn);
			this.TopPanel.Controls.Add(this.lblErrorText);
			this.TopPanel.Controls.Add(this.lblDescription);
			this.TopPanel.Dock = System.Windows.Forms.DockStyle.Top;
			this.TopPanel.Location = new System.Drawing.Point(0, 0);
			this.TopPanel.Name = "TopPanel";
			this.TopPanel.Size = new System.Drawing.Size(468, 108);
			this.TopPanel.TabIndex = 2;
			// 
			// MoreBtn
			// 
			this.MoreBtn.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
			this.MoreBtn.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.MoreBtn.Location = new System.Drawing.Point(385, 83);
			this.MoreBtn.Name = "MoreBtn";
			this.MoreBtn.TabIndex = 0;
			this.MoreBtn.Text = "&More >>";
			this.MoreBtn.Click += new System.EventHandler(this.MoreBtn_Click);
			// 
			// lblErrorText
			// 
			this.lblErrorText.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.lblErrorText.Location = new System.Drawing.Point(8, 77);
			this.lblErrorText.Name = "lblErrorText";
			this.lblErrorText.Size = new System.Drawing.Size(364, 28);
			this.lblErrorText.TabIndex = 1;
			// 
			// lblDescription
			// 
			this.lblDescription.Anchor = (System.Windows.Forms.AnchorStyles.Top | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.lblDescription.Location = new System.Drawing.Point(8, 3);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(452, 65);
			this.lblDescription.TabIndex = 0;
			// 
			// CenterPanel
			// 
			this.CenterPanel.Controls.Add(this.eFullErrorText);
			this.CenterPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.CenterPanel.Location = new System.Drawing.Point(0, 108);
			this.CenterPanel.Name = "CenterPanel";
			this.CenterPanel.Size = new System.Drawing.Size(468, 134);
			this.CenterPanel.TabIndex = 3;
			// 
			// eFullErrorText
			// 
			this.eFullErrorText.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | (System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.eFullErrorText.BackColor = System.Drawing.SystemColors.Control;
			this.eFullErrorText.Location = new System.Drawing.Point(8, 8);
			this.eFullErrorText.Name = "eFullErrorText";
			this.eFullErrorText.ReadOnly = true;
			this.eFullErrorText.Size = new System.Drawing.Size(452, 116);
			this.eFullErrorText.TabIndex = 0;
			this.eFullErrorText.Text = "";
			this.eFullErrorText.WordWrap = false;
			// 
			// TDefaultErrorDialog
			// 
			this.AcceptButton = this.ContinueBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CloseBtn;
			this.ClientSize = new System.Drawing.Size(468, 288);
			this.Controls.Add(this.CenterPanel);
			this.Controls.Add(this.TopPanel);
			this.Controls.Add(this.BottomPanel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TDefaultErrorDialog";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.BottomPanel.ResumeLayout(false);
			this.TopPanel.ResumeLayout(false);
			this.CenterPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void CopyBtn_Click(object sender, System.EventArgs e)
		{
			// Passing true keeps the text on the clipboard after the application exits.
			Clipboard.SetDataObject(eFullErrorText.Text, true);
		}

		private void ContinueBtn_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		private void CloseBtn_Click(object sender, System.EventArgs e)
		{
			// Exits the whole application, not just this dialog.
			Application.Exit();
		}

		private void MoreBtn_Click(object sender, System.EventArgs e)
		{
			// Index 1 is the letter after the '&' mnemonic, 'L' for "&Less <<" and 'M' for "&More
			// >>", so it shows which state the button is in.
			if (MoreBtn.Text[1] == 'L') 
			{
				MoreBtn.Text = "&More >>";
				Size =  new System.Drawing.Size(Size.Width, ShortHeight);
			}
			else
			{
				MoreBtn.Text = "&Less <<";
				Size =  new System.Drawing.Size(Size.Width, OriginalHeight);
			}
		}


		protected override void Dispose(bool Disposing) 
		{
			if( (Disposing) && (Components != null) ) 
			{
				Components.Dispose();
			}
			base.Dispose( Disposing );
		}


		public TDefaultErrorDialog(Exception E) 
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the designed size is the expanded height.
			OriginalHeight = Size.Height;
			// Removes the details panel's height but keeps an 8-pixel margin; for example, 300 −
			// 134 + 8 gives 174.
			ShortHeight = OriginalHeight - CenterPanel.Size.Height + 8;
			Size =  new System.Drawing.Size(Size.Width, ShortHeight);
			this.Text = Application.ProductName + " Error";
			lblDescription.Text = "An error has occurred in the application that has not been handled automatically. Choose the Continue button if you wish to continue using the application. Choose the Close button if you wish to halt the application. Use the Copy to Clipboard button to place the error information in the clipboard for use in providing to the application support group.";
			lblErrorText.Text = E.Message;
			// Puts the product name and version, the message, and then the exception's full
			// ToString text (type and stack trace) on separate lines.
			eFullErrorText.Text = string.Format("Application: [{0}/{1}]\r\n{2}\r\n{3}", Application.ProductName, Application.ProductVersion, E.Message, E.ToString());
			// Lightens each colour channel by 10, up to 255, so the read-only details box stands out.
			eFullErrorText.BackColor = Color.FromArgb(eFullErrorText.BackColor.A, Math.Min(255, eFullErrorText.BackColor.R + 10), Math.Min(255, eFullErrorText.BackColor.G + 10), Math.Min(255, eFullErrorText.BackColor.B + 10));
			ResumeLayout();
		}

	}
}
