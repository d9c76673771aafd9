/*
 * Finds known type names that match a typed target, allowing a chosen number of errors, and lists
 * each match with its namespace, one tab page per search. The constructor restores the saved input
 * state, loads the options and the type list, and writes the searchable type names to a temp file.
 * Search anchors and quotes the target, runs agrep.exe on a file through Run, and maps each output
 * line back to namespaces through the type list's hash. Search fills the first page, while Refine
 * searches only the rows selected on the current page into a new page. Dispose saves the input
 * state and deletes the temp file.
 */
namespace NamespaceSearchDialog {
using Borland.Delphi;
using System;
using System.Drawing;
using System.Windows.Forms;
using Options;
using Visibles;
using TypeList;
using System.Diagnostics;
using System.Resources;
using Invisibles;
using FrameList;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.IO;
[Borland.Delphi.TUnitName("NamespaceSearchDialog")]
public class TNamespaceSearchDialog : System.Windows.Forms.Form {
  /// <summary>
  /// Stays null unless something assigns it; Dispose checks for null before disposing it.
  /// </summary>
  private Container Components = null;
  
  //Required by the Windows Form Designer
  private TBorderExtender BorderExtender;
  private System.Windows.Forms.Panel PanelInput;
  private System.Windows.Forms.Panel PanelLists;
  private System.Windows.Forms.TabControl TabControl;
  private System.Windows.Forms.TabPage TabPage0;
  private System.Windows.Forms.TextBox TextTarget;
  private System.Windows.Forms.NumericUpDown UpDownErrorN;
  private System.Windows.Forms.RadioButton RadioBegin;
  private System.Windows.Forms.RadioButton RadioEnd;
  private System.Windows.Forms.Label Label1;
  private System.Windows.Forms.Label Label2;
  private System.Windows.Forms.ColumnHeader ColumnHeader1;
  private System.Windows.Forms.ColumnHeader ColumnHeader2;
  private System.Windows.Forms.Button BtnSearch;
  private System.Windows.Forms.Button BtnRefine;
  private TFrameList FrameList0;
  private System.Windows.Forms.ContextMenu ContextMenu;
  private System.Windows.Forms.MenuItem ItemPageDelete;
  private System.Windows.Forms.MenuItem ItemDeleteLines;
  private System.Windows.Forms.MenuItem ItemDeleteNamespace;
  private System.Windows.Forms.MenuItem MenuItem1;
  private System.Windows.Forms.MenuItem MenuItem2;
  private System.Windows.Forms.MenuItem ItemCopyType;
  private System.Windows.Forms.MenuItem ItemCopyNamespace;
  private TExceptionHandler ExceptionHandler;
  #region Fields
  /// <summary>
  /// Persisted input state: loaded in the constructor to fill the controls, written back and stored
  /// in Dispose.
  /// </summary>
  private TApplicationSts ApplicationSts;
  private TOptions Options;
  /// <summary>
  /// Supplies KnownTypes, which fills the search file, and KnownTypeHash, which Search uses to map
  /// each matched name to its namespaces.
  /// </summary>
  private TTypeList TypeList;
  /// <summary>
  /// Temp file holding one known type name per line; every full search runs agrep on it, and
  /// Dispose deletes it.
  /// </summary>
  private string TargetFilePath;
  #endregion
  
