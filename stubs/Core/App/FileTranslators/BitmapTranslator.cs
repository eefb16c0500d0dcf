// Stand-in for the application's bitmap export plug-in (LANDEFEN.PlugIns.FileTranslators); not part
// of the product. It draws the document's page through the bitmap renderer and writes the picture.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LANDEFEN.AppApi;
using LANDEFEN.BitmapApi;
using LANDEFEN.Components.FileTranslatorAPI;
using LANDEFEN.CoreApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.PlugIns.FileTranslators
{
	/// <summary>Exports the drawing's page as a picture (*.png, *.bmp, *.jpg) at 150 pixels per inch.</summary>
	public class BitmapTranslator : AFileTranslator
	{
		private const float kPixelsPerInch = 150f;
		private static readonly string[] msExtensions = new string[] { "png", "bmp", "jpg" };

		public override string Description
		{
			get { return "Bitmap images"; }
		}

		public override string[] Extensions
		{
			get { return msExtensions; }
		}

		public override FileTranslatorCapabilities Capabilities
		{
			get { return FileTranslatorCapabilities.Export; }
		}

		/// <summary>Writes the page in the format the file's extension names.</summary>
		public override bool SaveFile(string fileName, Document document, object options)
		{
			OnProgressStart();
			try
			{
				float inches = Core.UnitsManager.InchesConverter.ConvertTo(1f) * kPixelsPerInch;
				int width = Math.Max(1, (int)Math.Round(document.PageSize.Width * inches));
				int height = Math.Max(1, (int)Math.Round(document.PageSize.Height * inches));
				ACLSCompliantBitmapStorage storage = (ACLSCompliantBitmapStorage)((ABitmapManager)Core.GetService(typeof(ABitmapManager)))
					.CreateStorage(typeof(ColorA32));
				storage.Allocate(width, height);
				try
				{
					using (IBitmapRenderer renderer = ((IBitmapRender)Core.GetService(typeof(IBitmapRender))).CreateRenderer(App.DisplayManager))
					{
						renderer.SetRenderScene(TimeValue.Zero, document, 0, true);
						renderer.RenderToBitmap(storage, true);
					}
					using (Bitmap picture = storage.CopyToSystemBitmap())
					{
						picture.Save(fileName, Format(fileName));
					}
				}
				finally
				{
					storage.ReleaseRef(true);
				}
				SetProgress(100);
			}
			finally
			{
				OnProgressEnd();
			}
			return true;
		}

		private static ImageFormat Format(string fileName)
		{
			switch (Path.GetExtension(fileName).ToLowerInvariant())
			{
				case ".bmp":
					return ImageFormat.Bmp;
				case ".jpg":
					return ImageFormat.Jpeg;
				default:
					return ImageFormat.Png;
			}
		}
	}
}
