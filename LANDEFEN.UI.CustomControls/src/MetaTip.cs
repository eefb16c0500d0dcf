namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Shows the help description of a control while the mouse rests on it. The control's
	/// IMetaTipProvider.GetTip() gives the help key, which MetaServe looks up in the help file;
	/// a key without a description shows nothing.
	/// </summary>
	public static class MetaTip
	{
		private const int kTipDuration = 5000;
		private static V12ToolTip msToolTip;

		public static void AttachMetaTip(Control control)
		{
			control.MouseHover += new EventHandler(ControlMouseHover);
			control.MouseLeave += new EventHandler(ControlMouseLeave);
		}

		private static void ControlMouseHover(object sender, EventArgs e)
		{
			IMetaTipProvider provider = sender as IMetaTipProvider;
			string key = (provider == null) ? null : provider.GetTip();
			if (string.IsNullOrEmpty(key))
				return;

			MetaServe metaServe = new MetaServe();
			System.Xml.XmlNode helpSet = metaServe.SetList(key);
			if (helpSet == null || helpSet.Attributes["key"].Value != key)
				return;

			if (msToolTip == null)
				msToolTip = new V12ToolTip();
			msToolTip.Show(metaServe.GetTip(key), kTipDuration);
		}

		private static void ControlMouseLeave(object sender, EventArgs e)
		{
			if (msToolTip != null)
				msToolTip.Hide();
		}
	}
}
