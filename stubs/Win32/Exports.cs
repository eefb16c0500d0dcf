// Stand-in for the Windows API on machines without Windows; not part of the product.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace LANDEFEN.Win32Host
{
	/// <summary>Marks a static method <c>IntPtr F(Args a)</c> as the answer to exported
	/// functions of the native stand-in libraries, by the method's name or the names given.</summary>
	[AttributeUsage(AttributeTargets.Method)]
	internal sealed class ExportAttribute : Attribute
	{
		public readonly string[] Names;

		public ExportAttribute(params string[] names)
		{
			Names = names;
		}

		/// <summary>What the function returns when its answer fails with an exception (FALSE,
		/// NULL, or E_FAIL for the functions that return an HRESULT).</summary>
		public int Fail;
	}

	/// <summary>The arguments of an exported function, as the native stand-in passes them: each
	/// one pointer sized. An int argument fills the low half only.</summary>
	internal unsafe struct Args
	{
		readonly IntPtr* mArgs;

		public Args(IntPtr args)
		{
			mArgs = (IntPtr*)args;
		}

		public IntPtr this[int i]
		{
			get { return mArgs[i]; }
		}

		public int Int(int i)
		{
			return unchecked((int)(long)mArgs[i]);
		}

		public uint UInt(int i)
		{
			return unchecked((uint)(long)mArgs[i]);
		}

		public bool Bool(int i)
		{
			return Int(i) != 0;
		}

		/// <summary>A POINT (two ints) passed by value: it travels in one register.</summary>
		public System.Drawing.Point Point(int i)
		{
			long v = (long)mArgs[i];
			return new System.Drawing.Point(unchecked((int)v), unchecked((int)(v >> 32)));
		}

		/// <summary>A string passed with CharSet.Ansi or CharSet.Auto: Mono passes those as UTF-8
		/// here.</summary>
		public string Str(int i)
		{
			return Marshal.PtrToStringAnsi(mArgs[i]);
		}

		/// <summary>A string passed with CharSet.Unicode.</summary>
		public string WStr(int i)
		{
			return Marshal.PtrToStringUni(mArgs[i]);
		}

		/// <summary>Writes a string into a CharSet.Auto buffer of cch bytes (UTF-8 here),
		/// NUL-terminated and cut to fit.</summary>
		public static void WriteStr(IntPtr buffer, int cch, string text)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			int n = Math.Min(bytes.Length, cch - 1);
			Marshal.Copy(bytes, 0, buffer, n);
			Marshal.WriteByte(buffer, n, 0);
		}

		/// <summary>Writes a string into a UTF-16 buffer of cch characters, NUL-terminated and cut
		/// to fit.</summary>
		public static void WriteWStr(IntPtr buffer, int cch, string text)
		{
			int n = Math.Min(text.Length, cch - 1);
			Marshal.Copy(text.ToCharArray(), 0, buffer, n);
			Marshal.WriteInt16(buffer, n * 2, 0);
		}
	}

	/// <summary>Hands the native stand-in libraries the function that answers each export.</summary>
	public static class Exports
	{
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		delegate IntPtr Native(IntPtr args);

		static readonly object msLock = new object();
		static Dictionary<string, MethodInfo> msMethods;
		/// <summary>The delegates behind the function pointers handed out, kept alive.</summary>
		static readonly Dictionary<string, Native> msNatives = new Dictionary<string, Native>();

		/// <summary>Called by a native stand-in library (through Mono's embedding API) on the first
		/// call of the export of the given name in this application domain.</summary>
		public static IntPtr Resolve(string name)
		{
			lock (msLock)
			{
				Native native;
				if (!msNatives.TryGetValue(name, out native))
				{
					if (msMethods == null)
						msMethods = FindExports();
					MethodInfo method;
					if (!msMethods.TryGetValue(name, out method))
						return IntPtr.Zero;
					Func<Args, IntPtr> answer = (Func<Args, IntPtr>)Delegate.CreateDelegate(typeof(Func<Args, IntPtr>), method);
					IntPtr fail = new IntPtr(((ExportAttribute)method.GetCustomAttributes(typeof(ExportAttribute), false)[0]).Fail);
					native = delegate (IntPtr args)
					{
						try
						{
							return answer(new Args(args));
						}
						catch (Exception e)
						{
							Console.Error.WriteLine("win32 stand-in: {0} failed: {1}", name, e);
							return fail;
						}
					};
					msNatives.Add(name, native);
				}
				return Marshal.GetFunctionPointerForDelegate(native);
			}
		}

		static Dictionary<string, MethodInfo> FindExports()
		{
			Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
			foreach (Type type in typeof(Exports).Assembly.GetTypes())
			{
				foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				{
					object[] attributes = method.GetCustomAttributes(typeof(ExportAttribute), false);
					if (attributes.Length == 0)
						continue;
					string[] names = ((ExportAttribute)attributes[0]).Names;
					if (names.Length == 0)
						names = new string[] { method.Name };
					foreach (string name in names)
						methods.Add(name, method);
				}
			}
			return methods;
		}
	}
}
