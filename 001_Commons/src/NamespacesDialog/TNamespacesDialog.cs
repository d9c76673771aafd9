/*
 * A tool window looks up a typed type name in a type list and shows the namespaces that declare
 * it. Each text change refills a drop-down from the list's comma-separated entry for that name,
 * and Copy puts the chosen namespace on the clipboard. Size and location are kept in static fields
 * when the dialog is disposed and restored in OnLoad, so a later dialog in the same process opens
 * where the last one closed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Windows.Forms;
using Borland.Delphi;
using Commons.Utils;
using Visibles;
using TypeList;

namespace NamespacesDialog
{
	[TUnitNameAttribute("NamespacesDialog")]
	public class TNamespacesDialog: Form {
		private void InitializeComponent()
		{
			Panel1 = new Panel();
			this.TextType = new TextBox();
			this.LabelType = new Label();
			this.LabelNamespaces = new Label();
			this.ComboNamespaces = new ComboBox();
			this.BtnCancel = new Button();
			this.BorderExtender = new TBorderExtender();
			this.BtnCopy = new Button();
			Panel1.SuspendLayout();
			this.SuspendLayout();
			this.Panel1.BackColor = System.Drawing.SystemColors.Control;
			BorderExtender.SetBorder3DStyle(this.Panel1, System.Windows.Forms.Border3DStyle.SunkenOuter);
			this.Panel1.Controls.Add(this.TextType);
			this.Panel1.Controls.Add(this.LabelType);
			this.Panel1.Controls.Add(this.LabelNamespaces);
			this.Panel1.Controls.Add(this.ComboNamespaces);
			this.Panel1.DockPadding.All = 1;
			this.Panel1.Location = new System.Drawing.Point(0, 0);
			this.Panel1.Name = "Panel1";
			this.Panel1.Size = new System.Drawing.Size(392, 65);
			this.Panel1.TabIndex = 0;
			this.Panel1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
			this.TextType.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			this.TextType.AutoSize = false;
			BorderExtender.SetBorder3DStyle(this.TextType, System.Windows.Forms.Border3DStyle.Adjust);
			this.TextType.Location = new System.Drawing.Point(112, 10);
			this.TextType.Name = "TextType";
			this.TextType.Size = new System.Drawing.Size(272, 18);
			this.TextType.TabIndex = 4;
			this.TextType.Text = "";
			this.TextType.TextChanged += new System.EventHandler(TextType_TextChanged);
			this.LabelType.BackColor = System.Drawing.SystemColors.Control;
			BorderExtender.SetBorder3DStyle(this.LabelType, System.Windows.Forms.Border3DStyle.Adjust);
			this.LabelType.Location = new System.Drawing.Point(4, 11);
			this.LabelType.Name = "LabelType";
			this.LabelType.Size = new System.Drawing.Size(100, 16);
			this.LabelType.TabIndex = 0;
			this.LabelType.Text = "Selected Type";
			this.LabelType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.LabelNamespaces.BackColor = System.Drawing.SystemColors.Control;
			BorderExtender.SetBorder3DStyle(this.LabelNamespaces, System.Windows.Forms.Border3DStyle.Adjust);
			this.LabelNamespaces.Location = new System.Drawing.Point(4, 38);
			this.LabelNamespaces.Name = "LabelNamespaces";
			this.LabelNamespaces.Size = new System.Drawing.Size(100, 16);
			this.LabelNamespaces.TabIndex = 2;
			this.LabelNamespaces.Text = "Namespaces ({0})";
			this.LabelNamespaces.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.ComboNamespaces.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
			BorderExtender.SetBorder3DStyle(this.ComboNamespaces, System.Windows.Forms.Border3DStyle.Adjust);
			this.ComboNamespaces.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ComboNamespaces.Location = new System.Drawing.Point(112, 36);
			this.ComboNamespaces.Name = "ComboNamespaces";
			this.ComboNamespaces.Size = new System.Drawing.Size(272, 21);
			this.ComboNamespaces.TabIndex = 3;
			this.BtnCancel.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			this.BtnCancel.BackColor = System.Drawing.Color.LightSteelBlue;
			BorderExtender.SetBorder3DStyle(this.BtnCancel, System.Windows.Forms.Border3DStyle.Adjust);
			this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.BtnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BtnCancel.Location = new System.Drawing.Point(298, 72);
			this.BtnCancel.Name = "BtnCancel";
			this.BtnCancel.Size = new System.Drawing.Size(86, 23);
			this.BtnCancel.TabIndex = 7;
			this.BtnCancel.Text = "&Cancel";
			this.BtnCopy.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
			this.BtnCopy.BackColor = System.Drawing.Color.LightSteelBlue;
			BorderExtender.SetBorder3DStyle(this.BtnCopy, System.Windows.Forms.Border3DStyle.Adjust);
			this.BtnCopy.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.BtnCopy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.BtnCopy.Location = new System.Drawing.Point(208, 72);
			this.BtnCopy.Name = "BtnCopy";
			this.BtnCopy.Size = new System.Drawing.Size(86, 23);
			this.BtnCopy.TabIndex = 6;
			this.BtnCopy.Text = "&Copy";
			this.BtnCopy.Click += new System.EventHandler(this.BtnCopy_Click);
			this.AcceptButton = this.BtnCopy;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new System.Drawing.Size(392, 100);
			this.Controls.Add(this.BtnCopy);
			this.Controls.Add(this.BtnCancel);
			this.Controls.Add(this.Panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(4096, 125);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 124);
			this.Name = "TNamespacesDialog";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "Namespace Search";
			Panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		
		private void BtnCopy_Click(object sender, EventArgs e)
		{
			// Copy is enabled only after the text handler has put items in the list and selected
			// the first, so SelectedIndex points at an item here. Passing true keeps the data on
			// the clipboard after the program exits.
			Clipboard.SetDataObject(this.ComboNamespaces.Items[this.ComboNamespaces.SelectedIndex], true);
		}
		
		private void TextType_TextChanged(object sender, EventArgs e)
		{
			string NamespaceList;
			string[] namespaces;
			
			ComboNamespaces.Items.Clear();
			// The hash keys are upper case, so the lookup ignores case. A name that is not in the
			// list gives null and leaves the drop-down empty.
			NamespaceList = TypeList.KnownTypeHash[TextType.Text.ToUpper()] as string;
			if (!Equals(NamespaceList, null)) {
				namespaces = NamespaceList.Split(',');
				// Each part of the entry becomes one item; for example, an entry of "A,B" gives
				// two items.
				int TempNum2 = namespaces.Length - 1;
				int I = 0;
				if (I <= TempNum2) {
					TempNum2++;
					do {
						ComboNamespaces.Items.Add(namespaces[I]);
						I++;
					} while (I != TempNum2);
				}
			}
			if (ComboNamespaces.Items.Count > 0) {
				ComboNamespaces.SelectedIndex = 0;
				LabelNamespaces.Text = string.Format("Namespaces ({0})", ComboNamespaces.Items.Count);
				BtnCopy.Enabled = true;
			} else {
				LabelNamespaces.Text = "Namespaces (0)";
				BtnCopy.Enabled = false;
			}
		}
		
		protected override void Dispose(bool Disposing)
		{
			if (Disposing)
				{
				// These are saved before base.Dispose destroys the form, so the next dialog can
				// reuse them.
				LastSize = Size;
				LastLocation = Location;
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(Disposing);
		}
		
		public TNamespacesDialog(TTypeList TypeList)
		{
			InitializeComponent();
			this.TypeList = TypeList;
			
			// A zero width means no dialog has been closed yet in this process, so the first one
			// is centred; else OnLoad puts it where the last one was closed.
			if (Equals(LastSize.Width , 0))
				CenterToScreen();
			BtnCopy.Enabled = false;
		}
		
		/// <summary>
		/// The kept size is set once the form has scaled itself to its font, so that it stays as kept.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!Equals(LastSize.Width , 0)) {
				Size = LastSize;
				Location = LastLocation;
			}
		}
		
		[BrowsableAttribute(false)]
		public string TypeName {
			[param: In]
			set {
				// Setting Text raises TextChanged, so the lookup and the drop-down refresh run
				// from here.
				this.TextType.Text = value;
			}
		}
		
		private System.ComponentModel.IContainer components;
		private Panel Panel1;
		private System.Windows.Forms.Button BtnCancel;
		private System.Windows.Forms.ComboBox ComboNamespaces;
		private System.Windows.Forms.Label LabelNamespaces;
		private Visibles.TBorderExtender BorderExtender;
		private System.Windows.Forms.Button BtnCopy;
		private System.Windows.Forms.Label LabelType;
		private TextBox TextType;
		private static Size LastSize;
		private static Point LastLocation;
		private TTypeList TypeList;
	}
}
