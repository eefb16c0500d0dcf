// Stand-in for the application core (LANDEFEN.Components.FileTranslatorAPI); not part of the product.
using System;
using System.Collections.Generic;
using System.Text;

namespace LANDEFEN.Components.FileTranslatorAPI
{
	/// <summary>The registered file translators, looked up by extension and capability.</summary>
	public static class FileTranslatorManager
	{
		private static readonly List<AFileTranslator> msTranslators = new List<AFileTranslator>();

		/// <summary>Adds a translator; the host registers its translator plug-ins at start-up.</summary>
		public static void RegisterFileTranslator(AFileTranslator translator)
		{
			if (!msTranslators.Contains(translator))
			{
				msTranslators.Add(translator);
			}
		}

		/// <summary>The first registered translator that handles the extension (without dot, any case) with all the capabilities, or null.</summary>
		public static AFileTranslator GetFileTranslator(string extension, FileTranslatorCapabilities capabilities)
		{
			foreach (AFileTranslator translator in msTranslators)
			{
				if ((translator.Capabilities & capabilities) != capabilities)
				{
					continue;
				}
				foreach (string ext in translator.Extensions)
				{
					if (string.Equals(ext, extension, StringComparison.OrdinalIgnoreCase))
					{
						return translator;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// A file dialog filter with one entry per translator that has the capabilities, in
		/// registration order, e.g. "Drawing (*.irf)|*.irf".
		/// </summary>
		public static string FilterForFileDialog(FileTranslatorCapabilities capabilities)
		{
			StringBuilder filter = new StringBuilder();
			foreach (AFileTranslator translator in msTranslators)
			{
				if ((translator.Capabilities & capabilities) != capabilities || translator.Extensions.Length == 0)
				{
					continue;
				}
				string patterns = "*." + string.Join(";*.", translator.Extensions);
				if (filter.Length > 0)
				{
					filter.Append('|');
				}
				filter.Append(translator.Description).Append(" (").Append(patterns).Append(")|").Append(patterns);
			}
			return filter.ToString();
		}
	}
}
