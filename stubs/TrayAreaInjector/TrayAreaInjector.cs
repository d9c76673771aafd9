// Stand-in for the COM server behind ITrayArea: text panels that plug-ins put in the IDE's status
// area. There is no COM on mono, so it is a plain class; every TrayAreaClass object works on the
// one status area of the IDE (static), as every COM client of the server does, and prints each
// change to the console.
using System;
using System.Collections.Generic;

namespace TrayAreaInjector
{
    public interface ITrayArea
    {
        int AddPanel(string Text);
        void SetPanelText(int Panel, string Text);
        void RemovePanel(int Panel);
    }

    public class TrayAreaClass : ITrayArea
    {
        /// <summary>The status area's panels by number, in the order they were added.</summary>
        public static readonly SortedDictionary<int, string> Panels = new SortedDictionary<int, string>();
        private static int FNextPanel;

        /// <summary>Adds a panel with the text and returns its number.</summary>
        public int AddPanel(string Text)
        {
            int Result = FNextPanel++;
            Panels.Add(Result, Text);
            Console.WriteLine("tray: panel {0} added \"{1}\"", Result, Text);
            return Result;
        }

        public void SetPanelText(int Panel, string Text)
        {
            Panels[Panel] = Text;
            Console.WriteLine("tray: panel {0} text \"{1}\"", Panel, Text);
        }

        /// <summary>Removes the panel; a number that holds no panel (such as -1, none made yet) changes nothing.</summary>
        public void RemovePanel(int Panel)
        {
            if (Panels.Remove(Panel))
                Console.WriteLine("tray: panel {0} removed", Panel);
        }
    }
}
