// Stand-in for the ActiveX DWG thumbnail control (AxDWGTHUMBNAILLib.AxDwgThumbnail); not part of
// the product. A plain control that keeps the values it is given and shows nothing: there is no
// DWG reader on this machine, so Picture stays empty.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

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

		/// <summary>The drawing's preview; none without a DWG reader.</summary>
		public Image Picture
		{
			get { return null; }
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
