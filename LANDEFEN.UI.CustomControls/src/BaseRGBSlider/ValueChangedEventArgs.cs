namespace LANDEFEN.UI.CustomControls.BaseRGBSlider
{
	using System;

	/// <summary>
	/// The new value of a colour channel slider or text box.
	/// </summary>
	public class ValueChangedEventArgs : EventArgs
	{
		private int mValue;

		public ValueChangedEventArgs(int value)
		{
			mValue = value;
		}

		public int Value
		{
			get { return mValue; }
		}
	}
}
