// Stand-in for the application core (LANDEFEN.Kernel.ManagedUtilities); not part of the product.
using System.Reflection;

namespace LANDEFEN.Kernel.ManagedUtilities
{
	/// <summary>Facts about the installed build.</summary>
	public static class BuildUtil
	{
		/// <summary>The build part of the kernel assembly's version.</summary>
		public static int GetBuildNumber()
		{
			return typeof(BuildUtil).Assembly.GetName().Version.Build;
		}

		/// <summary>The product's key under HKCU\Software (and its folder under the application data folder).</summary>
		public static string GetRegistryPath()
		{
			return @"LANDEFEN\Designer";
		}
	}
}
