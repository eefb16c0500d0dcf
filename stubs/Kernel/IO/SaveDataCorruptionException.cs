// Stand-in for the application core (LANDEFEN.Kernel.IO); not part of the product.
using System;

namespace LANDEFEN.Kernel.IO
{
	/// <summary>Thrown when data being saved turns out to be corrupt, so the file is not written.</summary>
	public class SaveDataCorruptionException : Exception
	{
		public SaveDataCorruptionException(string message) : base(message) { }
	}
}
