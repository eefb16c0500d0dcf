// Stand-in for the application core (LANDEFEN.Components.FileTranslatorAPI); not part of the product.
using System;

namespace LANDEFEN.Components.FileTranslatorAPI
{
	/// <summary>What a file translator can do with its file types.</summary>
	[Flags]
	public enum FileTranslatorCapabilities
	{
		Open = 1,
		Import = 2,
		Save = 4,
		/// <summary>The same as Save.</summary>
		SaveFile = Save,
		/// <summary>Writes the document to a file of another kind (File > Export); the document keeps its file.</summary>
		Export = 8
	}
}
