using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	sealed class ModuleInitializerAttribute : Attribute
	{
	}
}

namespace LANDEFEN.Tests
{
	static class TestHost
	{
		/// <summary>
		/// The program finds its files under its base folder, which it names with a closing
		/// separator; the test runner's domain leaves it off, so it is put back before any test.
		/// </summary>
		[ModuleInitializer]
		internal static void Init()
		{
			PropertyInfo setupProperty = typeof(AppDomain).GetProperty("SetupInformationNoCopy", BindingFlags.NonPublic | BindingFlags.Instance);
			AppDomainSetup setup = (AppDomainSetup)setupProperty.GetValue(AppDomain.CurrentDomain);
			if (!setup.ApplicationBase.EndsWith("/"))
				setup.ApplicationBase += "/";
			// Mono's file dialogs keep their last folder in the user's home; a run starts from a
			// file of its own, so a folder removed since an earlier run opens no error box.
			Type config = typeof(System.Windows.Forms.Form).Assembly.GetType("System.Windows.Forms.MWFConfig+MWFConfigInstance");
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "LANDEFEN.Tests-" + Guid.NewGuid().ToString("N") + ".mwf_config");
			foreach (string field in new[] { "default_file_name", "full_file_name" })
				config?.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, file);
		}
	}
}
