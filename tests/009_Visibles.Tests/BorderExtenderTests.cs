/*
 * Tests that TBorderExtender subscribes its handlers to a control and to that control's parent
 * only once, even when the style and Dock are set again. It also checks that the Adjust style
 * removes those subscriptions. Hooks counts the subscriptions by reading Control's private event
 * list through reflection.
 */
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Visibles;
using Xunit;

// Also built into 004's tests, for the generator's own TBorderExtender.
public class BorderExtenderTests
{
    [Fact]
    public void BorderExtenderHooksAControlOnceHoweverOftenItsStyleOrDockChanges()
    {
        TBorderExtender Border = new TBorderExtender();
        Panel Parent = new Panel();
        TextBox Box = new TextBox();
        Box.Site = new DesignSite();
        Parent.Controls.Add(Box);
        Border.SetBorder3DStyle(Box, Border3DStyle.Flat);
        Border.SetBorder3DStyle(Box, Border3DStyle.Sunken);
        Box.Dock = DockStyle.Fill;
        Box.Dock = DockStyle.Top;
        // The last style set, Sunken, decides the parent's padding of 2.
        Assert.Equal(2, Parent.DockPadding.All);
        Assert.Equal(1, Hooks(Box, "DockChangedHandler"));
        Assert.Equal(1, Hooks(Parent, "ParentPaintHandler"));
        Border.SetBorder3DStyle(Box, Border3DStyle.Adjust);
        // Adjust removes every handler the extender added, on both the control and its parent.
        Assert.Equal(0, Hooks(Box, "DockChangedHandler") + Hooks(Box, "ParentChangedHandler") + Hooks(Parent, "ParentPaintHandler"));
    }

    /// <summary>How many of the control's event subscriptions go to a handler of that name.</summary>
    static int Hooks(Control C, string Handler)
    {
        // Events is a protected property of Component, so it is read through reflection.
        System.ComponentModel.EventHandlerList Events = (System.ComponentModel.EventHandlerList)typeof(System.ComponentModel.Component)
            .GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(C, null);
        // Control keys its events by static object fields; the count looks up each key, expands
        // each delegate's invocation list and counts the methods with that name, giving 0 when
        // nothing is subscribed.
        return typeof(Control).GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(F => F.FieldType == typeof(object))
            .Select(F => Events[F.GetValue(null)]).Where(D => D != null).SelectMany(D => D.GetInvocationList()).Count(D => D.Method.Name == Handler);
    }

    /// <summary>A designer's site, as the form designer gives a control.</summary>
    class DesignSite : System.ComponentModel.ISite
    {
        /// <summary>
        /// Only DesignMode carries a value; the other members return null.
        /// </summary>
        public System.ComponentModel.IComponent Component { get { return null; } }
        public System.ComponentModel.IContainer Container { get { return null; } }
        public bool DesignMode { get { return true; } }
        public string Name { get; set; }
        public object GetService(System.Type Service) { return null; }
    }
}
