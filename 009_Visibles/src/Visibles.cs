/*
 * Provides three Windows Forms pieces: a Button made unable to take focus unless ShowFocusCues is
 * set, a Label that paints its own text so it can apply a StringTrimming mode, and a component
 * that adds a Border3DStyle property to other controls. The border component keeps two Hashtables
 * keyed by control: one holds each control's style and the other holds the parent whose events it
 * listens to. A Panel paints its own border and gets DockPadding inside it. Any other control has
 * its border drawn by its parent's Paint handler just outside it, and the parent's DockPadding
 * grows when the control is docked. SetBorder3DStyle adds and removes these handlers, and
 * ParentChangedHandler moves them when a control changes parent.
 */
namespace Visibles
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Borland.Delphi;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A Button whose Selectable style is turned off when it is built, so it cannot receive focus
    /// until ShowFocusCues is set to true.
    /// </summary>
    [
        ToolboxBitmap(typeof(System.Windows.Forms.Button)),
        Borland.Delphi.TUnitName("Visibles.ButtonEx")
    ]
    public class TButtonEx : System.Windows.Forms.Button
    {
        /// <summary>
        /// Created by InitializeComponent; Dispose(true) disposes it and anything added to it.
        /// </summary>
        System.ComponentModel.Container Components;
        /// <summary>
        /// Always changed together with the Selectable style, so the property reads back what
        /// SetStyle was last given.
        /// </summary>
        bool FShowFocusCues;

        void InitializeComponent()
        {
            this.Components = new System.ComponentModel.Container();
        }
        /// <summary>
        /// Runs before InitializeComponent in both constructors; because it is virtual, a subclass
        /// override runs in its place and decides the starting style.
        /// </summary>
        protected virtual void Initialize()
        {
            this.SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
            this.FShowFocusCues = false;
        }
        /// <summary>
        /// Components is disposed only on an explicit Dispose, not from a finalizer, and the base
        /// class is always called last.
        /// </summary>
        protected override void Dispose(bool Disposing)
        {
            if (Disposing && (Components != null))
            {
                Components.Dispose();
            }
            base.Dispose(Disposing);
        }
        public TButtonEx() : base()
        {
            this.Initialize();
            this.InitializeComponent();
        }
        /// <summary>
        /// Adding the button to the given container makes the container dispose it later; a null
        /// Container throws at the Add call, after Initialize has already run.
        /// </summary>
        public TButtonEx(System.ComponentModel.IContainer Container) : base()
        {
            this.Initialize();
            Container.Add(this);
            this.InitializeComponent();
        }
        /// <summary>
        /// DefaultValue(false) matches what Initialize sets, so the designer writes code for this
        /// property only when it is set to true.
        /// </summary>
        [
            Category("Appearance"),
            Description("Determines if focus rectangle is shown"),
            DefaultValue(false),
            Browsable(true)
        ]
        public bool ShowFocusCues
        {
            get
            {
                bool Result = FShowFocusCues;
                return Result;
            }

            set
            {
                // Assigning the current value does nothing; a real change switches selectability,
                // so true lets the button take focus again and false takes that away.
                if (FShowFocusCues != value)
                {
                    SetStyle(System.Windows.Forms.ControlStyles.Selectable, value);
                    FShowFocusCues = value;
                }
            }
        }
    }

}

