// Stand-in for the Produire runtime (Produire.Core): only the members that shellfish calls; it runs no script, it prints it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Produire
{
	public class RuntimeHelper
	{
		public static void InitApp()
		{
		}
	}

	public class ProduireFile
	{
		public string Text;

		public static ProduireFile Load(Assembly assm, string ns, string name)
		{
			Stream stream = assm.GetManifestResourceStream(ns + "." + name);
			if(stream == null) return null;
			ProduireFile file = new ProduireFile();
			using(StreamReader reader = new StreamReader(stream))
			{
				file.Text = reader.ReadToEnd();
			}
			return file;
		}
	}

	public class ScriptEngine
	{
		public string[] ApplicationArguments;

		public static void SetMessageNotifierName(string name)
		{
		}

		public void SetInvokeControl()
		{
		}

		public void LoadAppResource(string name)
		{
		}

		public void Run(ProduireFile file, Produire.TypeModel.PluginManager pm)
		{
			Console.WriteLine(file.Text);
			foreach(string arg in ApplicationArguments)
			{
				Console.WriteLine(arg);
			}
		}
	}
}

namespace Produire.TypeModel
{
	public class PluginManager
	{
		public static Dictionary<string,Assembly> GetResourceAssemblies(Dictionary<string,Assembly> list)
		{
			Assembly mainasm = Assembly.GetEntryAssembly();
			foreach(string resname in mainasm.GetManifestResourceNames())
			{
				if(!resname.EndsWith(".resources")) continue;
				using(ResourceReader reader = new ResourceReader(mainasm.GetManifestResourceStream(resname)))
				{
					foreach(DictionaryEntry entry in reader)
					{
						byte[] data = entry.Value as byte[];
						string name = (string)entry.Key;
						if(data != null && !list.ContainsKey(name)) list[name] = Assembly.Load(data);
					}
				}
			}
			return list;
		}

		public static void LoadBaseLibrary()
		{
		}

		public void LoadAsStandard(Assembly assm, string fileName)
		{
			Console.WriteLine(fileName + ": " + assm.FullName);
		}
	}
}
