// Stand-in for the third-party menu bar library TD.SandBar (not available): only the members that
// 004_Main and 005_Main call, built on Windows Forms ToolStrip menus. A MenuBar is a MenuStrip, its
// MenuBarItems open their MenuButtonItems, BeforePopup fires before a menu opens, Activate fires when
// an item is clicked, and a ContextMenuBarItem set with SetSandBarMenu opens on right click.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TD.SandBar
{
	public class MenuPopupEventArgs : EventArgs
	{
	}

	/// <summary>An item that a MenuBar holds in its Buttons.</summary>
	public class ToolbarItemBase : ToolStripMenuItem
	{
		internal MenuItemBase FParent;
		private bool FBeginGroup;

		/// <summary>A separator goes before the item in its menu.</summary>
		public bool BeginGroup
		{
			get { return FBeginGroup; }
			set
			{
				FBeginGroup = value;
				if (FParent != null)
					FParent.Regroup();
			}
		}
	}

	public class MenuItemBase : ToolbarItemBase
	{
		public delegate void BeforePopupEventHandler(object sender, MenuPopupEventArgs e);

		public event BeforePopupEventHandler BeforePopup;
		public event EventHandler Activate;
		private MenuItemCollection FMenuItems;

		public MenuItemBase()
		{
			FMenuItems = new MenuItemCollection(this);
			DropDownOpening += new EventHandler(DropDownOpeningHandler);
		}

		public MenuItemCollection MenuItems
		{
			get { return FMenuItems; }
		}

		internal void DropDownOpeningHandler(object sender, EventArgs e)
		{
			OnBeforePopup(new MenuPopupEventArgs());
		}

		protected virtual void OnBeforePopup(MenuPopupEventArgs e)
		{
			if (BeforePopup != null)
				BeforePopup(this, e);
		}

		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (Activate != null)
				Activate(this, e);
		}

		/// <summary>Puts the menu items, with a separator before each that begins a group, into the drop-down.</summary>
		internal void Regroup()
		{
			ToolStripItemCollection Items = PopupItems;
			Items.Clear();
			foreach (MenuButtonItem Item in FMenuItems)
			{
				if (Item.BeginGroup && Items.Count > 0)
					Items.Add(new ToolStripSeparator());
				Items.Add(Item);
			}
		}

		/// <summary>The items of the menu that opens.</summary>
		internal virtual ToolStripItemCollection PopupItems
		{
			get { return DropDownItems; }
		}
	}

	public class MenuItemCollection : CollectionBase
	{
		private MenuItemBase FOwner;

		internal MenuItemCollection(MenuItemBase Owner)
		{
			FOwner = Owner;
		}

		public void AddRange(MenuButtonItem[] Items)
		{
			foreach (MenuButtonItem Item in Items)
			{
				Item.FParent = FOwner;
				List.Add(Item);
			}
			FOwner.Regroup();
		}
	}

	/// <summary>A menu command.</summary>
	public class MenuButtonItem : MenuItemBase
	{
	}

	/// <summary>A top-level menu of a MenuBar.</summary>
	public class MenuBarItem : MenuItemBase
	{
	}

	/// <summary>A menu that a MenuBar keeps out of sight and opens on right click of the controls
	/// it was set to with SetSandBarMenu.</summary>
	public class ContextMenuBarItem : MenuBarItem
	{
		// A menu of its own rather than the item's drop-down: it has no owner item on a bar.
		internal ContextMenuStrip FContextMenu;

		public ContextMenuBarItem()
		{
			FContextMenu = new ContextMenuStrip();
			FContextMenu.Opening += new CancelEventHandler(OpeningHandler);
		}

		internal override ToolStripItemCollection PopupItems
		{
			get { return FContextMenu.Items; }
		}

		internal void OpeningHandler(object sender, CancelEventArgs e)
		{
			OnBeforePopup(new MenuPopupEventArgs());
		}
	}

	public class ToolbarItemCollection : CollectionBase
	{
		private MenuBar FOwner;

		internal ToolbarItemCollection(MenuBar Owner)
		{
			FOwner = Owner;
		}

		public void AddRange(ToolbarItemBase[] Items)
		{
			foreach (ToolbarItemBase Item in Items)
			{
				List.Add(Item);
				if (!(Item is ContextMenuBarItem))
					FOwner.Items.Add(Item);
			}
		}
	}

	/// <summary>The menu bar of a form.</summary>
	public class MenuBar : MenuStrip
	{
		private ToolbarItemCollection FButtons;

		public MenuBar()
		{
			FButtons = new ToolbarItemCollection(this);
		}

		public ToolbarItemCollection Buttons
		{
			get { return FButtons; }
		}

		public bool AddRemoveButtonsVisible;
		public Guid Guid;
		public bool Movable;
		public bool Tearable;

		/// <summary>Opens Menu when Control is right-clicked.</summary>
		public void SetSandBarMenu(Control Control, ContextMenuBarItem Menu)
		{
			Control.ContextMenuStrip = Menu.FContextMenu;
		}
	}

	/// <summary>A dock area of the form that holds bars.</summary>
	public class ToolBarContainer : Panel
	{
		public SandBarManager Manager;
	}

	/// <summary>Renders the bars in the Office look.</summary>
	public class Office2002Renderer : ToolStripProfessionalRenderer
	{
	}

	/// <summary>Ties the dock areas of a form together and renders its bars.</summary>
	public class SandBarManager : Component
	{
		public ToolBarContainer TopContainer;
		public ToolBarContainer BottomContainer;
		public ToolBarContainer LeftContainer;
		public ToolBarContainer RightContainer;
		public Form OwnerForm;
		private ToolStripRenderer FRenderer;

		public ToolStripRenderer Renderer
		{
			get { return FRenderer; }
			set
			{
				FRenderer = value;
				ToolStripManager.Renderer = value;
			}
		}
	}
}