  // NOTE: The following procedure is required by the Windows Form Designer
  // It can be modified using the Windows Form Designer.  
  // Do not modify it using the code editor.
  private void InitializeComponent() {
    ResourceManager resources = new ResourceManager(typeof(TNamespaceSearchDialog));
    this.BorderExtender = new TBorderExtender();
    this.PanelInput = new System.Windows.Forms.Panel();
    this.BtnRefine = new System.Windows.Forms.Button();
    this.BtnSearch = new System.Windows.Forms.Button();
    this.TextTarget = new System.Windows.Forms.TextBox();
    this.Label2 = new System.Windows.Forms.Label();
    this.Label1 = new System.Windows.Forms.Label();
    this.RadioEnd = new System.Windows.Forms.RadioButton();
    this.RadioBegin = new System.Windows.Forms.RadioButton();
    this.UpDownErrorN = new System.Windows.Forms.NumericUpDown();
    this.PanelLists = new System.Windows.Forms.Panel();
    this.TabControl = new System.Windows.Forms.TabControl();
    this.ContextMenu = new System.Windows.Forms.ContextMenu();
    this.ItemPageDelete = new System.Windows.Forms.MenuItem();
    this.MenuItem1 = new System.Windows.Forms.MenuItem();
    this.ItemDeleteLines = new System.Windows.Forms.MenuItem();
    this.ItemDeleteNamespace = new System.Windows.Forms.MenuItem();
    this.MenuItem2 = new System.Windows.Forms.MenuItem();
    this.ItemCopyType = new System.Windows.Forms.MenuItem();
    this.ItemCopyNamespace = new System.Windows.Forms.MenuItem();
    this.TabPage0 = new System.Windows.Forms.TabPage();
    this.FrameList0 = new FrameList.TFrameList();
    this.ColumnHeader1 = new System.Windows.Forms.ColumnHeader();
    this.ColumnHeader2 = new System.Windows.Forms.ColumnHeader();
    this.ExceptionHandler = new TExceptionHandler();
    this.PanelInput.SuspendLayout();
    ((System.ComponentModel.ISupportInitialize)(this.UpDownErrorN)).BeginInit();
    this.PanelLists.SuspendLayout();
    this.TabControl.SuspendLayout();
    this.TabPage0.SuspendLayout();
    this.SuspendLayout();
    // 
    // BorderExtender
    // 
    // 
    // PanelInput
    // 
    this.BorderExtender.SetBorder3DStyle(this.PanelInput, Border3DStyle.SunkenOuter);
    this.PanelInput.Controls.Add(this.BtnRefine);
    this.PanelInput.Controls.Add(this.BtnSearch);
    this.PanelInput.Controls.Add(this.TextTarget);
    this.PanelInput.Controls.Add(this.Label2);
    this.PanelInput.Controls.Add(this.Label1);
    this.PanelInput.Controls.Add(this.RadioEnd);
    this.PanelInput.Controls.Add(this.RadioBegin);
    this.PanelInput.Controls.Add(this.UpDownErrorN);
    this.PanelInput.Dock = System.Windows.Forms.DockStyle.Top;
    this.PanelInput.DockPadding.All = 1;
    this.PanelInput.Location = new Point(0, 0);
    this.PanelInput.Name = "PanelInput";
    this.PanelInput.Size = new Size(508, 50);
    this.PanelInput.TabIndex = 0;
    // 
    // BtnRefine
    // 
    this.BtnRefine.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    this.BtnRefine.BackColor = Color.LightSteelBlue;
    this.BorderExtender.SetBorder3DStyle(this.BtnRefine, Border3DStyle.Adjust);
    this.BtnRefine.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
    this.BtnRefine.Location = new System.Drawing.Point(428, 26);
    this.BtnRefine.Name = "BtnRefine";
    this.BtnRefine.Size = new System.Drawing.Size(75, 22);
    this.BtnRefine.TabIndex = 7;
    this.BtnRefine.Text = "&Refine";
    this.BtnRefine.Click += new EventHandler(this.BtnRefine_Click);
    // 
    // BtnSearch
    // 
    this.BtnSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
    this.BtnSearch.BackColor = Color.LightSteelBlue;
    this.BorderExtender.SetBorder3DStyle(this.BtnSearch, Border3DStyle.Adjust);
    this.BtnSearch.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
    this.BtnSearch.Location = new System.Drawing.Point(428, 4);
    this.BtnSearch.Name = "BtnSearch";
    this.BtnSearch.Size = new System.Drawing.Size(75, 22);
    this.BtnSearch.TabIndex = 6;
    this.BtnSearch.Text = "&Search";
    this.BtnSearch.Click += new EventHandler(this.BtnSearch_Click);
    // 
    // TextTarget
    // 
    this.TextTarget.AutoSize = false;
    this.BorderExtender.SetBorder3DStyle(this.TextTarget, Border3DStyle.Adjust);
    this.TextTarget.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    this.TextTarget.Location = new Point(4, 24);
    this.TextTarget.Name = "TextTarget";
    this.TextTarget.Size = new Size(188, 20);
    this.TextTarget.TabIndex = 0;
    this.TextTarget.Text = "";
    this.TextTarget.TextChanged += new EventHandler(this.TextTarget_TextChanged);
    // 
    // Label2
    // 
    this.BorderExtender.SetBorder3DStyle(this.Label2, Border3DStyle.Adjust);
    this.Label2.Location = new System.Drawing.Point(170, 6);
    this.Label2.Name = "Label2";
    this.Label2.Size = new System.Drawing.Size(83, 16);
    this.Label2.TabIndex = 3;
    this.Label2.Text = "Accept Error &#";
    this.Label2.TextAlign = ContentAlignment.TopRight;
    // 
    // Label1
    // 
    this.BorderExtender.SetBorder3DStyle(this.Label1, Border3DStyle.Adjust);
    this.Label1.Location = new System.Drawing.Point(5, 6);
    this.Label1.Name = "Label1";
    this.Label1.Size = new System.Drawing.Size(100, 16);
    this.Label1.TabIndex = 1;
    this.Label1.Text = "Search &Target";
    // 
    // RadioEnd
    // 
    this.RadioEnd.AutoCheck = false;
    this.BorderExtender.SetBorder3DStyle(this.RadioEnd, Border3DStyle.Adjust);
    this.RadioEnd.CheckAlign = ContentAlignment.BottomCenter;
    this.RadioEnd.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
    this.RadioEnd.Location = new System.Drawing.Point(310, 4);
    this.RadioEnd.Name = "RadioEnd";
    this.RadioEnd.Size = new System.Drawing.Size(60, 32);
    this.RadioEnd.TabIndex = 5;
    this.RadioEnd.TabStop = true;
    this.RadioEnd.Text = "At &End";
    this.RadioEnd.TextAlign = ContentAlignment.TopLeft;
    this.RadioEnd.Click += new EventHandler(this.RadioEnd_Click);
    // 
    // RadioBegin
    // 
    this.RadioBegin.AutoCheck = false;
    this.BorderExtender.SetBorder3DStyle(this.RadioBegin, Border3DStyle.Adjust);
    this.RadioBegin.CheckAlign = ContentAlignment.BottomCenter;
    this.RadioBegin.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
    this.RadioBegin.Location = new System.Drawing.Point(260, 4);
    this.RadioBegin.Name = "RadioBegin";
    this.RadioBegin.Size = new System.Drawing.Size(76, 32);
    this.RadioBegin.TabIndex = 4;
    this.RadioBegin.TabStop = true;
    this.RadioBegin.Text = "At &Begin";
    this.RadioBegin.TextAlign = ContentAlignment.TopLeft;
    this.RadioBegin.Click += new EventHandler(this.RadioBegin_Click);
    // 
    // UpDownErrorN
    // 
    this.BorderExtender.SetBorder3DStyle(this.UpDownErrorN, Border3DStyle.Adjust);
    this.UpDownErrorN.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
    this.UpDownErrorN.Location = new System.Drawing.Point(206, 24);
    this.UpDownErrorN.Name = "UpDownErrorN";
    this.UpDownErrorN.Size = new System.Drawing.Size(48, 20);
    this.UpDownErrorN.TabIndex = 2;
    // 
    // PanelLists
    // 
    this.BorderExtender.SetBorder3DStyle(this.PanelLists, Border3DStyle.SunkenOuter);
    this.PanelLists.Controls.Add(this.TabControl);
    this.PanelLists.Dock = System.Windows.Forms.DockStyle.Fill;
    this.PanelLists.Location = new Point(0, 50);
    this.PanelLists.Name = "PanelLists";
    this.PanelLists.Size = new Size(508, 305);
    this.PanelLists.TabIndex = 1;
    // 
    // TabControl
    // 
    this.BorderExtender.SetBorder3DStyle(this.TabControl, Border3DStyle.Adjust);
    this.TabControl.ContextMenu = this.ContextMenu;
    this.TabControl.Controls.Add(this.TabPage0);
    this.TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
    this.TabControl.Location = new Point(0, 0);
    this.TabControl.Name = "TabControl";
    this.TabControl.Padding = new Point(3, 3);
    this.TabControl.SelectedIndex = 0;
    this.TabControl.Size = new Size(508, 305);
    this.TabControl.TabIndex = 0;
    this.TabControl.TabStop = false;
    // 
    // ContextMenu
    // 
    this.ContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
          this.ItemPageDelete,
          this.MenuItem1,
          this.ItemDeleteLines,
          this.ItemDeleteNamespace,
          this.MenuItem2,
          this.ItemCopyType,
          this.ItemCopyNamespace});
    this.ContextMenu.Popup += new EventHandler(this.ContextMenu_Popup);
    // 
    // ItemPageDelete
    // 
    this.ItemPageDelete.Index = 0;
    this.ItemPageDelete.Text = "&Delete Page";
    this.ItemPageDelete.Click += new EventHandler(this.ItemPageDelete_Click);
    // 
    // MenuItem1
    // 
    this.MenuItem1.Index = 1;
    this.MenuItem1.Text = "-";
    // 
    // ItemDeleteLines
    // 
    this.ItemDeleteLines.Index = 2;
    this.ItemDeleteLines.Text = "Delete Selected &Lines";
    this.ItemDeleteLines.Click += new EventHandler(this.ItemDeleteLines_Click);
    // 
    // ItemDeleteNamespace
    // 
    this.ItemDeleteNamespace.Index = 3;
    this.ItemDeleteNamespace.Text = "Delete &Selected Namespace";
    this.ItemDeleteNamespace.Click += new EventHandler(this.ItemDeleteNamespace_Click);
    // 
    // MenuItem2
    // 
    this.MenuItem2.Index = 4;
    this.MenuItem2.Text = "-";
    // 
    // ItemCopyType
    // 
    this.ItemCopyType.Index = 5;
    this.ItemCopyType.Text = "Copy &Type to Clipboard";
    this.ItemCopyType.Click += new EventHandler(this.ItemCopyType_Click);
    // 
    // ItemCopyNamespace
    // 
    this.ItemCopyNamespace.Index = 6;
    this.ItemCopyNamespace.Text = "Copy &Namespace to Clipboard";
    this.ItemCopyNamespace.Click += new EventHandler(this.ItemCopyNamespace_Click);
    // 
    // TabPage0
    // 
    this.BorderExtender.SetBorder3DStyle(this.TabPage0, Border3DStyle.Adjust);
    this.TabPage0.Controls.Add(this.FrameList0);
    this.TabPage0.DockPadding.All = 1;
    this.TabPage0.Location = new Point(4, 22);
    this.TabPage0.Name = "TabPage0";
    this.TabPage0.Size = new Size(500, 279);
    this.TabPage0.TabIndex = 0;
    // 
    // FrameList0
    // 
    this.BorderExtender.SetBorder3DStyle(this.FrameList0, Border3DStyle.SunkenOuter);
    this.FrameList0.Dock = System.Windows.Forms.DockStyle.Fill;
    this.FrameList0.Location = new Point(1, 1);
    this.FrameList0.Name = "FrameList0";
    this.FrameList0.Size = new Size(498, 277);
    this.FrameList0.TabIndex = 0;
    // 
    // ColumnHeader1
    // 
    this.ColumnHeader1.Width = 250;
    // 
    // ColumnHeader2
    // 
    this.ColumnHeader2.Width = 348;
    // 
    // ExceptionHandler
    // 
    this.ExceptionHandler.ExitOnError = false;
    this.ExceptionHandler.SimpleMessageBox = false;
    // 
    // TNamespaceSearchDialog
    // 
    this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
    this.ClientSize = new System.Drawing.Size(508, 355);
    this.Controls.Add(this.PanelLists);
    this.Controls.Add(this.PanelInput);
    this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
    this.MinimumSize = new System.Drawing.Size(487, 300);
    this.Name = "TNamespaceSearchDialog";
    this.PanelInput.ResumeLayout(false);
    ((System.ComponentModel.ISupportInitialize)(this.UpDownErrorN)).EndInit();
    this.PanelLists.ResumeLayout(false);
    this.TabControl.ResumeLayout(false);
    this.TabPage0.ResumeLayout(false);
    this.ResumeLayout(false);

  }
  #region Constructor
  public TNamespaceSearchDialog() {
    this.InitializeComponent();
    this.Text = Application.ProductName;
    this.BtnSearch.Enabled = false;
    this.BtnRefine.Enabled = false;
    #region ApplicationSts
    // Setting the target text below fires TextTarget_TextChanged, which enables Search again when
    // the restored text is not blank.
    this.ApplicationSts = TApplicationSts.Load(typeof(TApplicationSts));
    this.TextTarget.Text = this.ApplicationSts.Target;
    this.UpDownErrorN.Value = this.ApplicationSts.ErrorN;
    this.RadioBegin.Checked = this.ApplicationSts.Begin;
    this.RadioEnd.Checked = this.ApplicationSts.End;
    #endregion
    #region Command Args
    string[] Args = System.Environment.GetCommandLineArgs();
    // Args[0] is the executable, so an upper bound above 0 means at least one argument; a
    // non-empty first argument replaces the restored target.
    if(Args.GetUpperBound(0) > 0 && String.Compare(Args[1], "", true) != 0) {
      this.TextTarget.Text = Args[1];
    }
    #endregion
    #region Options
    this.Options = TOptions.Load(typeof(TOptions));
    #endregion
    #region KnownType
    this.TypeList = TTypeList.Load(typeof(TTypeList), this.Options.TypeListPath);
    #endregion
    #region Target File
    this.TargetFilePath = Path.GetTempFileName();
    StreamWriter SW = new StreamWriter(this.TargetFilePath);
    try {
      foreach (object EnumItm in this.TypeList.KnownTypes){
        string EnumStr = EnumItm as string;
        // Args is reused here for the comma-separated fields of one entry.
        Args = EnumStr.Split(',');
        // Entries whose last field is "@" are kept out of the file, so agrep can never match them:
        // "Foo,Bar" writes Foo, "Foo,@" writes nothing, and a one-field "Foo" is written.
        if(String.Compare(Args[Args.GetUpperBound(0)], "@") != 0)
          SW.WriteLine(Args[0]);
      }
    }
    finally {
      SW.Close();
      TObjectHelper.Free(SW);
    }
    #endregion
  }
  #endregion
  /// <summary>
  /// The kept window size is set once the form has scaled itself to its font, so that it stays as
  /// kept.
  /// </summary>
  protected override void OnLoad(EventArgs e) {
    base.OnLoad(e);
    this.Size = this.ApplicationSts.MainFormSize;
  }
  #region Event Handler
  /// <summary>
  /// AutoCheck is off, so clicking a checked option clears it and the user can leave both options
  /// unset. On mono a click toggles the option before Click runs even so: that is undone first.
  /// </summary>
  private void RadioBegin_Click(object sender, System.EventArgs e){
    if(Type.GetType("Mono.Runtime") != null) this.RadioBegin.Checked = !this.RadioBegin.Checked;
    if(this.RadioBegin.Checked) {
      // ラジオボタンが選択されている時は
      // ラジオボタンを解除する。
      this.RadioBegin.Checked = false;
    }
    else {
      // ラジオボタンが選択されていない時は
      // すべてのラジオボタンのチェックを解除し
      // このラジオボタンを選択する
      this.RadioEnd.Checked = false;
      this.RadioBegin.Checked = true;
    }
  }

  /// <summary>
  /// Mirrors RadioBegin_Click with the two options swapped, so at most one is checked.
  /// </summary>
  private void RadioEnd_Click(object sender, System.EventArgs e){
    if(Type.GetType("Mono.Runtime") != null) this.RadioEnd.Checked = !this.RadioEnd.Checked;
    if(this.RadioEnd.Checked) {
      // ラジオボタンが選択されている時は
      // ラジオボタンを解除する。
      this.RadioEnd.Checked = false;
    }
    else {
      // ラジオボタンが選択されていない時は
      // すべてのラジオボタンのチェックを解除し
      // このラジオボタンを選択する
      this.RadioEnd.Checked = true;
      this.RadioBegin.Checked = false;
    }
  }

  private void BtnSearch_Click(object sender, System.EventArgs e){
    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
    // The first page is the full-search page, and its tab shows the target searched.
    this.TabPage0.Text = this.TextTarget.Text.Trim();
    this.FrameList0.ListResults.Items.Clear();
    this.FrameList0.ListResults.BeginUpdate();
    try {
      this.Search(
        this.TextTarget.Text.Trim(),
        this.TargetFilePath,
        this.FrameList0.ListResults
      );
    }
    finally {
      this.FrameList0.ListResults.EndUpdate();
      System.Windows.Forms.Cursor.Current = Cursors.Default;
    }
    // The row count has changed, and Refine's enabled state depends on the first page having rows.
    this.TextTarget_TextChanged(null, null);
  }

  private void BtnRefine_Click(object sender, System.EventArgs e){
    System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
    ListViewItem Item;
    // The current page's list must be taken before AddPage, because AddPage selects the new page.
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    ListView Rslt = (this.AddPage(this.TextTarget.Text.Trim()).Controls[0] as TFrameList).ListResults;
    string FilePath = Path.GetTempFileName();
    StreamWriter SW;
    SW = new StreamWriter(FilePath);
    try {
      // Only the selected rows' type names go into the file, so agrep searches just those; with no
      // selection the file is empty.
      foreach (object EnumItm in List.SelectedItems){
        Item = EnumItm as ListViewItem;
        SW.WriteLine(Item.Text);
      }
    }
    finally {
      SW.Close();
      TObjectHelper.Free(SW);
    }

    Rslt.BeginUpdate();
    try {
      this.Search(
        this.TextTarget.Text.Trim(),
        FilePath,
        Rslt
      );
    }
    finally {
      // The temp file is deleted even when the search throws.
      File.Delete(FilePath);
      Rslt.EndUpdate();
      System.Windows.Forms.Cursor.Current = Cursors.Default;
    }
  }

  private void ItemPageDelete_Click(object sender, System.EventArgs e){
    RemovePage(this.TabControl.SelectedIndex);
  }

  private void ContextMenu_Popup(object sender, System.EventArgs e){
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    // The first page is never deleted, so Search always has FrameList0 to fill.
    this.ItemPageDelete.Enabled
      = (this.TabControl.SelectedIndex != 0);
    this.ItemDeleteLines.Enabled
      = (List.SelectedItems.Count > 0);
    // Deleting by namespace and both copy items read SelectedItems[0], so they need exactly one
    // selected row.
    this.ItemDeleteNamespace.Enabled
      = (List.SelectedItems.Count == 1);
    this.ItemCopyType.Enabled
      = (List.SelectedItems.Count == 1);
    this.ItemCopyNamespace.Enabled
      = (List.SelectedItems.Count == 1);
  }

  private void TextTarget_TextChanged(object sender, System.EventArgs e){
    // Search needs a non-blank target; Refine also needs rows on the first page, whichever page is
    // selected.
    this.BtnSearch.Enabled
      = String.Compare(this.TextTarget.Text.Trim(), "") != 0;
    this.BtnRefine.Enabled
      = String.Compare(this.TextTarget.Text.Trim(), "") != 0
        && this.FrameList0.ListResults.Items.Count > 0;
  }

  private void ItemDeleteLines_Click(object sender, System.EventArgs e){
    ListViewItem Item;
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    // A copy is walked: on mono the live collection skips the row after each one removed.
    foreach (object EnumItm in new System.Collections.ArrayList(List.SelectedItems)){
      Item = EnumItm as ListViewItem;
      Item.Remove();
    }
    this.TextTarget_TextChanged(null, null);
  }

  private void ItemDeleteNamespace_Click(object sender, System.EventArgs e){
    ListViewItem Item;
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    // Column 1 holds the namespace; every row of this page with that namespace, compared
    // case-insensitively, is removed, including rows of other types.
    string Namespace = List.SelectedItems[0].SubItems[1].Text;
    foreach (object EnumItm in new System.Collections.ArrayList(List.Items)){
      Item = EnumItm as ListViewItem;
      if(String.Compare (Item.SubItems[1].Text, Namespace, true) == 0)
        Item.Remove();
    }
    this.TextTarget_TextChanged(null, null);
  }

  private void ItemCopyNamespace_Click(object sender, System.EventArgs e){
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    System.Windows.Forms.Clipboard.SetDataObject(
      List.SelectedItems[0].SubItems[1].Text,
      true
    );
  }

  private void ItemCopyType_Click(object sender, System.EventArgs e){
    ListView List = (this.TabControl.SelectedTab.Controls[0] as TFrameList).ListResults;
    System.Windows.Forms.Clipboard.SetDataObject(
      List.SelectedItems[0].SubItems[0].Text,
      true
    );
  }
  #endregion
  #region Main Methods
  protected override void Dispose(bool Disposing) {
    if(Disposing) {
      this.ApplicationSts.Target = this.TextTarget.Text;
      // The typed count is taken first so the stored ErrorN matches what the user sees.
      this.TakeTypedErrorN();
      this.ApplicationSts.ErrorN = (int)this.UpDownErrorN.Value;
      this.ApplicationSts.Begin = this.RadioBegin.Checked;
      this.ApplicationSts.End = this.RadioEnd.Checked;
      this.ApplicationSts.MainFormSize = this.Size;
      this.ApplicationSts.Store();
      File.Delete(this.TargetFilePath);
      if(Components != null) {
        Components.Dispose();
      }
    }
    base.Dispose(Disposing);
  }
  /// <summary>
  /// mono's up-down takes a typed count only on Return; it is taken here, as .NET's Value does.
  /// </summary>
  private void TakeTypedErrorN() {
    typeof(UpDownBase).GetMethod("ValidateEditText", System.Reflection.BindingFlags.Instance
      | System.Reflection.BindingFlags.NonPublic).Invoke(this.UpDownErrorN, null);
  }
  private string Run(string ExeName, string Pars) {
    string Result;
    var Process = new Process();
    try {
      Process.StartInfo.UseShellExecute = false;
      Process.StartInfo.FileName = ExeName;
      Process.StartInfo.Arguments = Pars;
      Process.StartInfo.CreateNoWindow = true;
      Process.StartInfo.RedirectStandardOutput = true;
      Process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
      Process.Start();
      // All output is read before WaitForExit, so a child writing more than the pipe buffer cannot
      // block waiting for a reader.
      Result = Process.StandardOutput.ReadToEnd();
      Process.WaitForExit();
    }
    finally {
      Process.Close();
      TObjectHelper.Free(Process);
    }
    return Result;
  }

  private void Search(string Target, string TargetFilePath, ListView ListResults) {
    // Value is read into the arguments below, so any typed count must be taken first.
    this.TakeTypedErrorN();
    if(this.RadioBegin.Checked) {
      Target = "^" + Target;
    }
    else if(this.RadioEnd.Checked) {
      Target = Target + "$";
    }
    string ExeName = "agrep.exe";
    // Each double quote and the backslashes before it are escaped for the command line: a"b
    // becomes a\"b, and a\"b becomes a\\\"b.
    string QuotedTarget = Regex.Replace(Target, @"(\\*)""", @"$1$1\""");
    // Trailing backslashes are doubled because a closing quote follows them: abc\ becomes abc\\,
    // so the quote still ends the argument.
    QuotedTarget = Regex.Replace(QuotedTarget, @"(\\+)$", "$1$1");
    string Pars = String.Format("-ih{0} \"{1}\" \"{2}\"",
      this.UpDownErrorN.Value,
      QuotedTarget,
      TargetFilePath
    );


    int EnumIdx;
    ListViewItem Item;
    StringReader SR;
    string Line, NamespaceName;
    string[] Namespaces;
    System.Collections.Generic.HashSet<string> Listed = new System.Collections.Generic.HashSet<string>();

    // Run blocks until agrep exits; the callers show the wait cursor meanwhile.
    SR = new StringReader (this.Run(ExeName, Pars));
    Line = SR.ReadLine();
    while(Line != null) {
          // Every output line is processed, the last one too. The hash is looked up by the
          // upper-cased matched name, so lookup is case-insensitive.
          // Lines with no entry or a name listed already are skipped, and an entry holding
          // several comma-separated namespaces adds one row per namespace.
          NamespaceName = this.TypeList.KnownTypeHash[Line.ToUpper()] as string;
          if(NamespaceName != null && Listed.Add(Line.ToUpper())) {
            Namespaces = NamespaceName.Split(',');
            // A name mapped to "A,B" adds two rows, (Foo, A) and (Foo, B).
            for(EnumIdx = 0; EnumIdx <= Namespaces.GetUpperBound(0); ++EnumIdx) {
              NamespaceName = Namespaces[EnumIdx];
              Item = ListResults.Items.Add (Line);
              Item.SubItems.Add(NamespaceName);
            }
          }
        Line = SR.ReadLine();
    }
  }
  //
  // ページを追加
  //
  private TabPage AddPage(string Target) {
    TabPage TabPage = new TabPage();
    TabPage.Text = Target;

    TFrameList FrameList = new TFrameList();
    TabPage.Controls.Add(FrameList);
    // The page is added before its frame's layout is set, and the ResumeLayout calls below apply
    // it.
    this.TabControl.TabPages.Add(TabPage);

    //ページの子コントロールを初期化
    TabPage.DockPadding.All = 1;

    // TFrameList フレームのプロパティを設定
    this.BorderExtender.SetBorder3DStyle(FrameList, Border3DStyle.SunkenOuter);
    FrameList.Dock = System.Windows.Forms.DockStyle.Fill;
    FrameList.Location = new Point(1, 1);

    // TabControl のレイアウトを再計算
    this.TabControl.ResumeLayout(false);
    TabPage.ResumeLayout(false);

    this.ResumeLayout(false);
    //戻ると, ページリストの先頭に移動してしまうので, これを防ぐ
    this.Size = new Size(this.Size.Width + 1, this.Size.Height);
    // The new page is selected, so Refine and the context menu act on it next.
    this.TabControl.SelectedIndex = this.TabControl.TabPages.Count - 1;
    this.Size = new Size(this.Size.Width - 1, this.Size.Height);
    return TabPage;
  }
  //
  // ページを削除
  //
  private void RemovePage(int Index) {
    TabPage TabPage = this.TabControl.TabPages[Index];
    // The page is removed from the tab control at once, so SelectedTab no longer points to it.
    this.TabControl.TabPages.RemoveAt(Index);
    // Freed once the message in hand is done: mono still hands the page's list the mouse-up of
    // the context menu's click.
    this.BeginInvoke(new MethodInvoker(delegate { TObjectHelper.Free(TabPage); }));
  }
  #endregion
}
}
