/*
 * Adds a Border3DStyle property to controls at design time and draws the chosen 3D border, with
 * Adjust meaning no border. Panels draw their own border inside their client area from their Paint
 * event, and get DockPadding so that docked children leave the border visible. Other controls have
 * their border drawn by their parent, just outside their display rectangle, and a docked control
 * makes its parent pad by the border width. FBorder3DStyle holds each control's style and Parents
 * holds the parent whose events are hooked for it. SetBorder3DStyle, ParentChangedHandler and
 * Dispose keep both tables in step with the event subscriptions.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Borland.Delphi;

namespace Visibles
{
	[ProvideProperty("Border3DStyle", typeof(System.Windows.Forms.Control))]
	[Borland.Delphi.TUnitNameAttribute("Visibles.BorderExtender")]
	[System.Drawing.ToolboxBitmap(typeof(TBorderExtender), "TBorderExtender.bmp")]
	public class TBorderExtender : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider
	{
		/// <summary>
		/// Maps each control to its Border3DStyle; a control counts as registered exactly while it
		/// has a key here.
		/// </summary>
		internal System.Collections.Hashtable FBorder3DStyle;
		/// <summary>
		/// Maps each control to the parent it has hooked. The value is null for panels, which draw
		/// themselves, and a missing key also reads as null.
		/// </summary>
		internal System.Collections.Hashtable Parents;

		internal void PaintHandler(Object Sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Windows.Forms.Control C;
			System.Windows.Forms.Border3DStyle B3;
			C = ((System.Windows.Forms.Control)(Sender));
			B3 = GetBorder3DStyle(C);
			if (B3 != Border3DStyle.Adjust)
			{
				// The border is drawn over the panel's whole client area; the DockPadding set in
				// SetBorder3DStyle keeps docked children off the 1 or 2 pixel edge.
				System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics, C.ClientRectangle, B3);
			};
		}

		internal void ParentPaintHandler(Object Sender, System.Windows.Forms.PaintEventArgs e)
		{
			System.Windows.Forms.Control C;
			int C1, I;
			System.Windows.Forms.Control P;
			System.Windows.Forms.Border3DStyle B3;
			System.Drawing.Rectangle R;
			P = ((System.Windows.Forms.Control)(Sender));
			C1 = P.Controls.Count - 1;
			for (I = 0; I <= C1; I += 1)
			{
				C = P.Controls[I];
				if (C != null)
				{
					// Null here means a child that has no style or is a panel, which paints its
					// own border.
					if (Parents[C] != null)
					{
						B3 = GetBorder3DStyle(C);
						if (B3 != Border3DStyle.Adjust)
						{
							// DisplayRectangle is in the child's coordinates, and passing through
							// screen coordinates moves it into the parent's. Inflating by the
							// border width then puts the line just outside the child: a child at
							// (10,10) sized 100x20 with Sunken gets the rectangle at (8,8) sized
							// 104x24.
							R = P.RectangleToClient(C.RectangleToScreen(C.DisplayRectangle));
							switch (B3)
							{
								case Border3DStyle.RaisedOuter: case Border3DStyle.SunkenOuter: case Border3DStyle.RaisedInner: case Border3DStyle.SunkenInner: case Border3DStyle.Flat: 
									R = System.Drawing.Rectangle.Inflate(R, 1, 1);
									break;
								case Border3DStyle.Raised: case Border3DStyle.Etched: case Border3DStyle.Bump: case Border3DStyle.Sunken: 
									R = System.Drawing.Rectangle.Inflate(R, 2, 2);
									break;
							};
							System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics, R, B3);
						};
					};
				};
			};
		}

		/// <summary>
		/// A resize invalidates the whole control, so the border is redrawn at the new edges
		/// instead of being left at the old ones.
		/// </summary>
		internal void ParentResizeHandler(Object Sender, EventArgs e)
		{
			((System.Windows.Forms.Control)(Sender)).Invalidate();
		}

		internal void ResizeHandler(Object Sender, EventArgs e)
		{
			((System.Windows.Forms.Control)(Sender)).Invalidate();
		}

		internal void DockChangedHandler(Object Sender, EventArgs e)
		{
			System.Windows.Forms.Control C;
			C = ((System.Windows.Forms.Control)(Sender));
			// An undocked control needs no room on its parent, so the padding it was given goes.
			if (C.Dock == DockStyle.None && C.Parent is System.Windows.Forms.ScrollableControl)
			{
				((ScrollableControl)(C.Parent)).DockPadding.All = 0;
			};
			// Re-applying the current style recomputes the parent's DockPadding for the new Dock
			// value; the handlers are already attached, so none are added.
			SetBorder3DStyle(Sender, GetBorder3DStyle(Sender));
		}

		internal void ParentChangedHandler(Object Sender, EventArgs e)
		{
			System.Windows.Forms.Control C;
			System.Windows.Forms.Control P;
			ScrollableControl OldScroll;
			ScrollableControl NewScroll;
			C = ((System.Windows.Forms.Control)(Sender));
			// The old parent has to come from Parents, because by now C.Parent already holds the
			// new one.
			P = ((System.Windows.Forms.Control)(Parents[C]));
			if (P != null)
			{
				Parents[C] = null;
				// Each registered child adds its own subscription to the parent, so removing one
				// leaves the siblings' subscriptions in place.
				P.Paint -= (new System.Windows.Forms.PaintEventHandler((this.ParentPaintHandler)));
				P.Resize -= (new System.EventHandler(this.ParentResizeHandler));
				if (P is System.Windows.Forms.ScrollableControl && C.Dock != DockStyle.None)
				{
					OldScroll = ((ScrollableControl)(P));
					OldScroll.DockPadding.All = 0;
					OldScroll.Invalidate();
				};
			};
			if (C.Parent != null)
			{
				Parents[C] = C.Parent;
				if (C.Parent is System.Windows.Forms.ScrollableControl && C.Dock != DockStyle.None)
				{
					NewScroll = ((ScrollableControl)(C.Parent));
					// The padding equals the border width: 1 for the single-line styles and 2 for
					// the double ones.
					switch (GetBorder3DStyle(C))
					{
						case Border3DStyle.Adjust: 
							NewScroll.DockPadding.All = 0;
							break;
						case Border3DStyle.RaisedOuter: case Border3DStyle.SunkenOuter: case Border3DStyle.RaisedInner: case Border3DStyle.SunkenInner: case Border3DStyle.Flat: 
							NewScroll.DockPadding.All = 1;
							break;
						case Border3DStyle.Raised: case Border3DStyle.Etched: case Border3DStyle.Bump: case Border3DStyle.Sunken: 
							NewScroll.DockPadding.All = 2;
							break;
					};
					NewScroll.Invalidate();
				};
				C.Parent.Paint += (new System.Windows.Forms.PaintEventHandler((this.ParentPaintHandler)));
				C.Parent.Resize += (new System.EventHandler(this.ParentResizeHandler));
			};
		}

		protected override void Dispose(bool disposing)
		{
			Control C;
			if (disposing)
			{
				foreach (object Key in FBorder3DStyle.Keys)
				{
					C = ((System.Windows.Forms.Control)(Key));
					// Removing a handler that was never added does nothing, so all four are
					// removed whether or not the control is a panel.
					C.Paint -= (new System.Windows.Forms.PaintEventHandler((this.PaintHandler)));
					C.Resize -= (new System.EventHandler(this.ResizeHandler));
					C.ParentChanged -= (new System.EventHandler(this.ParentChangedHandler));
					C.DockChanged -= (new System.EventHandler(this.DockChangedHandler));
					if (C.Parent != null)
					{
						C.Parent.Paint -= (new System.Windows.Forms.PaintEventHandler((this.ParentPaintHandler)));
						C.Parent.Resize -= (new System.EventHandler(this.ParentResizeHandler));
					};
				};
			};
			base.Dispose(disposing);
		}

		public TBorderExtender() : base()
		{
			FBorder3DStyle = new System.Collections.Hashtable();
			Parents = new System.Collections.Hashtable();
		}

		public System.Drawing.Color TweakColor(System.Drawing.Color Color, int Delta)
		{
			System.Drawing.Color AResult;
			// Each channel is kept within 0..255, so a large Delta of either sign saturates.
			AResult = System.Drawing.Color.FromArgb(Color.A, System.Math.Max(System.Math.Min(Color.R + Delta, 255), 0), System.Math.Max(System.Math.Min(Color.G + Delta, 255), 0), System.Math.Max(System.Math.Min(Color.B + Delta, 255), 0));
			return AResult;
		}

		public System.Drawing.Color TweakColor(System.Drawing.Color Color, int RDelta, int GDelta, int BDelta)
		{
			System.Drawing.Color AResult;
			// For example, RGB (250,100,5) with deltas 10, 0 and -10 becomes (255,100,0), and
			// alpha is kept.
			AResult = System.Drawing.Color.FromArgb(Color.A, System.Math.Max(System.Math.Min(Color.R + RDelta, 255), 0), System.Math.Max(System.Math.Min(Color.G + GDelta, 255), 0), System.Math.Max(System.Math.Min(Color.B + BDelta, 255), 0));
			return AResult;
		}

		public bool CanExtend(Object Extendee)
		{
			bool Result;
			// Every Control except a Form gets the property.
			Result = ((Extendee is System.Windows.Forms.Control) && (!(Extendee is System.Windows.Forms.Form)) && !(Extendee is TBorderExtender));
			return Result;
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Controls what type of border is designed aroud the control (requires BorderStyle at None)")]
		public System.Windows.Forms.Border3DStyle GetBorder3DStyle(Object Ctl)
		{
			System.Windows.Forms.Border3DStyle Result;
			Object Style;
			// Ctl must be a Control. A control with no entry reads as Adjust, which means no
			// border.
			Style = FBorder3DStyle[((System.Windows.Forms.Control)(Ctl))];
			if (Style != null)
			{
				Result = ((System.Windows.Forms.Border3DStyle)(Style));
			}
			else
			{
				Result = Border3DStyle.Adjust;
			};
			return Result;
		}

		public void SetBorder3DStyle(Object Ctl, System.Windows.Forms.Border3DStyle Value)
		{
			System.Windows.Forms.Control C;
			Panel P;
			ScrollableControl S;
			C = ((System.Windows.Forms.Control)(Ctl));
			if (Value == Border3DStyle.Adjust)
			{
				// A panel drew its own border, so only its Paint and Resize hooks and its padding
				// are undone.
				if (C is Panel)
				{
					C.Paint -= (new System.Windows.Forms.PaintEventHandler((this.PaintHandler)));
					C.Resize -= (new System.EventHandler(this.ResizeHandler));
					P = ((Panel)(C));
					P.DockPadding.All = 0;
				}
				else
				{
					C.ParentChanged -= (new System.EventHandler(this.ParentChangedHandler));
					C.DockChanged -= (new System.EventHandler(this.DockChangedHandler));
					if (C.Parent != null)
					{
						C.Parent.Paint -= (new System.Windows.Forms.PaintEventHandler((this.ParentPaintHandler)));
						C.Parent.Resize -= (new System.EventHandler(this.ParentResizeHandler));
						if (C.Parent is System.Windows.Forms.ScrollableControl && C.Dock != DockStyle.None)
						{
							S = ((ScrollableControl)(C.Parent));
							S.DockPadding.All = 0;
							S.Invalidate();
						};
					};
				};
				// Removing the key unregisters the control, so a later non-Adjust style attaches
				// the handlers again.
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
					// Null keeps the parent's paint loop from also drawing around the panel.
					Parents[C] = null;
					if (!Registered)
					{
						C.Paint += (new System.Windows.Forms.PaintEventHandler((this.PaintHandler)));
						C.Resize += (new System.EventHandler(this.ResizeHandler));
					};
					P = ((Panel)(C));
					switch (Value)
					{
						case Border3DStyle.Adjust: 
							P.DockPadding.All = 0;
							break;
						case Border3DStyle.RaisedOuter: case Border3DStyle.SunkenOuter: case Border3DStyle.RaisedInner: case Border3DStyle.SunkenInner: case Border3DStyle.Flat: 
							P.DockPadding.All = 1;
							break;
						case Border3DStyle.Raised: case Border3DStyle.Etched: case Border3DStyle.Bump: case Border3DStyle.Sunken: 
							P.DockPadding.All = 2;
							break;
					};
				}
				else
				{
					Parents[C] = C.Parent;
					if (!Registered)
					{
						C.ParentChanged += (new System.EventHandler(this.ParentChangedHandler));
						// DockChanged is watched only at design time, so that the padding follows
						// dock changes made in the designer.
						if (C.Site != null && C.Site.DesignMode)
						{
							C.DockChanged += (new System.EventHandler(this.DockChangedHandler));
						};
					};
					if (C.Parent != null)
					{
						if (C.Parent is System.Windows.Forms.ScrollableControl && C.Dock != DockStyle.None)
						{
							S = ((ScrollableControl)(C.Parent));
							switch (Value)
							{
								case Border3DStyle.Adjust: 
									S.DockPadding.All = 0;
									break;
								case Border3DStyle.RaisedOuter: case Border3DStyle.SunkenOuter: case Border3DStyle.RaisedInner: case Border3DStyle.SunkenInner: case Border3DStyle.Flat: 
									S.DockPadding.All = 1;
									break;
								case Border3DStyle.Raised: case Border3DStyle.Etched: case Border3DStyle.Bump: case Border3DStyle.Sunken: 
									S.DockPadding.All = 2;
									break;
							};
							S.Invalidate();
						};
						// Parent hooks are added only on first registration; a later parent change
						// goes through ParentChangedHandler instead.
						if (!Registered)
						{
							C.Parent.Paint += (new System.Windows.Forms.PaintEventHandler((this.ParentPaintHandler)));
							C.Parent.Resize += (new System.EventHandler(this.ParentResizeHandler));
						};
					};
				};
			};
			// Repaints the control itself, which shows or clears a panel's border.
			C.Invalidate();
		}
	}
}
