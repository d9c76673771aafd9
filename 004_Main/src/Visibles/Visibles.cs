using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Borland.Delphi;
using Visibles;

namespace Visibles
{
	/// <summary>
	/// Adds sunken and raised borders to the controls of a form.
	/// Great for when you want neither border in a TextBox (for example).
	/// </summary>
    [System.Drawing.ToolboxBitmapAttribute(typeof(TBorderExtender), "TBorderExtender.bmp")]
    [ProvideProperty("Border3DStyle", typeof(Control))]
	[TUnitName("Visibles.BorderExtender")]
	public class TBorderExtender : global::System.ComponentModel.Component, global::System.ComponentModel.IExtenderProvider
	{
		/// <summary>
		/// Maps each extended control to its chosen Border3DStyle. A control with no entry reads
		/// back as Adjust, which means no border is drawn.
		/// </summary>
		internal Hashtable FBorder3DStyle;
		/// <summary>
		/// Maps each non-Panel control to the parent it was last hooked to, so ParentChangedHandler
		/// can unhook the old parent. Panels are stored with a null value because they paint their
		/// own border.
		/// </summary>
		internal Hashtable Parents;
		internal void PaintHandler(Object Sender, PaintEventArgs e)
		{
			Control CtlSender = (Control) Sender;
			Border3DStyle Border = GetBorder3DStyle(CtlSender);
			if (Border != Border3DStyle.Adjust)
				ControlPaint.DrawBorder3D(e.Graphics, CtlSender.ClientRectangle, Border);
		}
		internal void ParentPaintHandler(Object Sender, PaintEventArgs e)
		{
			Control CtlSender = (Control) Sender;
			for (int i = 0; i < CtlSender.Controls.Count; i++)
			{
				Control Ctl = CtlSender.Controls[i];
				if (Ctl != null)
				if (Parents[Ctl] != null)
				{
					Border3DStyle Border = GetBorder3DStyle(Ctl);
					if (Border != Border3DStyle.Adjust)
					{
						// The child's display rectangle is taken to screen coordinates and then
						// into the parent's client coordinates, so the border lands around the
						// child on the parent's surface.
						Rectangle R = CtlSender.RectangleToClient(Ctl.RectangleToScreen(Ctl.DisplayRectangle));
						switch (Border)
						{
							case Border3DStyle.RaisedOuter:
							case Border3DStyle.SunkenOuter:
							case Border3DStyle.RaisedInner:
							case Border3DStyle.SunkenInner:
							case Border3DStyle.Flat:
								// Single-line styles are drawn one pixel outside the child, so the
								// border is not hidden under the child.
								R = Rectangle.Inflate(R, 1, 1);
								break;
							case Border3DStyle.Raised:
							case Border3DStyle.Etched:
							case Border3DStyle.Bump:
							case Border3DStyle.Sunken:
								// Two-line styles need two pixels. For example, a child at 10,10
								// sized 50x20 gets a border rectangle at 8,8 sized 54x24.
								R = Rectangle.Inflate(R, 2, 2);
								break;
						}
						ControlPaint.DrawBorder3D(e.Graphics, R, Border);
					}
				}
			}
		}
		internal void ParentResizeHandler(Object Sender, EventArgs e)
		{
			((Control) Sender).Invalidate();
		}
		internal void ResizeHandler(Object Sender, EventArgs e)
		{
			((Control) Sender).Invalidate();
		}
		internal void DockChangedHandler(Object Sender, EventArgs e)
		{
			Control C = (Control) Sender;
			// An undocked control needs no room on its parent, so the padding it was given goes.
			if (C.Dock == DockStyle.None && C.Parent is ScrollableControl)
				((ScrollableControl) C.Parent).DockPadding.All = 0;
			// Setting the same style again redoes the parent's dock padding for the new Dock
			// value.
			SetBorder3DStyle(Sender, GetBorder3DStyle(Sender));
		}
		internal void ParentChangedHandler(Object Sender, EventArgs e)
		{
			Control C = (Control) Sender;
			Control P = (Control) Parents[C];
			if (P != null)
			{
				// The old parent is unhooked before the new parent is hooked. Without this, the
				// old parent would keep drawing a border for a child it no longer holds.
				Parents[C] = null;
				P.Paint -= new PaintEventHandler(this.ParentPaintHandler);
				P.Resize -= new EventHandler(this.ParentResizeHandler);
				if (P is ScrollableControl && C.Dock != DockStyle.None)
				{
					ScrollableControl S = (ScrollableControl) P;
					// The padding that made room for a docked child's border is cleared on the old
					// parent.
					S.DockPadding.All = 0;
					S.Invalidate();
				}
			}
			if (C.Parent != null)
			{
				Parents[C] = C.Parent;
				if (C.Parent is ScrollableControl && C.Dock != DockStyle.None)
				{
					ScrollableControl S = (ScrollableControl) C.Parent;
					// A docked child fills the parent, so the parent's padding must match the
					// border width. Adjust gets 0, single-line styles 1, two-line styles 2.
					switch (GetBorder3DStyle(C))
					{
						case Border3DStyle.Adjust:
							S.DockPadding.All = 0;
							break;
						case Border3DStyle.RaisedOuter:
						case Border3DStyle.SunkenOuter:
						case Border3DStyle.RaisedInner:
						case Border3DStyle.SunkenInner:
						case Border3DStyle.Flat:
							S.DockPadding.All = 1;
							break;
						case Border3DStyle.Raised:
						case Border3DStyle.Etched:
						case Border3DStyle.Bump:
						case Border3DStyle.Sunken:
							S.DockPadding.All = 2;
							break;
					}
					S.Invalidate();
				}
				C.Parent.Paint += new PaintEventHandler(this.ParentPaintHandler);
				C.Parent.Resize += new EventHandler(this.ParentResizeHandler);
			}
		}
		/// <summary>
		/// Detaches the event handlers used to keep track of the border style of the controls in a form.
		/// </summary>
        protected override void Dispose(bool disposing)
		{
            if (disposing)
			{
				// Only controls that still have a style are in this table, because Adjust removes
				// the entry.
				foreach (Control C in FBorder3DStyle.Keys)
				{
					C.Paint -= new PaintEventHandler(this.PaintHandler);
					C.Resize -= new EventHandler(this.ResizeHandler);
					C.ParentChanged -= new EventHandler(this.ParentChangedHandler);
					C.DockChanged -= new EventHandler(this.DockChangedHandler);
					if (C.Parent != null)
					{
						C.Parent.Paint -= new PaintEventHandler(this.ParentPaintHandler);
						C.Parent.Resize -= new EventHandler(this.ParentResizeHandler);
					}
				}
			}
			base.Dispose(disposing);
		}
		/// <summary>
        /// Initializes <see cref="TBorderExtender"/> class instance.
        /// </summary>
        public TBorderExtender()
		{
			FBorder3DStyle = new Hashtable();
			Parents = new Hashtable();
		}
		/// <summary>
		/// Tweaks a Color with respect to each component using the same delta.
		/// </summary>
		/// <param name="Color">The Color to be changed.</param>
		/// <param name="Delta">The amount to be added to / subtracted from the RGB values.</param>
		/// <returns>Returns a Color object.</returns>
		public Color TweakColor(Color Color, int Delta)
		{
			// Each channel is clamped to 0..255, so a large delta saturates. For example, R=250
			// with Delta 10 gives 255. Alpha is kept as it is.
			Color Result = Color.FromArgb(
				Color.A,
				Math.Max(Math.Min(Color.R + Delta, 255), 0),
				Math.Max(Math.Min(Color.G + Delta, 255), 0),
				Math.Max(Math.Min(Color.B + Delta, 255), 0));
			return Result;
		}
		/// <summary>
		/// Tweaks a Color with respect to each component using the specified delta.
		/// </summary>
		/// <param name="Color">The Color to be changed.</param>
		/// <param name="RDelta">The amount to be added to / subtracted from the R value.</param>
		/// <param name="GDelta">The amount to be added to / subtracted from the G value.</param>
		/// <param name="BDelta">The amount to be added to / subtracted from the B value.</param>
		/// <returns>Returns a Color object.</returns>
		public Color TweakColor(Color Color, int RDelta, int GDelta, int BDelta)
		{
			Color Result = Color.FromArgb(
				Color.A,
				Math.Max(Math.Min(Color.R + RDelta, 255), 0),
				Math.Max(Math.Min(Color.G + GDelta, 255), 0),
				Math.Max(Math.Min(Color.B + BDelta, 255), 0));
			return Result;
		}
        // Determines whether this instance can extend the specified target component.
		public bool CanExtend(Object Extendee)
		{
			// Forms and other extenders are left out, so only child controls can get a border.
			bool Result = (
				(Extendee is Control) &&
				!(Extendee is Form) &&
				!(Extendee is TBorderExtender));
			return Result;
		}