namespace Visibles
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Borland.Delphi;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Drawing.Drawing2D;

    /// <summary>
    /// A Label that draws its image and text itself in OnPaint, using a StringFormat built from the
    /// label's own properties plus a Trimming mode.
    /// </summary>
    [
        TUnitName("Visibles.TrimmingLabel"),
        ToolboxBitmap(typeof(TTrimmingLabel), "TTrimmingLabel.bmp")
    ]
    public class TTrimmingLabel : System.Windows.Forms.Label
    {
        System.ComponentModel.Container Components;
        /// <summary>
        /// None after Initialize; CreateStringFormat copies it into each StringFormat it builds.
        /// </summary>
        StringTrimming FTrimming;

        void InitializeComponent()
        {
            this.Components = new System.ComponentModel.Container();
        }
        protected virtual void Initialize()
        {
            // The label cannot receive focus.
            this.SetStyle(System.Windows.Forms.ControlStyles.Selectable, false);
            this.FTrimming = System.Drawing.StringTrimming.None;
        }
        protected override void Dispose(bool Disposing)
        {
            if (Disposing && (Components != null))
            {
                Components.Dispose();
            }
            base.Dispose(Disposing);
        }
        /// <summary>
        /// Splits a ContentAlignment into the horizontal Alignment (first switch, by column) and
        /// the vertical LineAlignment (second switch, by row). For example, BottomCenter gives
        /// Alignment Center and LineAlignment Far. A value that matches no case leaves the new
        /// StringFormat's default for that axis.
        /// </summary>
        protected System.Drawing.StringFormat StringFormatForAlignment(ContentAlignment Align)
        {
            System.Drawing.StringFormat Result = new System.Drawing.StringFormat();
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                case System.Drawing.ContentAlignment.MiddleLeft:
                case System.Drawing.ContentAlignment.BottomLeft:
                {
                    Result.Alignment = System.Drawing.StringAlignment.Near;
                    break;
                }

                case System.Drawing.ContentAlignment.TopCenter:
                case System.Drawing.ContentAlignment.MiddleCenter:
                case System.Drawing.ContentAlignment.BottomCenter:
                {
                    Result.Alignment = System.Drawing.StringAlignment.Center;
                    break;
                }

                case System.Drawing.ContentAlignment.TopRight:
                case System.Drawing.ContentAlignment.MiddleRight:
                case System.Drawing.ContentAlignment.BottomRight:
                {
                    Result.Alignment = System.Drawing.StringAlignment.Far;
                    break;
                }

            }
            // Rows map Top to Near, Middle to Center and Bottom to Far.
            switch (Align)
            {
                case System.Drawing.ContentAlignment.TopLeft:
                case System.Drawing.ContentAlignment.TopCenter:
                case System.Drawing.ContentAlignment.TopRight:
                {
                    Result.LineAlignment = System.Drawing.StringAlignment.Near;
                    break;
                }

                case System.Drawing.ContentAlignment.MiddleLeft:
                case System.Drawing.ContentAlignment.MiddleCenter:
                case System.Drawing.ContentAlignment.MiddleRight:
                {
                    Result.LineAlignment = System.Drawing.StringAlignment.Center;
                    break;
                }

                case System.Drawing.ContentAlignment.BottomLeft:
                case System.Drawing.ContentAlignment.BottomCenter:
                case System.Drawing.ContentAlignment.BottomRight:
                {
                    Result.LineAlignment = System.Drawing.StringAlignment.Far;
                    break;
                }

            }
            return Result;
        }
        /// <summary>
        /// Builds a new StringFormat for each paint; the caller owns it and has to dispose it, as
        /// OnPaint does.
        /// </summary>
        protected System.Drawing.StringFormat CreateStringFormat()
        {
            System.Drawing.StringFormat Result = StringFormatForAlignment(TextAlign);
            // RightToLeft.Yes reverses the reading direction of the drawn text.
            if (RightToLeft == RightToLeft.Yes)
            {
                Result.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
            }
            // With UseMnemonic off, an ampersand is drawn as itself; with it on, the character
            // after the ampersand is underlined only while ShowKeyboardCues is true and is
            // otherwise hidden.
            if (!UseMnemonic)
            {
                Result.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            }

            else if (ShowKeyboardCues)
            {
                Result.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            }

            else
            {
                Result.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            }

            // With AutoSize on, trailing spaces are measured as well.
            if (AutoSize)
            {
                Result.FormatFlags |= System.Drawing.StringFormatFlags.MeasureTrailingSpaces;
            }
            Result.Trimming = FTrimming;
            // Any trimming mode also turns on NoWrap, so the text stays on one line and is cut off
            // with the chosen trimming at the right edge instead of wrapping onto more lines.
            if (FTrimming != System.Drawing.StringTrimming.None)
            {
                Result.FormatFlags |= System.Drawing.StringFormatFlags.NoWrap;
            }
            return Result;
        }
        /// <summary>
        /// Paints the image first and the text over it, both inside ClientRectangle.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (Image != null)
            {
                // ImageAlign goes through RtlTranslateAlignment, so a left alignment is mirrored
                // to the right when RightToLeft applies.
                DrawImage(e.Graphics, Image, ClientRectangle, RtlTranslateAlignment(ImageAlign));
            }
            System.Drawing.StringFormat Fmt = CreateStringFormat();
            if (Enabled)
            {
                // The colours are used as they are (mono's GetNearestColor answers transparent
                // black); the brush is disposed straight after drawing.
                System.Drawing.Brush Brush = new System.Drawing.SolidBrush(ForeColor);
                e.Graphics.DrawString(Text, Font, Brush, ClientRectangle, Fmt);
                Brush.Dispose();
            }

            else
            {
                // A disabled label's text is drawn with ControlPaint.DrawStringDisabled, which
                // takes its shading from BackColor, so ForeColor is not used here.
                System.Windows.Forms.ControlPaint.DrawStringDisabled(e.Graphics, Text, Font, BackColor, ClientRectangle, Fmt);
            }

            // The StringFormat built for this paint is released here on both the enabled and
            // disabled paths.
            Fmt.Dispose();
        }
        public TTrimmingLabel() : base()
        {
            this.Initialize();
            this.InitializeComponent();
        }
        /// <summary>
        /// Adding the label to the given container makes the container dispose it later; a null
        /// Container throws at the Add call.
        /// </summary>
        public TTrimmingLabel(System.ComponentModel.IContainer Container) : base()
        {
            this.Initialize();
            Container.Add(this);
            this.InitializeComponent();
        }
        /// <summary>
        /// DefaultValue(0) is StringTrimming.None, the value Initialize sets.
        /// </summary>
        [
            Category("Appearance"),
            Description("Determines the Text trimming mode"),
            DefaultValue(0),
            Browsable(true)
        ]
        public StringTrimming Trimming
        {
            get
            {
                StringTrimming Result = FTrimming;
                return Result;
            }

            set
            {
                // There is no equality check: every assignment stores the value and invalidates,
                // so the next paint builds a StringFormat with the new trimming.
                FTrimming = value;
                Invalidate();
            }
        }
    }

}

