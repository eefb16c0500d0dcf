// Stand-in for the application's native file translator plug-in (LANDEFEN.PlugIns.FileTranslators);
// not part of the product. It reads and writes the document through the document's own scene
// file methods, which use the serializer.
using System;
using System.Drawing;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.PlugIns.FileTranslators
{
	/// <summary>The program's own drawing files (*.irf): open, import (merge) and save.</summary>
	public class IRFTranslator : AFileTranslator
	{
		private static readonly string[] msExtensions = new string[] { "irf" };

		public override string Description
		{
			get { return "IRF files"; }
		}

		public override string[] Extensions
		{
			get { return msExtensions; }
		}

		public override FileTranslatorCapabilities Capabilities
		{
			get { return FileTranslatorCapabilities.Open | FileTranslatorCapabilities.Import | FileTranslatorCapabilities.Save; }
		}

		/// <summary>Reads the file into the scene's document.</summary>
		public override Document OpenFile(string fileName, object options, bool interactive, bool showProgress)
		{
			Document document = Core.Scene.Document;
			Run(showProgress, delegate { document.LoadSceneFile(fileName); });
			return document;
		}

		/// <summary>Adds the file's figures, blocks and styles to the document.</summary>
		public override bool ImportFile(string fileName, Document document, object options, bool interactive, bool showProgress)
		{
			Run(showProgress, delegate { document.MergeSceneFile(fileName, null); });
			return true;
		}

		public override bool SaveFile(string fileName, Document document, object options)
		{
			Run(true, delegate { document.SaveSceneFile(fileName); });
			return true;
		}

		/// <summary>The thumbnail stored in the file, or null.</summary>
		public override Image GetPreview(string fileName)
		{
			return Core.Scene.Document.LoadThumbnail(fileName);
		}

		/// <summary>Runs the work between the progress start and end events (when showProgress), ending at 100.</summary>
		private void Run(bool showProgress, Action work)
		{
			if (showProgress)
			{
				OnProgressStart();
			}
			try
			{
				work();
				SetProgress(100);
			}
			finally
			{
				if (showProgress)
				{
					OnProgressEnd();
				}
			}
		}
	}
}
