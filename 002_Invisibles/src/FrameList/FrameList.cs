/*
 * A user control that fills itself with a two-column details list, keeps the second column
 * stretched to the control's width on resize, and sorts the rows once by whichever column header
 * is clicked, comparing that column's text.
 */
namespace FrameList
{
	using System;
	using Borland.Delphi;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using System.Collections;
	using System.Drawing;


	[TUnitName("FrameList")]
	public class TFrameList : System.Windows.Forms.UserControl
	{
	private System.ComponentModel.IContainer components;
	private System.Windows.Forms.ColumnHeader ColumnTypes;
	private System.Windows.Forms.ColumnHeader ColumnNamespaces;

	public ListView ListResults;


	private void InitializeComponent() 
	{
	this.ListResults = new System.Windows.Forms.ListView();
	this.ColumnTypes = new System.Windows.Forms.ColumnHeader();
	this.ColumnNamespaces = new System.Windows.Forms.ColumnHeader();
	this.SuspendLayout();
	// 
	// ListResults
	// 	
	this.ListResults.AutoArrange = false;
	this.ListResults.BorderStyle = System.Windows.Forms.BorderStyle.None;
	this.ListResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
									this.ColumnTypes,
									this.ColumnNamespaces});
	this.ListResults.Dock = System.Windows.Forms.DockStyle.Fill;
	this.ListResults.FullRowSelect = true;
	this.ListResults.GridLines = true;
	this.ListResults.HideSelection = false;
	this.ListResults.LabelWrap = false;
	this.ListResults.Location = new System.Drawing.Point(0, 0);
	this.ListResults.Name = "ListResults";
	this.ListResults.Size = new System.Drawing.Size(496, 228);
	this.ListResults.TabIndex = 0;
	this.ListResults.View = System.Windows.Forms.View.Details;
	this.ListResults.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.ListResults_ColumnClick);
	// 
	// ColumnTypes
	//   
	this.ColumnTypes.Text = "Types";
	this.ColumnTypes.Width = 220;
	// 
	// ColumnNamespaces
	// 	
	this.ColumnNamespaces.Text = "Namespaces";
	this.ColumnNamespaces.Width = 270;
	// 
	// TFrameList
	// 	
	this.Controls.Add(this.ListResults);
	this.Name = "TFrameList";
	this.Size = new System.Drawing.Size(496, 228);
	this.SizeChanged += new System.EventHandler(this.TFrameList_SizeChanged);
	this.ResumeLayout(false);

	}


		/// <summary>
		/// The second column takes whatever width the first leaves; for example, a 496-pixel list
		/// with a 220-pixel first column gets a 276-pixel second column.
		/// </summary>
		private void TFrameList_SizeChanged(object sender, System.EventArgs e)
		{
			ListView LV = this.ListResults;
			(LV.Columns[1].Width) = LV.Size.Width - (LV.Columns[0].Width);
		}

		private void ListResults_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			ListView List = ((ListView)sender);
			List.BeginUpdate();
			List.ListViewItemSorter = new TListViewItemComparer(e.Column);
			// Setting the sorter sorts at once, and clearing it right after keeps that order
			// without re-sorting items added later.
			List.ListViewItemSorter = null;
			List.EndUpdate();
		}


		protected override void Dispose(bool Disposing) 
		{
			if( (Disposing) && (components != null) ) 
			{
				components.Dispose();
			}
			base.Dispose( Disposing );
		}


	public TFrameList()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

	}

	class TListViewItemComparer : System.Collections.IComparer 
	{
		/// <summary>
		/// Index into each item's SubItems; 0 is the item's own text.
		/// </summary>
		int Column;

		public int Compare(object X, object Y) 
		{
			// Culture-sensitive string comparison, so the order is ascending only.
			int Result = System.String.Compare((X as ListViewItem).SubItems[Column].Text, (Y as ListViewItem).SubItems[Column].Text);
			return Result;
		}

		public TListViewItemComparer() 
		{
			Column = 0;
		}

		public TListViewItemComparer(int Column) 
		{
			this.Column = Column;
		}
	}
}