namespace Visibles
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using Borland.Delphi;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// An extender provider: ProvideProperty together with the GetBorder3DStyle and
    /// SetBorder3DStyle pair shows a Border3DStyle property on every control that CanExtend
    /// accepts. The Adjust style is used throughout to mean that no border is drawn.
    /// </summary>
    [
        ProvideProperty("Border3DStyle", typeof(System.Windows.Forms.Control)),
        ToolboxBitmap(typeof(TBorderExtender), "TBorderExtender.bmp"),
        TUnitName("Visibles.BorderExtender")
    ]
    public class TBorderExtender : System.ComponentModel.Component, System.ComponentModel.IExtenderProvider
    {
         /// <summary>
         /// Maps each control that has a style to its Border3DStyle. A control missing from the
         /// table reads as Adjust, and setting Adjust removes the entry.
         /// </summary>
         internal System.Collections.Hashtable FBorder3DStyle;
         /// <summary>
         /// Maps each registered non-Panel control to the parent it added handlers to. Panels are
         /// stored with null, which makes ParentPaintHandler skip them.
         /// </summary>
         internal System.Collections.Hashtable Parents;


         /// <summary>
         /// Paint handler on a Panel: draws the border over the panel's own client area.
         /// DockPadding keeps docked children off the border.
         /// </summary>
         internal void PaintHandler(object Sender, System.Windows.Forms.PaintEventArgs e)
         {
            System.Windows.Forms.Control Ctl = ((System.Windows.Forms.Control)(Sender));
            System.Windows.Forms.Border3DStyle Border = GetBorder3DStyle(Ctl);
            if (Border != System.Windows.Forms.Border3DStyle.Adjust)
            {
                System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics, Ctl.ClientRectangle, Border);
            }
         }

         /// <summary>
         /// Paint handler on a parent: draws a border around each child that has a non-null Parents
         /// entry, in the parent's coordinates, just outside the child.
         /// </summary>
         internal void ParentPaintHandler(object Sender, System.Windows.Forms.PaintEventArgs e)
         {
            System.Windows.Forms.Control Ctl;
            System.Windows.Forms.Control Parent;
            int i;
            int _stop;

            Parent = ((System.Windows.Forms.Control)(Sender));

            i = 0;
            _stop = Parent.Controls.Count - 1;
            // The guard skips the do-while loop when the parent has no children; otherwise the
            // loop visits indexes 0 to Count - 1.
            if (i <= _stop)
               do {
                  Ctl = Parent.Controls[i];
                  if (Ctl != null)
                  {
                    // The Hashtable indexer returns null for a missing key, so this check excludes
                    // both unregistered children and Panels.
                    if (Parents[Ctl] != null)
                    {
                        System.Windows.Forms.Border3DStyle Border = GetBorder3DStyle(Ctl);
                        if (Border != System.Windows.Forms.Border3DStyle.Adjust)
                        {
                            // The child's DisplayRectangle is moved into the parent's client
                            // coordinates by going through screen coordinates.
                            System.Drawing.Rectangle r = Parent.RectangleToClient(Ctl.RectangleToScreen(Ctl.DisplayRectangle));
                            // The rectangle grows by the border's thickness on every side, so the
                            // border lies outside the child. For example, a 100x20 child at
                            // (10,10) gets (9,9,102,22) for Flat and (8,8,104,24) for Sunken.
                            switch (Border)
                            {
                                case System.Windows.Forms.Border3DStyle.RaisedOuter:
                                case System.Windows.Forms.Border3DStyle.SunkenOuter:
                                case System.Windows.Forms.Border3DStyle.RaisedInner:
                                case System.Windows.Forms.Border3DStyle.SunkenInner:
                                case System.Windows.Forms.Border3DStyle.Flat:
                                {
                                    r = System.Drawing.Rectangle.Inflate(r, 1, 1);
                                    break;
                                }

                                case System.Windows.Forms.Border3DStyle.Raised:
                                case System.Windows.Forms.Border3DStyle.Etched:
                                case System.Windows.Forms.Border3DStyle.Bump:
                                case System.Windows.Forms.Border3DStyle.Sunken:
                                {
                                    r = System.Drawing.Rectangle.Inflate(r, 2, 2);
                                    break;
                                }

                            }
                            System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics, r, Border);
                        }
                    }
                  }
                  i = i + 1;
               } while (!(i == _stop + 1));
         }

         /// <summary>
         /// Invalidates the whole parent after a resize, so borders are redrawn where its children
         /// now sit and not only in newly exposed areas.
         /// </summary>
         internal void ParentResizeHandler(object Sender, System.EventArgs e)
         {
            ((System.Windows.Forms.Control)(Sender)).Invalidate();
         }

         /// <summary>
         /// Invalidates the whole Panel after a resize, so its border is redrawn at the new edges.
         /// </summary>
         internal void ResizeHandler(object Sender, System.EventArgs e)
         {
            ((System.Windows.Forms.Control)(Sender)).Invalidate();
         }

         /// <summary>
         /// Attached only when a control is registered in design mode.
         /// </summary>
         internal void DockChangedHandler(object Sender, System.EventArgs e)
         {
            System.Windows.Forms.Control Ctl = ((System.Windows.Forms.Control)(Sender));
            // An undocked control needs no room on its parent, so the padding it was given goes.
            if (Ctl.Dock == System.Windows.Forms.DockStyle.None && Ctl.Parent is System.Windows.Forms.ScrollableControl)
            {
                ((System.Windows.Forms.ScrollableControl)(Ctl.Parent)).DockPadding.All = 0;
            }
            // The control is already registered, so calling SetBorder3DStyle again with the same
            // style only recomputes the parent's DockPadding for the new Dock value and repaints.
            SetBorder3DStyle(Sender, GetBorder3DStyle(Sender));
         }

         /// <summary>
         /// Moves the parent-side work from the parent recorded in Parents to the control's current
         /// parent. It removes the handlers and padding from the old parent, then sets padding and
         /// adds handlers on the new one.
         /// </summary>
         internal void ParentChangedHandler(object Sender, System.EventArgs e)
         {
            System.Windows.Forms.Control Ctl = ((System.Windows.Forms.Control)(Sender));
            System.Windows.Forms.Control OldParent = ((System.Windows.Forms.Control)(Parents[Ctl]));
            if (OldParent != null)
            {
                // The key stays in the table with a null value, so the old parent's paint skips
                // this control if that paint is still running.
                Parents[Ctl] = null;
                OldParent.Paint -= new System.Windows.Forms.PaintEventHandler(ParentPaintHandler);
                OldParent.Resize -= new System.EventHandler(ParentResizeHandler);
                if ((OldParent is System.Windows.Forms.ScrollableControl))
                {
                    // Padding was only added for a docked control, so only then is it reset to 0.
                    if (Ctl.Dock != System.Windows.Forms.DockStyle.None)
                    {
                        System.Windows.Forms.ScrollableControl Scroll = ((System.Windows.Forms.ScrollableControl)(OldParent));
                        Scroll.DockPadding.All = 0;
                        Scroll.Invalidate();
                    }
                }
            }
            if (Ctl.Parent != null)
            {
                Parents[Ctl] = Ctl.Parent;
                if ((Ctl.Parent is System.Windows.Forms.ScrollableControl))
                {
                    if (Ctl.Dock != System.Windows.Forms.DockStyle.None)
                    {
                        System.Windows.Forms.ScrollableControl Scroll = ((System.Windows.Forms.ScrollableControl)(Ctl.Parent));
                        // Padding uses the same sizes as the drawing inflation: 1 pixel for
                        // single-line styles and 2 for double-line styles, so a docked child
                        // leaves room for its border.
                        switch (GetBorder3DStyle(Ctl))
                        {
                            case System.Windows.Forms.Border3DStyle.Adjust:
                            {
                                Scroll.DockPadding.All = 0;
                                break;
                            }

                            case System.Windows.Forms.Border3DStyle.RaisedOuter:
                            case System.Windows.Forms.Border3DStyle.SunkenOuter:
                            case System.Windows.Forms.Border3DStyle.RaisedInner:
                            case System.Windows.Forms.Border3DStyle.SunkenInner:
                            case System.Windows.Forms.Border3DStyle.Flat:
                            {
                                Scroll.DockPadding.All = 1;
                                break;
                            }

                            case System.Windows.Forms.Border3DStyle.Raised:
                            case System.Windows.Forms.Border3DStyle.Etched:
                            case System.Windows.Forms.Border3DStyle.Bump:
                            case System.Windows.Forms.Border3DStyle.Sunken:
                            {
                                Scroll.DockPadding.All = 2;
                                break;
                            }

                        }
                        Scroll.Invalidate();
                    }
                }
                // Handlers are added even when the new parent is not a ScrollableControl or the
                // control is not docked, because the border is still drawn around an undocked
                // child.
                Ctl.Parent.Paint += new System.Windows.Forms.PaintEventHandler(ParentPaintHandler);
                Ctl.Parent.Resize += new System.EventHandler(ParentResizeHandler);
            }
         }

         /// <summary>
         /// Removes every handler this extender added, from each control in FBorder3DStyle and from
         /// that control's current parent. Removing a handler that was never added, such as
         /// ParentChanged on a Panel, does nothing.
         /// </summary>
         protected override void Dispose(bool disposing)
         {
            if (disposing)
            {
                System.Windows.Forms.Control Ctl;
                System.Collections.IEnumerator Enumerator = FBorder3DStyle.Keys.GetEnumerator();
                while (Enumerator.MoveNext()) {
                    Ctl = ((System.Windows.Forms.Control)(Enumerator.Current));
                    Ctl.Paint -= new System.Windows.Forms.PaintEventHandler(PaintHandler);
                    Ctl.Resize -= new System.EventHandler(ResizeHandler);
                    Ctl.ParentChanged -= new System.EventHandler(ParentChangedHandler);
                    Ctl.DockChanged -= new System.EventHandler(DockChangedHandler);
                    // Parent handlers were added to the parent the control has now, assuming
                    // ParentChangedHandler kept them moving with it.
                    if (Ctl.Parent != null)
                    {
                        Ctl.Parent.Paint -= new System.Windows.Forms.PaintEventHandler(ParentPaintHandler);
                        Ctl.Parent.Resize -= new System.EventHandler(ParentResizeHandler);
                    }
                }
            }
            base.Dispose(disposing);
         }

         public TBorderExtender()
         {
            this.FBorder3DStyle = new System.Collections.Hashtable();
            this.Parents = new System.Collections.Hashtable();
         }

         /// <summary>
         /// Shifts each of R, G and B by Delta and keeps alpha. For example, (250,10,128) with
         /// Delta 10 gives (255,20,138).
         /// </summary>
         public System.Drawing.Color TweakColor(System.Drawing.Color Color, int Delta)
         {
            // Each channel is kept within 0..255, so a large Delta of either sign saturates.
            System.Drawing.Color Result = System.Drawing.Color.FromArgb(Color.A, System.Math.Max(System.Math.Min(Color.R + Delta, 255), 0), System.Math.Max(System.Math.Min(Color.G + Delta, 255), 0), System.Math.Max(System.Math.Min(Color.B + Delta, 255), 0));
            return Result;
         }

         /// <summary>
         /// The same clamping as the single-delta overload, with a separate delta for each channel.
         /// </summary>
         public System.Drawing.Color TweakColor(System.Drawing.Color Color, int RDelta, int GDelta, int BDelta)
         {
            System.Drawing.Color Result = System.Drawing.Color.FromArgb(Color.A, System.Math.Max(System.Math.Min(Color.R + RDelta, 255), 0), System.Math.Max(System.Math.Min(Color.G + GDelta, 255), 0), System.Math.Max(System.Math.Min(Color.B + BDelta, 255), 0));
            return Result;
         }

         /// <summary>
         /// Any Control except a Form, and except this extender type, gets the Border3DStyle
         /// property.
         /// </summary>
         public bool CanExtend(object Extendee)
         {
            bool Result;
            Result = (Extendee is System.Windows.Forms.Control) && !(Extendee is System.Windows.Forms.Form) && !(Extendee is TBorderExtender);
            return Result;
         }

        /// <summary>
        /// The getter for the extended property. Ctl has to be a Control, or the cast throws.
        /// </summary>
        [
            Category("Appearance"),
            Description("Controls what type of border is designed aroud the control (requires BorderStyle at None)")
        ]
        public System.Windows.Forms.Border3DStyle GetBorder3DStyle(object Ctl)
        {
            System.Windows.Forms.Border3DStyle Result;
            // A missing key gives null from the Hashtable, which this method reports as Adjust.
            object Stored = FBorder3DStyle[((System.Windows.Forms.Control)(Ctl))];
            if (Stored != null)
            {
               Result = (System.Windows.Forms.Border3DStyle)(Stored);
            }

            else
            {
               Result = System.Windows.Forms.Border3DStyle.Adjust;
            }

            return Result;
        }

        /// <summary>
        /// The setter for the extended property. Adjust unregisters the control and clears any
        /// padding it caused. Any other style is stored, the handlers are added the first time, and
        /// DockPadding is set to the border's thickness.
        /// </summary>
        public void SetBorder3DStyle(object Ctl, System.Windows.Forms.Border3DStyle Value)
        {
            System.Windows.Forms.Control C = ((System.Windows.Forms.Control)(Ctl));
            if (Value == System.Windows.Forms.Border3DStyle.Adjust)
            {
                // A Panel only ever had its own Paint and Resize handlers, and its own
                // DockPadding, so only those are undone.
                if ((C is System.Windows.Forms.Panel))
                {
                    C.Paint -= new System.Windows.Forms.PaintEventHandler(PaintHandler);
                    C.Resize -= new System.EventHandler(ResizeHandler);
                    System.Windows.Forms.Panel Panel = ((System.Windows.Forms.Panel)(C));
                    Panel.DockPadding.All = 0;
                }

                else
                {
                    // A non-Panel's handlers sit on the control and on its current parent. The
                    // parent's padding is cleared only when the control is docked, since that is
                    // the only case where it was set.
                    C.ParentChanged -= new System.EventHandler(ParentChangedHandler);
                    C.DockChanged -= new System.EventHandler(DockChangedHandler);
                    if (C.Parent != null)
                    {
                        C.Parent.Paint -= new System.Windows.Forms.PaintEventHandler(ParentPaintHandler);
                        C.Parent.Resize -= new System.EventHandler(ParentResizeHandler);
                        if ((C.Parent is System.Windows.Forms.ScrollableControl))
                        {
                            if (C.Dock != System.Windows.Forms.DockStyle.None)
                            {
                                System.Windows.Forms.ScrollableControl Scroll = ((System.Windows.Forms.ScrollableControl)(C.Parent));
                                Scroll.DockPadding.All = 0;
                                Scroll.Invalidate();
                            }
                        }
                    }
                }
                // After both entries are removed, GetBorder3DStyle reads Adjust and
                // ParentPaintHandler no longer draws this control.
                FBorder3DStyle.Remove(C);
                Parents.Remove(C);
            }

            else
            {
                // A control that has a style already has its handlers, so setting a style again
                // (or a Dock change at design time) changes only the style and the padding.
                bool Registered = FBorder3DStyle.ContainsKey(C);
                // The style is stored before any painting is triggered, so the repaint below
                // already uses it.
                FBorder3DStyle[C] = Value;
                if ((C is System.Windows.Forms.Panel))
                {
                    // A null entry marks a Panel, so a parent's paint handler never draws a second
                    // border around it.
                    Parents[C] = null;
                    if (!Registered)
                    {
                        C.Paint += new System.Windows.Forms.PaintEventHandler(PaintHandler);
                        C.Resize += new System.EventHandler(ResizeHandler);
                    }
                    System.Windows.Forms.Panel Panel = ((System.Windows.Forms.Panel)(C));
                    // The panel's own padding insets docked children by the border's thickness: 1
                    // pixel or 2 pixels.
                    switch (Value)
                    {
                        case System.Windows.Forms.Border3DStyle.Adjust:
                        {
                            Panel.DockPadding.All = 0;
                            break;
                        }

                        case System.Windows.Forms.Border3DStyle.RaisedOuter:
                        case System.Windows.Forms.Border3DStyle.SunkenOuter:
                        case System.Windows.Forms.Border3DStyle.RaisedInner:
                        case System.Windows.Forms.Border3DStyle.SunkenInner:
                        case System.Windows.Forms.Border3DStyle.Flat:
                        {
                            Panel.DockPadding.All = 1;
                            break;
                        }

                        case System.Windows.Forms.Border3DStyle.Raised:
                        case System.Windows.Forms.Border3DStyle.Etched:
                        case System.Windows.Forms.Border3DStyle.Bump:
                        case System.Windows.Forms.Border3DStyle.Sunken:
                        {
                            Panel.DockPadding.All = 2;
                            break;
                        }

                    }
                }

                else
                {
                    // Records the parent that the handlers below are attached to, so
                    // ParentChangedHandler can later detach them from the same control.
                    Parents[C] = C.Parent;
                    if (!Registered)
                    {
                        C.ParentChanged += new System.EventHandler(ParentChangedHandler);
                        // DockChanged is followed only if the control is sited in design mode when
                        // it is first registered; at run time the padding is set here and in
                        // ParentChangedHandler.
                        if (C.Site != null && C.Site.DesignMode)
                        {
                            C.DockChanged += new System.EventHandler(DockChangedHandler);
                        }
                    }
                    // A control with no parent yet gets its parent handlers later, from
                    // ParentChangedHandler, when it is added to one.
                    if (C.Parent != null)
                    {
                        if ((C.Parent is System.Windows.Forms.ScrollableControl))
                        {
                            if (C.Dock != System.Windows.Forms.DockStyle.None)
                            {
                                System.Windows.Forms.ScrollableControl Scroll = ((System.Windows.Forms.ScrollableControl)(C.Parent));
                                switch (Value)
                                {
                                    case System.Windows.Forms.Border3DStyle.Adjust:
                                    {
                                        Scroll.DockPadding.All = 0;
                                        break;
                                    }

                                    case System.Windows.Forms.Border3DStyle.RaisedOuter:
                                    case System.Windows.Forms.Border3DStyle.SunkenOuter:
                                    case System.Windows.Forms.Border3DStyle.RaisedInner:
                                    case System.Windows.Forms.Border3DStyle.SunkenInner:
                                    case System.Windows.Forms.Border3DStyle.Flat:
                                    {
                                        Scroll.DockPadding.All = 1;
                                        break;
                                    }

                                    case System.Windows.Forms.Border3DStyle.Raised:
                                    case System.Windows.Forms.Border3DStyle.Etched:
                                    case System.Windows.Forms.Border3DStyle.Bump:
                                    case System.Windows.Forms.Border3DStyle.Sunken:
                                    {
                                        Scroll.DockPadding.All = 2;
                                        break;
                                    }

                                }
                                Scroll.Invalidate();
                            }
                        }
                        // Parent handlers are added only on first registration, so changing the
                        // style later does not attach ParentPaintHandler to the parent a second
                        // time for this control.
                        if (!Registered)
                        {
                            C.Parent.Paint += new System.Windows.Forms.PaintEventHandler(ParentPaintHandler);
                            C.Parent.Resize += new System.EventHandler(ParentResizeHandler);
                        }
                    }
                }
            }
            // Repaints the control on every path; for a non-Panel, the border itself is drawn when
            // the parent is invalidated by one of the padding paths or repaints for another
            // reason.
            C.Invalidate();
        }
    }

}
