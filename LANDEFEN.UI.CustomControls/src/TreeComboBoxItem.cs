namespace LANDEFEN.UI.CustomControls
{
	using System;
	using System.Drawing;

	/// <summary>
	/// Combo box item drawn indented by its level in a TreeComboBox. The item owns its image and
	/// releases it in Dispose.
	/// </summary>
	public class TreeComboBoxItem : CommonComboBoxItem, IDisposable
	{
		private int mLevel;

		public TreeComboBoxItem(string text, object tag)
			: base(text, tag)
		{
		}

		public TreeComboBoxItem(int level, Image image, string text, object tag)
			: base(image, text, tag)
		{
			mLevel = level;
		}

		public int Level
		{
			get { return mLevel; }
		}

		public virtual void Dispose()
		{
			if (Image != null)
			{
				Image.Dispose();
			}
		}
	}
}
