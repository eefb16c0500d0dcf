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
		}
	}
}
