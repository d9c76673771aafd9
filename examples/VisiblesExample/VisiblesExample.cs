// Short example of the 009_Visibles library: TButtonEx, TTrimmingLabel and TBorderExtender on one
// form. Prints what the components did; closes itself when "quit" is given, else stays open.
using System;
using System.Drawing;
using System.Windows.Forms;
using Visibles;

static class VisiblesExample
{
    /// <summary>
    /// Windows Forms expects the main thread to be a single-threaded apartment, which this
    /// attribute sets.
    /// </summary>
    [STAThread]
    static void Main(string[] Args)
    {
        Form Form = new Form();
        Form.Text = "009_Visibles example";
        Form.ClientSize = new Size(360, 200);

        TButtonEx Plain = new TButtonEx();
        Plain.Text = "No focus cues";
        Plain.SetBounds(10, 10, 160, 28);
        TButtonEx Cued = new TButtonEx();
        Cued.Text = "ShowFocusCues";
        Cued.ShowFocusCues = true;
        Cued.SetBounds(180, 10, 160, 28);

        TTrimmingLabel Label = new TTrimmingLabel();
        Label.Text = "/usr/lib/mono/4.5/System.Windows.Forms.dll";
        // EllipsisPath trims the path in its middle with an ellipsis when it does not fit the
        // label's 200-pixel width.
        Label.Trimming = StringTrimming.EllipsisPath;
        Label.SetBounds(10, 50, 200, 20);

        Panel Panel = new Panel();
        Panel.SetBounds(10, 80, 160, 100);
        TextBox Box = new TextBox();
        // The text box draws no border of its own here.
        Box.BorderStyle = BorderStyle.None;
        Box.SetBounds(200, 90, 140, 20);
        Form.Controls.AddRange(new Control[] { Plain, Cued, Label, Panel, Box });

        TBorderExtender Border = new TBorderExtender();
        Border.SetBorder3DStyle(Panel, Border3DStyle.Sunken);
        Border.SetBorder3DStyle(Box, Border3DStyle.Flat);
        // The panel's back color comes from the form's color passed through the extender's
        // TweakColor with an amount of 20.
        Panel.BackColor = Border.TweakColor(Form.BackColor, 20);

        // Runs when the form is first shown. If "quit" is among the arguments, the form closes
        // right after printing, which ends Application.Run and so Main.
        Form.Shown += delegate
        {
            Console.WriteLine("TButtonEx plain: CanSelect={0}; with ShowFocusCues: CanSelect={1}", Plain.CanSelect, Cued.CanSelect);
            Console.WriteLine("TTrimmingLabel: Trimming={0}, Text={1}", Label.Trimming, Label.Text);
            Console.WriteLine("TBorderExtender: panel {0}, DockPadding {1}; text box {2}", Border.GetBorder3DStyle(Panel), Panel.DockPadding.All, Border.GetBorder3DStyle(Box));
            Console.WriteLine("TweakColor({0}, 20) = {1}", Form.BackColor, Panel.BackColor);
            if (Array.IndexOf(Args, "quit") >= 0)
                Form.Close();
        };
        // Blocks and pumps messages until the form closes.
        Application.Run(Form);
    }
}
