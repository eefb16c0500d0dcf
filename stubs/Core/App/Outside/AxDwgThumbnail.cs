// Stand-in for the ActiveX DWG thumbnail control (AxDWGTHUMBNAILLib.AxDwgThumbnail); not part of
// the product. A plain control that keeps the values it is given; its Picture is the one the
// stand-in drawing reader draws of the file's layout, asked through the file's translator.
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using LANDEFEN.Components.FileTranslatorAPI;

namespace AxDWGTHUMBNAILLib
{
	public class AxDwgThumbnail : Control, ISupportInitialize
	{
		private string mDwgFileName;
		private AxHost.State mOcxState;

		public bool HasFocusRect { get; set; }

		public Color BitmapBackColor { get; set; }

		public int BorderStyle { get; set; }

		public string DwgFileName
		{
			get { return mDwgFileName; }
			set { mDwgFileName = value; }
		}

		/// <summary>The drawing's preview, or null without a file or a translator that opens it.</summary>
		public Image Picture
		{
			get
			{
				if (string.IsNullOrEmpty(mDwgFileName))
				{
					return null;
				}
				AFileTranslator translator = FileTranslatorManager.GetFileTranslator(Path.GetExtension(mDwgFileName).TrimStart('.'), FileTranslatorCapabilities.Open);
				return translator == null ? null : translator.GetPreview(mDwgFileName);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AxHost.State OcxState
		{
			get { return mOcxState; }
			set { mOcxState = value; }
		}

		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}
	}
}