		// Gets the type of panel that defines a border.
		[
		Category("Appearance"),
		Description("Controls what type of border is designed aroud the control (requires BorderStyle at None)")
		]
		public Border3DStyle GetBorder3DStyle(Object Ctl)
		{
			// Throws InvalidCastException if Ctl is not a Control.
			Object Tmp = FBorder3DStyle[(Control)Ctl];
			Border3DStyle Result;
			if (Tmp != null)
				Result = (Border3DStyle) Tmp;
			else
				Result = Border3DStyle.Adjust;
			return Result;
		}
		// Sets the type of panel that defines a border.
		public void SetBorder3DStyle(Object Ctl, Border3DStyle Value)
		{
			Control C = (Control) Ctl;
			if (Value == Border3DStyle.Adjust)
			{
				// A Panel draws the border inside itself on its own Paint. Other controls are
				// drawn by their parent around them.
				if (C is Panel)
				{
					C.Paint -= new PaintEventHandler(this.PaintHandler);
					C.Resize -= new EventHandler(this.ResizeHandler);
					Panel P = (Panel) C;
					P.DockPadding.All = 0;
				}
				else
				{
					C.ParentChanged -= new EventHandler(this.ParentChangedHandler);
					C.DockChanged -= new EventHandler(this.DockChangedHandler);
					if (C.Parent != null)
					{
						C.Parent.Paint -= new PaintEventHandler(this.ParentPaintHandler);
						C.Parent.Resize -= new EventHandler(this.ParentResizeHandler);
						if (C.Parent is ScrollableControl && C.Dock != DockStyle.None)
						{
							ScrollableControl S = (ScrollableControl) C.Parent;
							S.DockPadding.All = 0;
							S.Invalidate();
						}
					}
				}
				// Removing the entries makes later reads fall back to Adjust.
				FBorder3DStyle.Remove(C);
				Parents.Remove(C);
			}
			else
			{
				// A control that has a style already has its handlers, so setting a style again
				// (or a Dock change at design time) changes only the style and the padding.
				bool Registered = FBorder3DStyle.ContainsKey(C);
				FBorder3DStyle[C] = Value;
				if (C is Panel)
				{
					// The key is kept with a null value, so ParentPaintHandler skips this Panel
					// and does not draw its border twice.
					Parents[C] = null;
					if (!Registered)
					{
						C.Paint += new PaintEventHandler(this.PaintHandler);
						C.Resize += new EventHandler(this.ResizeHandler);
					}
					Panel P = (Panel) C;
					switch (Value)
					{
						// This case is never reached, because Adjust is handled in the branch
						// above.
						case Border3DStyle.Adjust:
							P.DockPadding.All = 0;
							break;
						case Border3DStyle.RaisedOuter:
						case Border3DStyle.SunkenOuter:
						case Border3DStyle.RaisedInner:
						case Border3DStyle.SunkenInner:
						case Border3DStyle.Flat:
							// The dock padding keeps docked children from covering the Panel's own
							// border.
							P.DockPadding.All = 1;
							break;
						case Border3DStyle.Raised:
						case Border3DStyle.Etched:
						case Border3DStyle.Bump:
						case Border3DStyle.Sunken:
							P.DockPadding.All = 2;
							break;
					}
				}
				else
				{
					// The parent is recorded so ParentChangedHandler can later detach from it.
					Parents[C] = C.Parent;
					if (!Registered)
					{
						C.ParentChanged += new EventHandler(this.ParentChangedHandler);
						// Dock changes are only tracked while the control is sited in a designer.
						if (C.Site != null && C.Site.DesignMode)
							C.DockChanged += new EventHandler(this.DockChangedHandler);
					}
					if (C.Parent != null)
					{
						if (C.Parent is ScrollableControl && C.Dock != DockStyle.None)
						{
							ScrollableControl S = (ScrollableControl) C.Parent;
							switch (Value)
							{
								case Border3DStyle.Adjust:
									S.DockPadding.All = 0;
									break;
								case Border3DStyle.RaisedOuter:
								case Border3DStyle.SunkenOuter:
								case Border3DStyle.RaisedInner:
								case Border3DStyle.SunkenInner:
								case Border3DStyle.Flat:
									S.DockPadding.All = 1;
									break;
								case Border3DStyle.Raised:
								case Border3DStyle.Etched:
								case Border3DStyle.Bump:
								case Border3DStyle.Sunken:
									S.DockPadding.All = 2;
									break;
							}
							S.Invalidate();
						}
						// Each bordered child hooks its parent once.
						if (!Registered)
						{
							C.Parent.Paint += new PaintEventHandler(this.ParentPaintHandler);
							C.Parent.Resize += new EventHandler(this.ParentResizeHandler);
						}
					}
				}
			}

			C.Invalidate();
		}
	}
}
namespace Visibles
{
	/// <summary>
	/// Exension Button Control with suppressed FocusRectangle
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Visibles.ButtonEx"), System.Drawing.ToolboxBitmapAttribute(typeof(Button))]
    public class TButtonEx : Button
	{
		private Container Components;

