/*
 * Starts a script application whose runtime libraries are stored as byte arrays in the embedded
 * resource set. The static constructor loads five libraries from those bytes into a shared
 * dictionary keyed by full assembly name. It also hooks AssemblyResolve so that later requests are
 * served from the same resources. Main sets up Windows Forms, and RunCode then passes the
 * dictionary to PluginManager, removes the resolver, registers the five libraries, configures a
 * ScriptEngine and runs the script file stored in the entry assembly. Unhandled exceptions are
 * shown in a message box.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using Produire;
using Produire.TypeModel;

internal partial class MainClass
{
	private static ScriptEngine eng;
	/// <summary>
	/// Maps a full assembly name to its loaded assembly; a null value marks a name whose load was
	/// already tried and failed.
	/// </summary>
	public static Dictionary<string,Assembly> list = new Dictionary<string,Assembly>();
	
	/// <summary>
	/// Resource keys are assembly full names, and each value is that assembly's raw bytes.
	/// </summary>
	private static ResourceManager rm = new ResourceManager("shellfish.PApplication", typeof(MainClass).Assembly);

	static MainClass()
	{
		// Hooked before the loads below, so a failed load still reaches the message box.
		AppDomain.CurrentDomain.UnhandledException +=
			new UnhandledExceptionEventHandler(HandleException);
		Assembly assm;
		assm = Assembly.Load((byte[])rm.GetObject("utopiat.Host, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
		list[assm.FullName] = assm;
		assm = Assembly.Load((byte[])rm.GetObject("Produire.Core, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
		list[assm.FullName] = assm;
		assm = Assembly.Load((byte[])rm.GetObject("Produire.WinControl, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
		list[assm.FullName] = assm;
		assm = Assembly.Load((byte[])rm.GetObject("Produire.PGraphics, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
		list[assm.FullName] = assm;
		assm = Assembly.Load((byte[])rm.GetObject("Produire.Multimedia, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"));
		list[assm.FullName] = assm;
		
		// From here on, any assembly the runtime cannot find is looked up in the resources.
		AppDomain.CurrentDomain.AssemblyResolve +=
			new ResolveEventHandler(Resolve);
	}
	
	private static Assembly Resolve(object sender, System.ResolveEventArgs e)
	{			
		string iname = e.Name;

		// Storing null before the attempt means a failed or repeated request for this name returns
		// null instead of trying again.
		if(!list.ContainsKey(iname))
		{
			list[iname] = null;
			try {
				Assembly assm = Assembly.Load((byte[])rm.GetObject(iname));
				// The entry for the requested name stays null unless the loaded assembly's full
				// name equals it.
				list[assm.FullName] = assm;
			}catch{}
		}
		return list[iname];
	}

	private static void HandleException(object sender, UnhandledExceptionEventArgs e)
	{
		System.Windows.Forms.MessageBox.Show(e.ExceptionObject.ToString(), "shellfish");
	}

	[STAThread]
	public static void Main(string[] args)
	{
		System.Windows.Forms.Application.EnableVisualStyles();
		System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
		RuntimeHelper.InitApp();
		MainClass app = new MainClass();
		app.RunCode(args);
	}
	
	internal void RunCode(string[] args)
	{
		// The result replaces the dictionary, and the resolver is removed only after this call.
		list = PluginManager.GetResourceAssemblies(list);
		AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(Resolve);
		PluginManager.LoadBaseLibrary();
		PluginManager pm = new PluginManager();
		// Each lookup uses the same full names as the static constructor, pairing each assembly
		// with a file name.
		pm.LoadAsStandard(list["utopiat.Host, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"],"utopiat.Host.dll");
		pm.LoadAsStandard(list["Produire.Core, Version=0.1.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"],"Produire.Core.dll");
		pm.LoadAsStandard(list["Produire.WinControl, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"],"Produire.WinControl.dll");
		pm.LoadAsStandard(list["Produire.PGraphics, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"],"Produire.PGraphics.dll");
		pm.LoadAsStandard(list["Produire.Multimedia, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11"],"Produire.Multimedia.dll");

		Assembly mainasm = Assembly.GetEntryAssembly();
		
		ScriptEngine.SetMessageNotifierName("Produire.CoreLibrary.WinFormMessageNotifier, Produire.WinControl, Version=1.0.0.0, Culture=neutral, PublicKeyToken=cdfd51753ea89a11");
		eng = new ScriptEngine();
		eng.ApplicationArguments = args;
		eng.SetInvokeControl();
		eng.LoadAppResource("shellfish.PApplication");

		ProduireFile pfile = ProduireFile.Load(mainasm,"shellfish","縄文.rdrx");
		// The script runs only if the file was found; otherwise RunCode returns without running
		// anything.
		if((object)pfile != null) eng.Run(pfile, pm);
	}
}
