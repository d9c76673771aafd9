using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Invisibles.Units {
public static class Splash {
}

}

namespace Invisibles {
  using Invisibles.Units;

  [
    Borland.Delphi.TUnitName("Invisibles.Splash"),
    System.Drawing.ToolboxBitmap(typeof(TSplash), "TSplash.bmp")
  ]
    public class TSplash : Component, IDisposable {
    System.Windows.Forms.Form SplashForm;
    /// <summary>
    /// Application.Run blocks until SplashForm closes, so the constructor does not return while the
    /// splash is open.
    /// </summary>
    public TSplash(System.Windows.Forms.Form SplashForm) {

      this.SplashForm = SplashForm;
      // The splash is shown without a border or title bar.
      SplashForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      System.Windows.Forms.Application.Run(SplashForm);
    }
    /// <summary>
    /// Dispose closes the form and drops the reference; a second call would dereference null.
    /// </summary>
    public void Dispose() {
      SplashForm.Close();
      SplashForm = null;
    }

  }
}
