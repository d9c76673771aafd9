/*
 * Routes exceptions from the WinForms thread-exception event and the AppDomain unhandled-exception
 * event to one of three outcomes. With SimpleMessageBox set, which is the default, the exception
 * text is shown in a message box titled with the product name. Otherwise a subscribed OnError
 * handler receives it, and with no handler a TDefaultErrorDialog is shown. Both handlers are
 * attached in the constructor, so creating the component is enough to make it active. After the
 * message box or the OnError call, ExitOnError ends the application.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Borland.Delphi;

namespace Invisibles
{
	[Borland.Delphi.TUnitNameAttribute("Invisibles.ExceptionHandler")]
	[System.Drawing.ToolboxBitmap(typeof(TExceptionHandler), "TExceptionHandler.bmp")]
	public class TExceptionHandler : System.ComponentModel.Component
	{
		internal bool FSimpleMessageBox;
		internal bool FExitOnError;
		internal UnhandledExceptionEventHandler FOnError;

		internal void ThreadExceptionHandler(Object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			TDefaultErrorDialog Dialog;
			if (FSimpleMessageBox)
			{
				System.Windows.Forms.MessageBox.Show(e.Exception.ToString(), System.Windows.Forms.Application.ProductName);
			}
			else
			{
				if (FOnError == null)
				{
					Dialog = new TDefaultErrorDialog(e.Exception);
					// The Continue button is disabled when ExitOnError is set; this path returns
					// before the Exit call at the end of the method.
					Dialog.ContinueBtn.Enabled = !FExitOnError;
					Dialog.ShowDialog();
					Dialog.Dispose();
					return;
				}
				else
				{
					// The thread's exception is passed as the exception object, and
					// IsTerminating is false.
					FOnError(sender, new UnhandledExceptionEventArgs(e.Exception, false));
				};
			};
			if (FExitOnError)
			{
				System.Windows.Forms.Application.Exit();
			};
		}

		internal void UnhandledExceptionHandler(Object sender, UnhandledExceptionEventArgs e)
		{
			TDefaultErrorDialog Dialog;
			if (FSimpleMessageBox)
			{
				System.Windows.Forms.MessageBox.Show(((System.Exception)(e.ExceptionObject)).ToString(), System.Windows.Forms.Application.ProductName);
			}
			else
			{
				if (FOnError == null)
				{
					Dialog = new TDefaultErrorDialog(((System.Exception)(e.ExceptionObject)));
					// Continue is also disabled when the runtime reports that the process is
					// terminating, because the application cannot carry on after such an
					// exception.
					Dialog.ContinueBtn.Enabled = (!e.IsTerminating) && (!FExitOnError);
					Dialog.ShowDialog();
					Dialog.Dispose();
					return;
				}
				else
				{
					FOnError(sender, e);
				};
			};
			if (FExitOnError)
			{
				System.Windows.Forms.Application.Exit();
			};
		}

		public TExceptionHandler() : base()
		{
			FSimpleMessageBox = true;
			FExitOnError = false;
			System.AppDomain.CurrentDomain.UnhandledException += (new System.UnhandledExceptionEventHandler(this.UnhandledExceptionHandler));
			System.Windows.Forms.Application.ThreadException += (new System.Threading.ThreadExceptionEventHandler(this.ThreadExceptionHandler));
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Description("Determines if a simple message box is sufficient.")]
		public bool SimpleMessageBox
		{
			get
			{ // getter
				bool Result;
				Result = FSimpleMessageBox;
				return Result;
			} // end getter

			set
			{ // setter
				FSimpleMessageBox = value;
			} // end setter
		}

		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Description("Exit application on error.")]
		public bool ExitOnError
		{
			get
			{ // getter
				bool Result;
				Result = FExitOnError;
				return Result;
			} // end getter

			set
			{ // setter
				FExitOnError = value;
			} // end setter
		}

		[System.ComponentModel.Category("Behavior")]
		[System.ComponentModel.Description("Define a customized handler for exceptions.")]
		public event System.UnhandledExceptionEventHandler OnError
		{
			add
			{ // event add
				// Add and remove lock on the component so that concurrent subscriptions cannot
				// lose a delegate between reading and writing FOnError.
				lock (this) 
				{
					FOnError = System.Delegate.Combine(FOnError, value) as UnhandledExceptionEventHandler;
				}
			} // end event add

			remove
			{ // event remove
				lock (this)
				{
					FOnError = System.Delegate.Remove(FOnError, value) as UnhandledExceptionEventHandler;
				}
			} // end event remove
		} // end event OnError
	}
}
