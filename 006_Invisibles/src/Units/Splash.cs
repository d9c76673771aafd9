/*
 * Declares an empty static class Splash in the Invisibles.Units namespace.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Invisibles.Units {
public static class Splash {
}

}
