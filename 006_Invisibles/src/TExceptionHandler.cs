/*
 * Reports exceptions that reach the application's two global error events,
 * AppDomain.CurrentDomain.UnhandledException and Application.ThreadException. The component joins
 * both events when it is constructed and leaves them when it is disposed. Both handlers take the
 * same path: a plain message box with the full exception text when SimpleMessageBox is set,
 * otherwise the OnError subscribers, otherwise a TDefaultErrorDialog that is shown modally and
 * then freed. After the report has run, ExitOnError closes the application through
 * Application.Exit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Invisibles.Units {
public static class ExceptionHandler {
}

}

namespace Invisibles {
  using Invisibles.Units;

  [
    System.Drawing.ToolboxBitmapAttribute(typeof(TExceptionHandler), "TExceptionHandler.bmp"),
    Borland.Delphi.TUnitName("Invisibles.ExceptionHandler")
  ]
    public class TExceptionHandler : Component {

    /// <summary>
    /// Defaults to true, so the OnError subscribers and the default dialog stay unused until this
    /// is cleared.
    /// </summary>
    private bool FSimpleMessageBox = true;
    [
      Category("Behavior"),
      Description("Determines if a simple message box is sufficient."),
      Browsable(true)
    ]
      public bool SimpleMessageBox {
      get {
        bool Result = FSimpleMessageBox;
        return Result;
      }
      set {
        FSimpleMessageBox = value;
      }
    }

    private bool FExitOnError = false;
    [
      Description("Exit application on error."),
      Browsable(true),
      Category("Behavior")
    ]
      public bool ExitOnError {
      get {
        bool Result = FExitOnError;
        return Result;
      }
      set {
        FExitOnError = value;
      }
    }

    public TExceptionHandler() {

      // Subscribing in the constructor hooks both error sources for the whole application; every
      // instance adds its own pair of handlers, and Dispose removes them.
      AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
      Application.ThreadException += new ThreadExceptionEventHandler(ThreadExceptionHandler);

    }

    protected override void Dispose(bool Disposing) {
      // A fresh delegate can remove the one added in the constructor because delegates compare
      // equal by their target instance and method.
      AppDomain.CurrentDomain.UnhandledException -= new UnhandledExceptionEventHandler(UnhandledExceptionHandler);
      Application.ThreadException -= new ThreadExceptionEventHandler(ThreadExceptionHandler);
      base.Dispose(Disposing);
    }

    internal void ThreadExceptionHandler(object sender, ThreadExceptionEventArgs e) {

      if (FSimpleMessageBox) {
        MessageBox.Show(e.Exception.ToString(),
          Application.ProductName);

      }
      else {
        if (FOnError == null) {
          TDefaultErrorDialog ErrorDialog = new TDefaultErrorDialog(e.Exception);
          // The application is about to exit below when FExitOnError is set, so continuing makes
          // no sense and the button is disabled.
          ErrorDialog.ContinueBtn.Enabled = !FExitOnError;
          ErrorDialog.ShowDialog();
          Borland.Delphi.TObjectHelper.Free(ErrorDialog);
        }
        else {
          // The thread exception is rewrapped as a non-terminating UnhandledExceptionEventArgs, so
          // one event type serves both error sources.
          FOnError(sender, new UnhandledExceptionEventArgs(e.Exception, false));
        }
      }

      // This runs after every reporting path, including a custom OnError handler.
      if (FExitOnError) {
        Application.Exit();
      }


    }

    internal void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e) {
      if (FSimpleMessageBox) {
        MessageBox.Show(((Exception)(e.ExceptionObject)).ToString(),
          Application.ProductName);

      }
      else {
        if (FOnError == null) {
          TDefaultErrorDialog ErrorDialog = new TDefaultErrorDialog((Exception)(e.ExceptionObject));
          // The runtime sets IsTerminating when the process will end after this event, so
          // continuing is blocked in that case too.
          ErrorDialog.ContinueBtn.Enabled = !(e.IsTerminating || FExitOnError);
          ErrorDialog.ShowDialog();
          Borland.Delphi.TObjectHelper.Free(ErrorDialog);

        }
        else {
          FOnError(sender, e);
        }
      }

      if (FExitOnError) {
        Application.Exit();
      }
    }

    private UnhandledExceptionEventHandler FOnError;
    [
    Description("Define a customized handler for exceptions."),
    Category("Behavior")
    ]
    public event UnhandledExceptionEventHandler OnError {
      // Synchronized on an instance accessor locks the component itself, so concurrent add and
      // remove calls cannot lose a subscriber.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add {
        FOnError = (UnhandledExceptionEventHandler)Delegate.Combine(FOnError, value);
      }
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove {
        FOnError = (UnhandledExceptionEventHandler)Delegate.Remove(FOnError, value);
      }
    }



  }

}
