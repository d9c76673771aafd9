using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TD.SandBar;
using Xunit;

/// <summary>
/// Runs each test in a child process of this exe: 004 keeps its options next to the executable
/// (Path.ChangeExtension(Application.ExecutablePath, ".xml")), which must not be the test host.
/// </summary>
public static class Child
{
	static bool InChild;
	public static string OptionsPath { get { return Path.ChangeExtension(Application.ExecutablePath, ".xml"); } }

	[STAThread]
	public static int Main(string[] Args)
	{
		InChild = true;
		string[] Name = Args[0].Split('.');
		MethodInfo Test = Type.GetType(Name[0]).GetMethod(Name[1]);
		try
		{
			Test.Invoke(Activator.CreateInstance(Test.DeclaringType), null);
			return 0;
		}
		catch (TargetInvocationException E)
		{
			Console.WriteLine(E.InnerException);
			return 1;
		}
	}

	/// <summary>In the test host: runs the calling test in a child process and returns true.</summary>
	public static bool Delegated(Type Test, [CallerMemberName] string Name = null)
	{
		if (InChild)
		{
			File.Delete(OptionsPath);
			return false;
		}
		ProcessStartInfo Info = new ProcessStartInfo("mono", "\"" + new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath + "\" " + Test.Name + "." + Name);
		Info.UseShellExecute = false;
		Info.RedirectStandardOutput = true;
		Process P = Process.Start(Info);
		string Output = P.StandardOutput.ReadToEnd();
		P.WaitForExit();
		Assert.True(P.ExitCode == 0, Output);
		return true;
	}

	public static T Field<T>(object O, string Name)
	{
		return (T) O.GetType().GetField(Name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(O);
	}

	/// <summary>Activates an item of a menu of the bar as a click does: the menu opens first (BeforePopup).</summary>
	public static void Pick(Form F, string Menu, string Item)
	{
		MenuBarItem AMenu = Field<MenuBarItem>(F, Menu);
		MenuButtonItem AItem = Field<MenuButtonItem>(F, Item);
		AMenu.ShowDropDown();
		AMenu.HideDropDown();
		Assert.True(AItem.Enabled, Item + " is disabled");
		AItem.PerformClick();
	}

	/// <summary>Activates an item of the context menu of a list, opened by a right click.</summary>
	public static void PickContext(Form F, string List, string Item)
	{
		ListView AList = Field<ListView>(F, List);
		MenuButtonItem AItem = Field<MenuButtonItem>(F, Item);
		AList.ContextMenuStrip.Show(AList, new Point(5, 5));
		AList.ContextMenuStrip.Close();
		Assert.True(AItem.Enabled, Item + " is disabled");
		AItem.PerformClick();
	}

	/// <summary>Runs Action; the modal dialog it opens is filled by Fill and closed with its accept button.</summary>
	public static void Accept(Action Action, Action<Form> Fill = null)
	{
		Timer T = new Timer();
		T.Interval = 100;
		T.Tick += delegate
		{
			foreach (Form D in Application.OpenForms)
				if (D.Modal)
				{
					T.Stop();
					if (Fill != null)
						Fill(D);
					D.AcceptButton.PerformClick();
					break;
				}
		};
		T.Start();
		try
		{
			Action();
		}
		finally
		{
			T.Stop();
		}
	}
}
