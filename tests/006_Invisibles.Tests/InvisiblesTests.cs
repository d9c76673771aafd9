/*
 * Checks three parts of the Invisibles library directly, with no main form: version info read from
 * its own assembly file, the splash form run from its own thread with and without fading, and the
 * exception handler with its error dialog. Controls and Click reach the dialog's buttons and
 * private click handlers by reflection.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Invisibles;
using Xunit;

public class InvisiblesTests
{
    [Fact]
    public void VersionInfoReadsTheFieldsOfAFileOnlyWhenEnabled()
    {
        string Library = typeof(TVersionInfo).Assembly.Location;
        TVersionInfo Info = new TVersionInfo();
        Info.FileName = Library;
        Assert.Equal("006_Invisibles", Info.ProductName);
        Assert.Equal("1.0.0.0", Info.FileVersion);
        Assert.Equal("1", Info.MajorVersion);
        Assert.Equal(1, Info.FileVersionNum.MajVer);
        // A component made with a container reads nothing, so ProductName stays empty.
        TVersionInfo Designed = new TVersionInfo(new System.ComponentModel.Container());
        Designed.FileName = Library;
        Assert.Equal("", Designed.ProductName);
    }

    [Fact]
    public void SplashOpensAndClosesWithAndWithoutFading()
    {
        // The splash form belongs to the splash thread: a close from here must go through it.
        Control.CheckForIllegalCrossThreadCalls = true;
        // With no fading interval set, opacity is already 1.0 after a second, and Close clears
        // SplashForm before returning.
        Form Plain = new Form();
        TSplash Splash = new TSplash(Plain);
        Splash.Open();
        Thread.Sleep(1000);
        Assert.Equal(1.0, Plain.Opacity);
        Splash.Close();
        Assert.Null(Splash.SplashForm);
        Splash = new TSplash(new Form());
        Splash.Open();
        Thread.Sleep(1000);
        // Dispose clears SplashForm just as Close does.
        Splash.Dispose();
        Assert.Null(Splash.SplashForm);
        Control.CheckForIllegalCrossThreadCalls = false;

        Form Faded = new Form();
        Splash = new TSplash(Faded);
        // With a 20 ms fading interval, the form reaches full opacity within 1.5 s, checked to one
        // decimal place.
        Splash.FadingInterval = 20;
        Splash.Open();
        Thread.Sleep(1500);
        Assert.Equal(1.0, Faded.Opacity, 1);
        Splash.Close();
        // With fading, Close returns while the form is still there; the loop waits up to 50 × 100
        // ms = 5 s for SplashForm to clear.
        Assert.NotNull(Splash.SplashForm);
        for (int I = 0; I < 50 && Splash.SplashForm != null; I++)
            Thread.Sleep(100);
        Assert.Null(Splash.SplashForm);
    }

    [Fact]
    public void ExceptionHandlerPassesThreadErrorsToOnError()
    {
        TExceptionHandler Handler = new TExceptionHandler();
        // With SimpleMessageBox off, OnError receives the exception object itself.
        Handler.SimpleMessageBox = false;
        object Seen = null;
        Handler.OnError += (Sender, e) => Seen = e.ExceptionObject;
        Exception Failure = new InvalidOperationException("lost");
        Handler.ThreadExceptionHandler(this, new ThreadExceptionEventArgs(Failure));
        Assert.Same(Failure, Seen);
    }

    [Fact]
    public void DefaultErrorDialogOpensShortShowsMoreAndCopies()
    {
        TDefaultErrorDialog Dialog = new TDefaultErrorDialog(new InvalidOperationException("lost"));
        Button More = Controls(Dialog).First(C => C.Name == "MoreBtn");
        int Short = Dialog.Size.Height;
        // The dialog opens shorter than OriginalHeight; More toggles between the two heights and
        // relabels its button.
        Assert.True(Short < Dialog.OriginalHeight);
        Click(Dialog, "MoreBtn_Click");
        Assert.Equal(Dialog.OriginalHeight, Dialog.Size.Height);
        Assert.Equal("&Less <<", More.Text);
        Click(Dialog, "MoreBtn_Click");
        Assert.Equal(Short, Dialog.Size.Height);
        Click(Dialog, "CopyBtn_Click");
        Assert.Contains("System.InvalidOperationException: lost", Clipboard.GetText());
        Assert.True(Dialog.ContinueBtn.Enabled);
    }

    static System.Collections.Generic.IEnumerable<Button> Controls(Control Parent)
    {
        // Walks the control tree depth-first, listing each button before any buttons inside it.
        return Parent.Controls.Cast<Control>().SelectMany(C => (C is Button ? new[] { (Button)C } : new Button[0]).Concat(Controls(C)));
    }

    static void Click(Form Dialog, string Handler)
    {
        // Invokes a private handler of the dialog with a null sender and empty event args.
        typeof(TDefaultErrorDialog).GetMethod(Handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Dialog, new object[] { null, EventArgs.Empty });
    }
}
