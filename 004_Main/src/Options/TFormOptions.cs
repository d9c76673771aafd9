// The options dialog of the prefix-unit generator: edits the prefixes and flags of TOptions, or the
// Delphi name of one type or the prefix of one namespace with its exclusion, and stores the options.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Options
{
	[Borland.Delphi.TUnitNameAttribute("Options")]
	public class TFormOptions : Form
	{
		/// <summary>
		/// The options being edited; every OK in any of the three dialogs writes them back through
		/// Store.
		/// </summary>
		private TOptions FOptions;
		/// <summary>
		/// Set only by ShowDialog and cleared at its start, so a cancelled dialog reports false;
		/// the item dialogs leave it unchanged.
		/// </summary>
		private bool FRefreshRequired;
		/// <summary>
		/// The two pages share the form and its buttons; ShowPage shows exactly one of them.
		/// </summary>
		private Panel PanelOptions;
		private Panel PanelItem;
		private TextBox TextClassPrefix;
		private TextBox TextRecordPrefix;
		private TextBox TextEnumeratedPrefix;
		private TextBox TextExceptionPrefix;
		private CheckBox CheckRemoveExceptionPostfix;
		private CheckBox CheckRemoveClassPostfix;
		private CheckBox CheckDoNotRenameAttributes;
		private CheckBox CheckFullOptionsInUnits;
		private Label LabelItemName;
		private Label LabelItem;
		private TextBox TextItem;
		private CheckBox CheckExclude;
		private Button BtnOK;
		private Button BtnCancel;

		/// <summary>
		/// The buttons are anchored bottom-right, so when ShowPage cuts the height from 242 to 124
		/// they move from y 210 to 92, just under the Exclude box at 64 to 84.
		/// </summary>
		private void InitializeComponent()
		{
			this.PanelOptions = new Panel();
			this.PanelItem = new Panel();
			this.BtnOK = new Button();
			this.BtnCancel = new Button();
			this.PanelOptions.Dock = DockStyle.Fill;
			this.TextClassPrefix = AddText(this.PanelOptions, "Class Prefix:", 8);
			this.TextRecordPrefix = AddText(this.PanelOptions, "Record Prefix:", 34);
			this.TextEnumeratedPrefix = AddText(this.PanelOptions, "Enumerated Prefix:", 60);
			this.TextExceptionPrefix = AddText(this.PanelOptions, "Exception Prefix:", 86);
			this.CheckRemoveExceptionPostfix = AddCheck(this.PanelOptions, "Remove \"Exception\" postfix", 116);
			this.CheckRemoveClassPostfix = AddCheck(this.PanelOptions, "Remove \"Class\" postfix of COM classes", 138);
			this.CheckDoNotRenameAttributes = AddCheck(this.PanelOptions, "Do not rename attributes", 160);
			this.CheckFullOptionsInUnits = AddCheck(this.PanelOptions, "Full options in units", 182);
			this.PanelItem.Dock = DockStyle.Fill;
			this.LabelItemName = new Label();
			this.LabelItemName.Location = new Point(8, 10);
			this.LabelItemName.Size = new Size(310, 16);
			this.PanelItem.Controls.Add(this.LabelItemName);
			this.TextItem = AddText(this.PanelItem, "", 34);
			this.LabelItem = (Label) this.PanelItem.Controls[1];
			this.CheckExclude = AddCheck(this.PanelItem, "Exclude", 64);
			this.BtnOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.BtnOK.DialogResult = DialogResult.OK;
			this.BtnOK.Location = new Point(162, 210);
			this.BtnOK.Size = new Size(75, 23);
			this.BtnOK.Text = "OK";
			this.BtnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.BtnCancel.DialogResult = DialogResult.Cancel;
			this.BtnCancel.Location = new Point(243, 210);
			this.BtnCancel.Size = new Size(75, 23);
			this.BtnCancel.Text = "Cancel";
			this.AcceptButton = this.BtnOK;
			this.CancelButton = this.BtnCancel;
			this.ClientSize = new Size(326, 242);
			this.Controls.Add(this.BtnOK);
			this.Controls.Add(this.BtnCancel);
			this.Controls.Add(this.PanelOptions);
			this.Controls.Add(this.PanelItem);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TFormOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
		}

		private static TextBox AddText(Panel Panel, string Caption, int Top)
		{
			Label ALabel = new Label();
			ALabel.Text = Caption;
			ALabel.Location = new Point(8, Top + 3);
			ALabel.Size = new Size(120, 16);
			TextBox Result = new TextBox();
			Result.Location = new Point(132, Top);
			Result.Size = new Size(186, 20);
			// The label goes in before the box, so on the item page, after LabelItemName at index
			// 0, the caption label is control 1, which InitializeComponent takes as LabelItem.
			Panel.Controls.Add(ALabel);
			Panel.Controls.Add(Result);
			return Result;
		}

		private static CheckBox AddCheck(Panel Panel, string Caption, int Top)
		{
			CheckBox Result = new CheckBox();
			Result.Text = Caption;
			Result.Location = new Point(8, Top);
			Result.Size = new Size(310, 20);
			Panel.Controls.Add(Result);
			return Result;
		}

		public TFormOptions()
		{
			InitializeComponent();
			// Any load failure falls back without a message; the next Store then writes these
			// values over the file.
			try
			{
				FOptions = TOptions.Load();
			}
			catch (Exception)
			{
				// No options stored yet, or unreadable: the defaults.
				FOptions = new TOptions();
			}
		}

		/// <summary>
		/// The options, stored next to the executable whenever they are set.
		/// </summary>
		public TOptions Options
		{
			get { return FOptions; }
			set
			{
				FOptions = value;
				FOptions.Store();
			}
		}

		/// <summary>
		/// True when the last ShowDialog changed a prefix or flag that goes into the Delphi names.
		/// </summary>
		public bool RefreshRequired
		{
			get { return FRefreshRequired; }
		}

		/// <summary>
		/// Keeps the width, sets the client height for the page and focuses First before showing
		/// the form modally.
		/// </summary>
		private DialogResult ShowPage(Panel Page, Control First, int Height, string Caption)
		{
			PanelOptions.Visible = Page == PanelOptions;
			PanelItem.Visible = Page == PanelItem;
			ClientSize = new Size(ClientSize.Width, Height);
			ActiveControl = First;
			Text = Caption;
			// base is required: a plain ShowDialog here would call this class's ShowDialog, which
			// calls ShowPage again without end.
			return base.ShowDialog();
		}

		/// <summary>
		/// Hides Form.ShowDialog with new, so a caller holding the form as a Form gets the plain
		/// dialog, with no fields filled and nothing saved.
		/// </summary>
		public new DialogResult ShowDialog()
		{
			TextClassPrefix.Text = FOptions.ClassPrefix;
			TextRecordPrefix.Text = FOptions.RecordPrefix;
			TextEnumeratedPrefix.Text = FOptions.EnumeratedPrefix;
			TextExceptionPrefix.Text = FOptions.ExceptionPrefix;
			CheckRemoveExceptionPostfix.Checked = FOptions.RemoveExceptionPostfix;
			CheckRemoveClassPostfix.Checked = FOptions.RemoveClassPostfix;
			CheckDoNotRenameAttributes.Checked = FOptions.DoNotRenameAttributes;
			CheckFullOptionsInUnits.Checked = FOptions.FullOptionsInUnits;
			DialogResult Result = ShowPage(PanelOptions, TextClassPrefix, 242, "Options");
			FRefreshRequired = false;
			if (Result == DialogResult.OK)
			{
				// FullOptionsInUnits only goes into the units' headers, so it needs no refresh.
				FRefreshRequired = TextClassPrefix.Text != FOptions.ClassPrefix || TextRecordPrefix.Text != FOptions.RecordPrefix
					|| TextEnumeratedPrefix.Text != FOptions.EnumeratedPrefix || TextExceptionPrefix.Text != FOptions.ExceptionPrefix
					|| CheckRemoveExceptionPostfix.Checked != FOptions.RemoveExceptionPostfix || CheckRemoveClassPostfix.Checked != FOptions.RemoveClassPostfix
					|| CheckDoNotRenameAttributes.Checked != FOptions.DoNotRenameAttributes;
				// Must follow the comparison above, which checks the controls against the old
				// values; changing only Full options in units stores it yet leaves RefreshRequired
				// false.
				FOptions.ClassPrefix = TextClassPrefix.Text;
				FOptions.RecordPrefix = TextRecordPrefix.Text;
				FOptions.EnumeratedPrefix = TextEnumeratedPrefix.Text;
				FOptions.ExceptionPrefix = TextExceptionPrefix.Text;
				FOptions.RemoveExceptionPostfix = CheckRemoveExceptionPostfix.Checked;
				FOptions.RemoveClassPostfix = CheckRemoveClassPostfix.Checked;
				FOptions.DoNotRenameAttributes = CheckDoNotRenameAttributes.Checked;
				FOptions.FullOptionsInUnits = CheckFullOptionsInUnits.Checked;
				FOptions.Store();
			}
			return Result;
		}

		private DialogResult ShowDialogItem(string Name, string ValueCaption, string Value, bool Exclude)
		{
			LabelItemName.Text = Name;
			LabelItem.Text = ValueCaption;
			TextItem.Text = Value;
			CheckExclude.Checked = Exclude;
			return ShowPage(PanelItem, TextItem, 124, "Tweak");
		}

		/// <summary>
		/// On Cancel nothing is saved; on OK the edited name and the exclusion are filed under
		/// NETName and written at once.
		/// </summary>
		public DialogResult ShowDialogName(string NETName, string DelphiName, bool Exclude)
		{
			DialogResult Result = ShowDialogItem(NETName, "Delphi Name:", DelphiName, Exclude);
			if (Result == DialogResult.OK)
			{
				FOptions.SetKnownType(NETName, TextItem.Text, CheckExclude.Checked);
				FOptions.Store();
			}
			return Result;
		}

		/// <summary>
		/// Works like ShowDialogName, but files the prefix and exclusion under the namespace name.
		/// </summary>
		public DialogResult ShowDialogNamespace(string Name, string Prefix, bool Exclude)
		{
			DialogResult Result = ShowDialogItem(Name, "Prefix:", Prefix, Exclude);
			if (Result == DialogResult.OK)
			{
				FOptions.SetKnownNamespace(Name, TextItem.Text, CheckExclude.Checked);
				FOptions.Store();
			}
			return Result;
		}
	}
}