		private void InitializeComponent()
		{
			this.Components = new Container();
		}

		protected virtual void Initialize()
		{
			// some defaut values
            base.SetStyle(ControlStyles.Selectable, false);
            // Matches the ShowFocusCues default of false, so Selectable starts off and the button
            // never takes focus or draws a focus rectangle.
            this.FShowFocusCues = false;
		}

		protected override void Dispose(bool Disposing)
		{
			if (Disposing && this.Components != null)
			{
				this.Components.Dispose();
			}
			base.Dispose(Disposing);
		}

		/// <summary>
		/// Class constructor
		/// </summary>
		public TButtonEx()
		{
			// Initialize runs before the container is added, so the style is set before the button
			// is sited.
			this.Initialize();
			this.InitializeComponent();
		}

		/// <summary>
		/// Class constructor with System.ComponentModel.IContainer initialization
		/// </summary>
		public TButtonEx(IContainer Container)
		{
			this.Initialize();
			Container.Add(this);
			this.InitializeComponent();
		}

        bool FShowFocusCues; // ShowFocusCues field

		/// <summary>
		/// Determines if focus rectangle is shown
		/// </summary>
		[
		Category("Appearance"),
		DefaultValue(false),
		Browsable(true),
		Description("Determines if focus rectangle is shown")
		]
		public bool ShowFocusCues
		{
			get
			{
				bool Result = this.FShowFocusCues;
				return Result;
			}
			set
			{
				// The style only changes when the value actually changes.
				if (this.FShowFocusCues != value)
				{
                    // Selectable is what drives the focus rectangle, so the property just toggles
                    // that style.
                    base.SetStyle(ControlStyles.Selectable, value);
					this.FShowFocusCues = value;
				}
			}
		}
	}
}
