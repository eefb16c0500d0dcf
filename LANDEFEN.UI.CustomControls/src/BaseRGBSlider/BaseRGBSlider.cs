/*
 * Keeps one colour and three channel rows, each a slider and a number box, in step with each
 * other. A change from any slider or box goes to ChannelValueChanged. It clamps the new channel to
 * 0..255, keeps alpha and the other two channels, and sets Color. The setter then writes the
 * colour back to every row through UpdateControls and raises ColorChanged. mUpdatingControls is
 * true while UpdateControls writes to the rows, so the ValueChanged events those writes may raise
 * do not feed back into Color. Slider drag start and end are passed on as StartDragTick and
 * FinishDragTick.
 */
namespace LANDEFEN.UI.CustomControls.BaseRGBSlider
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using LANDEFEN.MathLib;

	/// <summary>
	/// Red, green and blue sliders with their number boxes, a swatch of the colour and a button for
	/// a colour dialog. Derived classes decide what the swatch and the button open.
	/// </summary>
	public class BaseRGBSlider : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Vertical pitch of a row. Labels, sliders, boxes, the swatch and the button are placed in
		/// multiples of it, and the control is three rows (60 pixels) tall.
		/// </summary>
		private const int kRowHeight = 20;
		private static readonly string[] msChannelNames = { "R", "G", "B" };

		/// <summary>
		/// Index 0, 1 and 2 are red, green and blue, in the same order as msChannelNames and the
		/// rgb arrays in ChannelValueChanged and UpdateControls.
		/// </summary>
		private ColorSlider[] mSliders = new ColorSlider[3];
		private ColorTextBox[] mTextBoxes = new ColorTextBox[3];
		private ColorSwatch mColorSwatch;
		private Button mColorDialogButton;
		private FColor mColor = new FColor(System.Drawing.Color.Black);
		/// <summary>
		/// True only while UpdateControls writes to the rows; while it is true, ChannelValueChanged
		/// returns at once.
		/// </summary>
		private bool mUpdatingControls;

		public event EventHandler ColorChanged;
		public event EventHandler StartDragTick;
		public event EventHandler FinishDragTick;

		public BaseRGBSlider()
		{
			SuspendLayout();
			for (int i = 0; i < 3; i++)
			{
				Label label = new Label();
				label.Text = msChannelNames[i];
				// Row i starts at i * 20, so the labels sit at y = 3, 23 and 43, three pixels
				// below the top of their slider and box.
				label.Bounds = new Rectangle(0, i * kRowHeight + 3, 14, 16);
				Controls.Add(label);

				mSliders[i] = new ColorSlider();
				mSliders[i].Bounds = new Rectangle(16, i * kRowHeight, 120, 18);
				mSliders[i].Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
				// Sliders and boxes share ChannelValueChanged, which finds the channel by
				// comparing the sender with both arrays.
				mSliders[i].ValueChanged += new ColorSlider.ValueChangedEventDelegate(ChannelValueChanged);
				mSliders[i].DragSliderBegin += new EventHandler(SliderDragBegin);
				mSliders[i].DragSliderEnd += new EventHandler(SliderDragEnd);
				Controls.Add(mSliders[i]);

				mTextBoxes[i] = new ColorTextBox();
				mTextBoxes[i].MaximumValue = 255;
				mTextBoxes[i].Bounds = new Rectangle(140, i * kRowHeight, 34, 18);
				mTextBoxes[i].Anchor = AnchorStyles.Top | AnchorStyles.Right;
				mTextBoxes[i].ValueChanged += new ColorTextBox.ValueChangedEventHandler(ChannelValueChanged);
				Controls.Add(mTextBoxes[i]);
			}

			mColorSwatch = new ColorSwatch();
			// The swatch spans the first two rows (38 pixels high), and the button takes the third
			// row below it.
			mColorSwatch.Bounds = new Rectangle(178, 0, 30, 2 * kRowHeight - 2);
			mColorSwatch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mColorSwatch.Click += new EventHandler(ClikOnColorSwatch);
			Controls.Add(mColorSwatch);

			mColorDialogButton = new Button();
			mColorDialogButton.Text = "...";
			mColorDialogButton.Bounds = new Rectangle(178, 2 * kRowHeight, 30, 18);
			mColorDialogButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			mColorDialogButton.Click += new EventHandler(OpenColorDialogButtonClick);
			Controls.Add(mColorDialogButton);

			Size = new Size(210, 3 * kRowHeight);
			ResumeLayout(false);
			// Runs after the rows exist, so the sliders, boxes and swatch show the starting black;
			// unlike the setter, this does not raise ColorChanged.
			UpdateControls();
		}

		/// <summary>
		/// Setting the colour moves the sliders and boxes and raises ColorChanged.
		/// </summary>
		public FColor Color
		{
			get { return mColor; }
			set
			{
				// Nothing compares the new colour with the old one, so every assignment updates
				// the rows and raises ColorChanged.
				mColor = value;
				UpdateControls();
				OnColorChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnColorChanged(EventArgs e)
		{
			if (ColorChanged != null)
				ColorChanged(this, e);
		}

		/// <summary>
		/// Derived classes open their colour dialog here; the base keeps the colour as it is.
		/// </summary>
		protected virtual void ClikOnColorSwatch(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Derived classes open their colour dialog here; the base keeps the colour as it is.
		/// </summary>
		protected virtual void OpenColorDialogButtonClick(object sender, EventArgs e)
		{
		}

		private void ChannelValueChanged(object sender, ValueChangedEventArgs e)
		{
			// Skips the events raised by UpdateControls's own writes; without this check, each
			// write would set Color again.
			if (mUpdatingControls)
				return;

			// Starts from the current colour so that the untouched channels and alpha stay as they
			// are. Example: colour (A 255, R 10, G 20, B 30) and the green box sends 300; the
			// value is clamped to 255, giving (255, 10, 255, 30).
			Color c = mColor.SystemColor;
			int[] rgb = { c.R, c.G, c.B };
			for (int i = 0; i < 3; i++)
			{
				if (sender == mSliders[i] || sender == mTextBoxes[i])
					rgb[i] = Math.Max(0, Math.Min(255, e.Value));
			}
			Color = new FColor(System.Drawing.Color.FromArgb(c.A, rgb[0], rgb[1], rgb[2]));
		}

		private void SliderDragBegin(object sender, EventArgs e)
		{
			if (StartDragTick != null)
				StartDragTick(this, e);
		}

		private void SliderDragEnd(object sender, EventArgs e)
		{
			if (FinishDragTick != null)
				FinishDragTick(this, e);
		}

		private void UpdateControls()
		{
			mUpdatingControls = true;
			Color c = mColor.SystemColor;
			int[] rgb = { c.R, c.G, c.B };
			// For each channel row, the slider's background runs from gradient[i, 0] to
			// gradient[i, 1].
			Color[,] gradient = GradientHelper.UpdateGraident(c);
			for (int i = 0; i < 3; i++)
			{
				mSliders[i].Value = rgb[i];
				mSliders[i].GradientStartColor = gradient[i, 0];
				mSliders[i].GradientEndColor = gradient[i, 1];
				mTextBoxes[i].Value = rgb[i];
			}
			mColorSwatch.Color = mColor;
			mUpdatingControls = false;
		}
	}
}
