// Short example of the 006_Invisibles library. Prints the version info of FILE (default: this
// program), then runs the steps named on the command line in order:
//   splash | fade          TSplash opened and closed, without and with FadingInterval
//   box | dialog | onerror the first paint of a new panel fails; TExceptionHandler reports it with
//                          SimpleMessageBox, the default error dialog, or an OnError handler
//   quit                   closes the example (else it stays open)
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Invisibles;

static class InvisiblesExample
{
    static string[] Steps;
    static Form Window;
    static TExceptionHandler Handler;

    [STAThread]
    static void Main(string[] Args)
    {
        bool Named = Args.Length > 0 && File.Exists(Args[0]);
        string FileName = Named ? Args[0] : Application.ExecutablePath;
        Index = Named ? 0 : -1;
        TVersionInfo Info = new TVersionInfo();
        Info.FileName = FileName;
        Console.WriteLine("TVersionInfo {0}: ProductName={1} FileVersion={2} MajorVersion={3} MinorVersion={4} Release={5} Build={6} CompanyName={7} FileDescription={8}",
            Info.FileName, Info.ProductName, Info.FileVersion, Info.MajorVersion, Info.MinorVersion, Info.Release, Info.Build,
            Info.CompanyName, Info.FileDescription);

        Steps = Args;
        Handler = new TExceptionHandler();
        // Runs after the handler's own report, so the next step waits for its dialog to close.
        Application.ThreadException += delegate { Next(); };
        Window = new Form();
        Window.Text = "006_Invisibles example";
        Window.Shown += delegate { Next(); };
        Application.Run(Window);
    }

    static int Index;

    static void Next()
    {
        // The default error dialog's Close button exits the application: the window is gone then.
        if (Window.IsHandleCreated)
            Window.BeginInvoke((MethodInvoker)Step);
    }

    static void Step()
    {
        if (++Index >= Steps.Length)
            return;
        string Name = Steps[Index];
        Console.WriteLine("step " + Name);
        if (Name == "splash" || Name == "fade")
        {
            Form SplashForm = new Form();
            SplashForm.Text = "Splash";
            SplashForm.Controls.Add(new Label { Text = "Loading...", Dock = DockStyle.Fill });
            TSplash Splash = new TSplash(SplashForm);
            Splash.FadingInterval = Name == "fade" ? 50 : 0;
            Splash.Open();
            Thread.Sleep(1500);
            Console.WriteLine("splash visible={0} opacity={1:0.0}", SplashForm.Visible, SplashForm.Opacity);
            Splash.Close();
            Thread.Sleep(Name == "fade" ? 1500 : 200);
            Console.WriteLine("splash closed={0}", SplashForm.IsDisposed || !SplashForm.Visible);
        }
        else if (Name == "box" || Name == "dialog" || Name == "onerror")
        {
            Handler.SimpleMessageBox = Name == "box";
            if (Name == "onerror")
                Handler.OnError += Reported;
            // A new panel for each failure: on mono a window whose paint failed is not painted again.
            Panel Failing = new Panel { Dock = DockStyle.Fill };
            Failing.Paint += delegate
            {
                Window.Controls.Remove(Failing);
                throw new InvalidOperationException("Example failure (" + Name + ")");
            };
            Window.Controls.Add(Failing);
            return;
        }
        else if (Name == "quit")
            Window.Close();
        Next();
    }

    static void Reported(object Sender, UnhandledExceptionEventArgs e)
    {
        Console.WriteLine("OnError: " + ((Exception)e.ExceptionObject).Message);
        Handler.OnError -= Reported;
    }
}
