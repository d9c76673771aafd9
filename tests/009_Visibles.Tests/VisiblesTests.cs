/*
 * Tests for the Visibles controls: TButtonEx becomes selectable only while ShowFocusCues is on,
 * and TTrimmingLabel builds its StringFormat from its Trimming. TBorderExtender pads panels and
 * the parents of docked controls and changes colours per channel.
 */
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Visibles;
using Xunit;

public class VisiblesTests
{
    [Fact]
    public void ButtonExTakesFocusOnlyWithShowFocusCues()
    {
        TButtonEx Button = new TButtonEx();
        // A new button cannot be selected until ShowFocusCues is set.
        Assert.False(Button.CanSelect);
        Button.ShowFocusCues = true;
        Assert.True(Button.CanSelect);
        Button.ShowFocusCues = false;
        Assert.False(Button.CanSelect);
    }

    [Fact]
    public void TrimmingLabelDrawsItsTextSingleLineWithItsTrimming()
    {
        TTrimmingLabel Label = new TTrimmingLabel();
        Label.Text = "/usr/lib/mono/4.5/System.Windows.Forms.dll";
        Label.SetBounds(0, 0, 120, 20);
        // CreateStringFormat is not public, so the test reaches it through reflection.
        MethodInfo Create = typeof(TTrimmingLabel).GetMethod("CreateStringFormat", BindingFlags.Instance | BindingFlags.NonPublic);
        StringFormat Format = (StringFormat)Create.Invoke(Label, null);
        Assert.Equal(StringTrimming.None, Format.Trimming);
        // With no trimming the text may wrap; setting a trimming also sets NoWrap.
        Assert.Equal((StringFormatFlags)0, Format.FormatFlags & StringFormatFlags.NoWrap);
        Label.Trimming = StringTrimming.EllipsisPath;
        Format = (StringFormat)Create.Invoke(Label, null);
        Assert.Equal(StringTrimming.EllipsisPath, Format.Trimming);
        Assert.Equal(StringFormatFlags.NoWrap, Format.FormatFlags & StringFormatFlags.NoWrap);
        Bitmap Shot = new Bitmap(120, 20);
        Label.DrawToBitmap(Shot, new Rectangle(0, 0, 120, 20));
        // At least one dark pixel shows that the text was actually drawn into the bitmap.
        Assert.Contains(Enumerable.Range(0, 120 * 20).Select(I => Shot.GetPixel(I % 120, I / 120)), C => C.GetBrightness() < 0.3);
    }

    [Fact]
    public void BorderExtenderPadsPanelsAndParentsOfDockedControls()
    {
        TBorderExtender Border = new TBorderExtender();
        Panel Panel = new Panel();
        Border.SetBorder3DStyle(Panel, Border3DStyle.Sunken);
        Assert.Equal(2, Panel.DockPadding.All);

        TextBox Box = new TextBox();
        Box.Dock = DockStyle.Fill;
        Border.SetBorder3DStyle(Box, Border3DStyle.RaisedOuter);
        Panel.Controls.Add(Box);
        // A docked child pads its parent by the width of its own border, and moving it to another
        // panel moves the padding with it.
        Assert.Equal(1, Panel.DockPadding.All);
        Panel Other = new Panel();
        Other.Controls.Add(Box);
        Assert.Equal(0, Panel.DockPadding.All);
        Assert.Equal(1, Other.DockPadding.All);
        Assert.False(Border.CanExtend(new Form()));
        // Each channel is shifted and clamped to 0..255 with full alpha: 250+10 gives 255, 220+10
        // gives 230 and 30+10 gives 40.
        Assert.Equal(Color.FromArgb(255, 255, 230, 40), Border.TweakColor(Color.FromArgb(250, 220, 30), 10));
        Assert.Equal(Color.FromArgb(255, 0, 30, 50), Border.TweakColor(Color.FromArgb(5, 40, 60), -10));
        // Separate shifts for each channel: 5-10 is clamped to 0, 40+0 stays 40 and 60+10 gives
        // 70.
        Assert.Equal(Color.FromArgb(255, 0, 40, 70), Border.TweakColor(Color.FromArgb(5, 40, 60), -10, 0, 10));
    }
}
