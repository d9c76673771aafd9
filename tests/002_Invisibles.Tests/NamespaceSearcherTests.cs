/*
 * Drives the namespace-search dialog through its private fields and handlers by reflection. Each
 * test first calls Child.Delegated, which reruns it in a child process from the test host and
 * returns true there, so the test body runs only in the child. Start gives each run a temp folder
 * with agrep, a type list and options, then shows a new dialog. Search fills the target, error
 * count and anchors and calls the search handler, and Rows reads a result tab back as
 * Name/Namespace pairs joined by semicolons.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NamespaceSearchDialog;
using Xunit;

// The dialog is built the way its Main builds it: options next to the executable (this test
// exe, run as a child process by Child.Delegated) name the type list; agrep.exe is found on the PATH.
public class NamespaceSearcherTests
{
    TNamespaceSearchDialog Dialog;

    void Start()
    {
        string Dir = Path.Combine(Path.GetTempPath(), "ns" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Dir);
        // ln -sf links the system agrep under the name agrep.exe, and WaitForExit makes sure the
        // link exists before the dialog looks for it.
        Process.Start("ln", "-sf /usr/bin/agrep " + Path.Combine(Dir, "agrep.exe")).WaitForExit();
        Environment.SetEnvironmentVariable("PATH", Dir + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Dir, "data"));
        // Form occurs only with "@" as its last field, so a search for form lists nothing; Timer
        // has one plain entry and one with "@".
        string[] Types = { "ArrayList,System.Collections", "TArrayList,System.Collections", "Hashtable,System.Collections",
            "Timer,System.Timers", "Timer,System.Threading,@", "Form,System.Windows.Forms,@",
            "Queue,System.Collections.Generic", "Queue,System.Collections" };
        // One anyType element typed xsd:string per entry under KnownTypes, the form the type list
        // is read from.
        File.WriteAllText(Path.Combine(Dir, "types.xml"),
            "<TTypeList xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:xsd='http://www.w3.org/2001/XMLSchema'><KnownTypes>"
            + string.Concat(Types.Select(T => "<anyType xsi:type='xsd:string'>" + T + "</anyType>")) + "</KnownTypes></TTypeList>");
        File.WriteAllText(Child.OptionsPath, "<TOptions><TypeListPath>" + Path.Combine(Dir, "types.xml") + "</TypeListPath></TOptions>");
        Dialog = new TNamespaceSearchDialog();
        Dialog.Show();
    }

    T Get<T>(string Name) { return (T)typeof(TNamespaceSearchDialog).GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Dialog); }
    void Call(string Name) { typeof(TNamespaceSearchDialog).GetMethod(Name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Dialog, new object[] { null, EventArgs.Empty }); }
    /// <summary>
    /// Each tab page holds a TFrameList as its first control, and its ListResults is the result
    /// list.
    /// </summary>
    ListView Page(int Index) { return ((FrameList.TFrameList)Get<TabControl>("TabControl").TabPages[Index].Controls[0]).ListResults; }
    static string Rows(ListView List) { return string.Join(";", List.Items.Cast<ListViewItem>().Select(I => I.Text + "/" + I.SubItems[1].Text)); }

    void Search(string Target, int Errors, bool Begin = false, bool End = false)
    {
        Get<TextBox>("TextTarget").Text = Target;
        Get<NumericUpDown>("UpDownErrorN").Value = Errors;
        // Both anchors are set every time, so an anchor from an earlier search does not carry
        // over.
        Get<RadioButton>("RadioBegin").Checked = Begin;
        Get<RadioButton>("RadioEnd").Checked = End;
        Call("BtnSearch_Click");
    }

    [Fact]
    public void SearchListsMatchesWithErrorsAnchorsAndEveryNamespace()
    {
        if (Child.Delegated(GetType())) return;
        Start();
        // With one error allowed, arrylist matches ArrayList, which differs by one missing letter,
        // and TArrayList, which contains ArrayList.
        Search("arrylist", 1);
        Assert.Equal("ArrayList/System.Collections;TArrayList/System.Collections", Rows(Page(0)));
        // A single match is the last line agrep prints.
        Search("arrylist", 1, Begin: true);
        Assert.Equal("ArrayList/System.Collections", Rows(Page(0)));
        Search("timer", 0, End: true);
        // The name is searched once and listed with each of its namespaces; names whose last
        // field is "@" are not searched themselves.
        Assert.Equal("Timer/System.Threading;Timer/System.Timers", Rows(Page(0)));
        // A name in two namespaces is listed once with each, a namespace inside another's name too.
        Search("queue", 0);
        Assert.Equal("Queue/System.Collections;Queue/System.Collections.Generic", Rows(Page(0)));
        Search("form", 0);
        // Form's only entry ends in "@", so nothing is listed.
        Assert.Equal("", Rows(Page(0)));
        Assert.True(Get<Button>("BtnSearch").Enabled);
        Get<TextBox>("TextTarget").Text = "  ";
        // A target of only spaces counts as blank, so both Search and Refine turn off.
        Assert.False(Get<Button>("BtnSearch").Enabled);
        Assert.False(Get<Button>("BtnRefine").Enabled);
    }

    [Fact]
    public void RefineSearchesTheSelectedRowsOnANewTab()
    {
        if (Child.Delegated(GetType())) return;
        Start();
        Search("list", 0);
        // ArrayList and TArrayList match list in that order, as in the first test, so row 1 is
        // TArrayList; Refine then searches tarr among the selected rows only.
        Page(0).Items[1].Selected = true;
        Get<TextBox>("TextTarget").Text = "tarr";
        Call("BtnRefine_Click");
        Assert.Equal(2, Get<TabControl>("TabControl").TabPages.Count);
        Assert.Equal("TArrayList/System.Collections", Rows(Page(1)));
    }

    [Fact]
    public void ContextMenuDeletesAndCopies()
    {
        if (Child.Delegated(GetType())) return;
        Start();
        // t matches ArrayList, TArrayList, Hashtable and both Timer rows; Queue and Form contain
        // no t.
        Search("t", 0);
        ListView List = Page(0);
        // With no row selected and only one tab, deleting lines or the page is unavailable.
        Call("ContextMenu_Popup");
        Assert.False(Get<MenuItem>("ItemPageDelete").Enabled);
        Assert.False(Get<MenuItem>("ItemDeleteLines").Enabled);
        // The first Timer row is the System.Threading one, as the namespace copied next shows.
        List.Items.Cast<ListViewItem>().First(I => I.Text == "Timer").Selected = true;
        Call("ContextMenu_Popup");
        Assert.True(Get<MenuItem>("ItemCopyType").Enabled);
        Call("ItemCopyType_Click");
        Assert.Equal("Timer", Clipboard.GetText());
        Call("ItemCopyNamespace_Click");
        Assert.Equal("System.Threading", Clipboard.GetText());
        Call("ItemDeleteLines_Click");
        Assert.Equal("ArrayList/System.Collections;TArrayList/System.Collections;Hashtable/System.Collections;Timer/System.Timers", Rows(List));
        List.Items[0].Selected = true;
        // Deleting by namespace with the ArrayList row selected removes all three
        // System.Collections rows at once.
        Call("ItemDeleteNamespace_Click");
        Assert.Equal("Timer/System.Timers", Rows(List));
        List.Items[0].Selected = true;
        Get<TextBox>("TextTarget").Text = "timer";
        Call("BtnRefine_Click");
        Call("ContextMenu_Popup");
        // Page delete becomes enabled once refining has added a second tab.
        Assert.True(Get<MenuItem>("ItemPageDelete").Enabled);
        Call("ItemPageDelete_Click");
        Assert.Single(Get<TabControl>("TabControl").TabPages);
    }

    [Fact]
    public void ColumnClickSortsTheRows()
    {
        if (Child.Delegated(GetType())) return;
        Start();
        Search("t", 0);
        ListView List = Page(0);
        // The handler belongs to the frame, the list's parent; column 1 sorts by namespace and
        // column 0 by name, with ArrayList first.
        typeof(FrameList.TFrameList).GetMethod("ListResults_ColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(List.Parent, new object[] { List, new ColumnClickEventArgs(1) });
        Assert.Equal("System.Collections;System.Collections;System.Collections;System.Threading;System.Timers",
            string.Join(";", List.Items.Cast<ListViewItem>().Select(I => I.SubItems[1].Text)));
        typeof(FrameList.TFrameList).GetMethod("ListResults_ColumnClick", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(List.Parent, new object[] { List, new ColumnClickEventArgs(0) });
        Assert.Equal("ArrayList", List.Items[0].Text);
    }

    [Fact]
    public void StateIsKeptAcrossRunsAndTheFirstArgumentSetsTheTarget()
    {
        if (Child.Delegated(GetType())) return;
        Start();
        Get<NumericUpDown>("UpDownErrorN").Value = 3;
        Get<RadioButton>("RadioEnd").Checked = true;
        Dialog.Size = new System.Drawing.Size(640, 480);
        // The size, error count and anchor set on the first dialog come back in the next one,
        // which is created after the first is disposed.
        Dialog.Dispose();
        using (TNamespaceSearchDialog Next = new TNamespaceSearchDialog())
        {
            Next.Show();
            Assert.Equal(new System.Drawing.Size(640, 480), Next.Size);
            Assert.Equal(3, ((NumericUpDown)typeof(TNamespaceSearchDialog).GetField("UpDownErrorN", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Next)).Value);
            Assert.True(((RadioButton)typeof(TNamespaceSearchDialog).GetField("RadioEnd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Next)).Checked);
            // In the child, the first argument is the Class.Method name that Delegated passed, and
            // it becomes the target text.
            Assert.Equal(Environment.GetCommandLineArgs()[1], ((TextBox)typeof(TNamespaceSearchDialog).GetField("TextTarget", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Next)).Text);
        }
    }

    [Fact]
    public void ThreadErrorsReachOnErrorAsTheirException()
    {
        if (Child.Delegated(GetType())) return;
        Invisibles.TExceptionHandler Handler = new Invisibles.TExceptionHandler();
        Handler.SimpleMessageBox = false;
        object Seen = null;
        Handler.OnError += (Sender, e) => Seen = e.ExceptionObject;
        Exception Failure = new InvalidOperationException("lost");
        // OnThreadException raises Application.ThreadException as an error on the UI thread would,
        // and OnError receives the very same exception object.
        Application.OnThreadException(Failure);
        Assert.Same(Failure, Seen);
    }
}
