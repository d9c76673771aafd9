using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using Borland.Delphi;
using Borland.Delphi.Units;
namespace Invisibles
{ 
	/// <summary>
	/// Represents a splash screen that can be displayed during application startup
	/// </summary>
	/// 
	[Borland.Delphi.TUnitName("Invisibles.Splash")]
	[ToolboxBitmap(typeof(TSplash),"TSplash.bmp")]
	public class TSplash: System.ComponentModel.Component, IDisposable
	{ 
		/// <summary>
		/// Default Form associated to the splash screen
		/// </summary>
		internal Form FSplashForm;
		
		[BrowsableAttribute(false)]
		public Form SplashForm
		{
			get
			{
				Form Result = FSplashForm;
				return Result;
			}
			set
			{
				FSplashForm = value;
			}
		}
		internal int FFadingInterval;
		/// <summary>
		/// Interval for form opacity adjustement (0 means no fading)
		/// </summary>
		
		[BrowsableAttribute(true)]
		[Category("Behavior")]
		[Description("Interval for form opacity adjustement (0 means no fading)")]
		public int FadingInterval
		{
			get
			{
				int Result = FFadingInterval;
				return Result;
			}
			set
			{
				FFadingInterval = value;
			}
		}
		internal float FOpacityDelta;
		/// <summary>
		/// Form opacity delta at every FadingInterval
		/// </summary>
		
		[BrowsableAttribute(true)]
		[Category("Behavior")]
		[Description("Form opacity delta at every FadingInterval")]
		public float OpacityDelta
		{
			get
			{
				float Result = FOpacityDelta;
				return Result;
			}
			set
			{
				FOpacityDelta = value;
			}
		}
		internal bool Closing;
		internal Thread SplashThread;
		internal System.Timers.Timer TimerFading;
		protected internal bool Disposed_;
		/// <summary>
		/// Initialize a new instance of the Splash class without a SplashForm
		/// </summary>
		public TSplash()
		{    
			FSplashForm = null;
			FFadingInterval = 0;
			// Default step of 0.1 opacity means a full fade takes about ten timer ticks.
			FOpacityDelta = 0.1f;
			Closing = false;
			this.SplashThread = null;
			this.TimerFading = null;
		}
		
		/// <summary>
		/// Initialize a new instance of Splash using a following Form
		/// </summary>
		public TSplash(Form SplashForm)
		{   
			FSplashForm = SplashForm;
			FFadingInterval = 0;
			FOpacityDelta = 0.1f;
			Closing = false;
			this.SplashThread = null;
			this.TimerFading = null;
		}
		
		/// <summary>
		/// Stop fading (if set) and close the splash	screen and thread (if associated)
		/// </summary>
		public virtual void Dispose()
		{
			// The Disposed_ flag makes repeated calls do nothing.
			if (!Disposed_)
			{
				// The last fading tick clears the field on the splash thread, so it is read once.
				System.Timers.Timer Timer = TimerFading;
				if (Timer != null)
				{
					Timer.Stop();
					// Detach the handler so a tick already queued cannot touch the form after it
					// is set to null below.
					Timer.Elapsed -= new ElapsedEventHandler(this.TimerFadingElapsed);
				}		
				if (FSplashForm != null)
				{
					// A shown form is closed on the splash thread, which owns it.
					if (FSplashForm.InvokeRequired)
						FSplashForm.Invoke(new MethodInvoker(FSplashForm.Close));
					else
						FSplashForm.Close();
				}		
				this.TimerFading = null;
				this.SplashThread = null;
				FSplashForm = null;
				base.Dispose();
				Disposed_ = true;
			}
		}
		
		/// <summary>
		/// Timer Event that manage the opacity change to build the fading effect
		/// </summary>
		internal void TimerFadingElapsed(object Sender, ElapsedEventArgs e)
		{
			if (!Closing)
			{
				// Fading in is clamped at 1 while the timer keeps running until Close is
				// requested.
				FSplashForm.Opacity = Math.Min(1, FSplashForm.Opacity + FOpacityDelta);
			}
			else
			{
				FSplashForm.Opacity = Math.Max(0, FSplashForm.Opacity - FOpacityDelta);
				// The form is closed and references dropped only once fading out reaches zero, so
				// Close with fading returns before the splash disappears.
				if (FSplashForm.Opacity <= 0)
				{
					TimerFading.Stop();
					TimerFading.Elapsed -= new ElapsedEventHandler(this.TimerFadingElapsed);
					FSplashForm.Close();
					this.TimerFading = null;
					this.SplashThread = null;
					FSplashForm = null;
				}
			}
		}
		
		/// <summary>
		/// Called by the new thread to open the form using application messaging loop
		/// </summary>
		internal void ShowForm()
		{
			// Runs a separate message loop on the splash thread, so the form lives on that thread.
			Application.Run(FSplashForm);
		}
		
		/// <summary>
		/// Request the splash screen to be opened.
		/// This method is called from the main thread
		/// </summary>
		public void Open()
		{ 
			// A second Open while the thread reference is set does nothing.
			if (this.SplashThread == null)
			{
				if (FadingInterval != 0)
				{
					// Starting at zero opacity means the fade-in begins from invisible.
					FSplashForm.Opacity = 0;
				}
				else
				{
					FSplashForm.Opacity = 1;
				}			
				this.SplashThread = new Thread(this.ShowForm);
				// A background thread does not keep the process alive if the main program ends
				// while the splash is open.
				this.SplashThread.IsBackground = true;
				// Windows Forms requires a single-threaded apartment for the thread that runs the
				// form.
				this.SplashThread.ApartmentState = ApartmentState.STA;
				this.SplashThread.Start();
				if (FadingInterval != 0)
				{
					TimerFading = new System.Timers.Timer();
					// Marshals each Elapsed event onto the splash form's thread so opacity is
					// changed on the thread that owns the form.
					TimerFading.SynchronizingObject = FSplashForm;
					TimerFading.Elapsed += new ElapsedEventHandler(this.TimerFadingElapsed);
					// FadingInterval is in milliseconds; 50 with delta 0.1 fades in about half a
					// second.
					TimerFading.Interval = FadingInterval;
					TimerFading.AutoReset = true;
					TimerFading.Start();
				}
			}
		}
		
		/// <summary>
		/// If FadingInterval is set to zero just close the form, else post an event to the timer to close the form.
		/// This method is called from the main thread
		/// </summary>
		public void Close()
		{
			if (this.SplashThread != null)
			{
				if (TimerFading != null)
				{
					// Only sets a flag; the timer handler does the fade-out and closing on later
					// ticks.
					Closing = true;
				}
				else
				{
					// With no fading the form is closed at once, on the splash thread that owns it.
					if (FSplashForm.InvokeRequired)
						FSplashForm.Invoke(new MethodInvoker(FSplashForm.Close));
					else
						FSplashForm.Close();
					this.SplashThread = null;
					FSplashForm = null;
				}
			}
		}
		
		static TSplash()
		{
			System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Invisibles.Units.Splash).TypeHandle);
		}
	}
}
