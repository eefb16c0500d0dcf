/*
 * Holds one integer channel value kept between MinimumValue and MaximumValue, which default to 0
 * and 255. Typed text is committed only on Return or loss of focus: it is parsed, clamped, stored
 * through Value and written back. Value raises ValueChanged only when the number changes.
 * IsInputKey uses mEntered to track uncommitted typing.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace LANDEFEN.UI.CustomControls.BaseRGBSlider
{
	/// <summary>
	/// A color channel input class
	/// </summary>
	public class ColorTextBox : TextBox
	{
		private const int kMaxValue = 255;
		private const int kMinValue = 0;

		static ColorTextBox()
		{
			MessageFilter.RegisterFocusType(typeof(ColorTextBox), false);
		}
		/// <summary>
		/// MaximumValue going to 255 re-clamps the zero Value, which stays 0, and MinimumValue is
		/// already 0, so Text is set here because no setter wrote it.
		/// </summary>
		public ColorTextBox()
		{
			InitializeComponent();
			MaximumValue = kMaxValue;
			MinimumValue = kMinValue;
			Text = mValue.ToString();
		}

		private void InitializeComponent()
		{
			BorderStyle = BorderStyle.FixedSingle;
			TextAlign = HorizontalAlignment.Right;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				// UpdateText is needed even when Value is unchanged: with Value 255 and text
				// "300", the clamp gives 255, the setter skips, and only this call rewrites the
				// box.
				Value = GetValueFromInputText(Text);
				UpdateText();
			}
			base.OnKeyDown(e);
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
				e.Handled = true;
			base.OnKeyPress(e);
		}

		/// <summary>
		/// True when nothing has been typed since the last commit. Ctrl+Z and Ctrl+Y count as input
		/// keys only while it is false.
		/// </summary>
		private bool mEntered = true;
		protected override bool IsInputKey(Keys keyData)
		{
			Keys key = keyData;
			bool ctrl = (key & Keys.Control) != 0;

			key &= ~Keys.Shift;
			key &= ~Keys.Control;
			key &= ~Keys.Alt;

			if (!mEntered && ctrl
				&& (key == Keys.Z || key == Keys.Y))
			{
				return true;
			}

			if (key == Keys.Return)
			{
				mEntered = true;
				return true;
			}
			else if (!ctrl)
				mEntered = false;

			if (key == Keys.Delete || key == Keys.Back)
				return true;

			// Digits
			int kc = (int)keyData;
			// keyData still carries its modifier bits here, so a digit pressed with Shift, Ctrl or
			// Alt does not match these ranges.
			if ((kc > 95 && kc < 112) ||
				(kc > 185 && kc < 227) ||
				(kc > 47 && kc < 58))
				return true;

			// Ctrl combinations
			if (ctrl)
			{
				switch (key)
				{
					// Ctrl+A too: Mono's text box selects all only once the key reaches it.
					case Keys.A:
					case Keys.C:
					case Keys.V:
					case Keys.X:
						return true;
				}
			}

			if (base.IsInputKey(keyData))
				return true;
			return false;
		}

		/// <summary>
		/// Text that does not parse keeps the current value, so "abc" reverts on commit, while "-7"
		/// is clamped up to MinimumValue.
		/// </summary>
		private int GetValueFromInputText(string text)
		{
			int val;
			if (Int32.TryParse(text, out val))
			{
				val = Clamp(val);
			}
			else
			{
				val = mValue;
			}
			return val;
		}

		private void UpdateText()
		{
			Text = Value.ToString();
			mEntered = true;
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Value = GetValueFromInputText(Text);
			UpdateText();
			base.OnLostFocus(e);
		}

		public delegate void ValueChangedEventHandler(object sender, ValueChangedEventArgs e);
		public event ValueChangedEventHandler ValueChanged;

		private int mMaximumValue;
		private int mMinimumValue;
		private int mValue;

		public int Value
		{
			get { return mValue; }
			set
			{
				if (mValue != value)
				{
					mValue = value;
					UpdateText();
					ValueChangedEventArgs e = new ValueChangedEventArgs(mValue);
					OnValueChanged(e);
				}
			}
		}

		private void OnValueChanged(ValueChangedEventArgs e)
		{
			if (ValueChanged != null)
				ValueChanged(this, e);
		}

		public int MaximumValue
		{
			get { return mMaximumValue; }
			set
			{
				if (mMaximumValue != value)
				{
					// Keeps MinimumValue no greater than MaximumValue and re-clamps Value.
					// Lowering the maximum to 100 while Value is 200 sets Value to 100 and raises
					// ValueChanged.
					mMaximumValue = value;
					if (MinimumValue > mMaximumValue)
						MinimumValue = mMaximumValue;
					Value = Clamp(Value);
				}
			}
		}

		public int MinimumValue
		{
			get { return mMinimumValue; }
			set
			{
				if (mMinimumValue != value)
				{
					mMinimumValue = value;
					if (MaximumValue < mMinimumValue)
						MaximumValue = mMinimumValue;
					Value = Clamp(Value);
				}
			}
		}

		private int Clamp(int inputValue)
		{
			return Math.Max(MinimumValue, Math.Min(inputValue, MaximumValue));
		}
	}
}
