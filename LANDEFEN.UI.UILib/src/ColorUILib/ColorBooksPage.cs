/*
 * Hosts a colour books control beside a colour swatch, red, green and blue sliders and a
 * canvas-preview checkbox, and acts as a thin facade over the books control. Its public methods
 * forward book creation, entry insertion, match and search display, and cancel to the books
 * control. Events flow the other way too: slider value changes set the books control's
 * slider-editing flag, and its book-style event turns the sliders on or off. Construction only
 * builds and wires the controls, and Initialize is a separate step.
 */
namespace LANDEFEN.UI.UILib.ColorUILib
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using LANDEFEN.UI.CustomControls;

	/// <summary>
	/// Summary description for ColorBooksPage.
	/// </summary>
	public class ColorBooksPage : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.CheckBox mPreviewInCanvasCheckBox;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Starts with an empty current colour and a black original colour, and nothing in this
		/// class changes either value after InitializeComponent.
		/// </summary>
		private ColorSwatchControl mColorBooksSwatchControl; 
		/// <summary>
		/// The sliders are bound to the Red, Green and Blue fields, show no decimal places and
		/// range from 0 to 255. They step by 1.0, which is the designer's decimal 10 at scale 1.
		/// </summary>
		private ColorSliderButton mRedSliderButton;
		private ColorSliderButton mGreenSliderButton;
		private ColorSliderButton mBlueSliderButton;
		
		// Control part of ColorBooks
		private ColorBooksControl mColorBooksControl;

		public ColorBooksPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Subscribed after InitializeComponent so the handler is attached to the control the
			// designer created; the event's bool argument turns all three sliders on or off
			// together.
			this.mColorBooksControl.BookStyleChanged += new ColorBooksControl.BookStyleChangedEventHandler(ChangeSliderButtonEnable);

			// All three sliders share one pattern: a value change marks the books control as
			// slider-edited only while that slider's numeric box has focus.
			this.mRedSliderButton.ValueChanged += new EventHandler(this.RedSliderButtonValueChanged);
			this.mGreenSliderButton.ValueChanged += new EventHandler(this.GreenSliderButtonValueChanged);
			this.mBlueSliderButton.ValueChanged += new EventHandler(this.BlueSliderButtonValueChanged);
		}

		/// <summary>
		/// Delegates to the books control; call after construction, since the constructor only
		/// builds and wires the controls.
		/// </summary>
		internal void Initialize()
		{
			mColorBooksControl.Initialize(); 
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here. Child controls in Controls are
			// disposed by the base UserControl.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColorBooksPage));
			this.mColorBooksSwatchControl = new ColorSwatchControl();
			this.mRedSliderButton = new ColorSliderButton();
			this.mGreenSliderButton = new ColorSliderButton();
			this.mBlueSliderButton = new ColorSliderButton();
			this.mColorBooksControl = new ColorBooksControl();
			this.mPreviewInCanvasCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.mRedSliderButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mGreenSliderButton)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mBlueSliderButton)).BeginInit();
			this.SuspendLayout();
			// 
			// mColorBooksSwatchControl
			// 
			this.mColorBooksSwatchControl.CurrentColor = System.Drawing.Color.Empty;
			resources.ApplyResources(this.mColorBooksSwatchControl, "mColorBooksSwatchControl");
			this.mColorBooksSwatchControl.Name = "mColorBooksSwatchControl";
			this.mColorBooksSwatchControl.OriginalColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.mColorBooksSwatchControl.TabStop = false;
			// 
			// mRedSliderButton
			// 
			this.mRedSliderButton.BindingField = "Red";
			this.mRedSliderButton.BorderColor = System.Drawing.Color.FromArgb(192, 210, 224);
			this.mRedSliderButton.DecimalPlaces = 0;
			this.mRedSliderButton.FreezePainting = false;
			this.mRedSliderButton.HasImageIcon = false;
			this.mRedSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mRedSliderButton.Icon")));
			this.mRedSliderButton.IconRightSpace = 5;
			this.mRedSliderButton.Increment = new decimal(new int[] {
			10,
			0,
			0,
			65536});
			this.mRedSliderButton.Indeterminate = false;
			resources.ApplyResources(this.mRedSliderButton, "mRedSliderButton");
			this.mRedSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
			this.mRedSliderButton.LocationHintX = -1;
			this.mRedSliderButton.LocationHintY = -1;
			this.mRedSliderButton.MarginBottom = 0;
			this.mRedSliderButton.MarginLeft = 0;
			this.mRedSliderButton.MarginRight = 0;
			this.mRedSliderButton.MarginTop = 0;
			this.mRedSliderButton.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mRedSliderButton.Minimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mRedSliderButton.Name = "mRedSliderButton";
			this.mRedSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mRedSliderButton.NumericText = "0";
			this.mRedSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.mRedSliderButton.PixelSnap = 1;
			this.mRedSliderButton.ShowControl = true;
			this.mRedSliderButton.SizeHint = new System.Drawing.Size(0, 0);
			this.mRedSliderButton.SizeHintHeight = 0;
			this.mRedSliderButton.SizeHintWidth = 0;
			this.mRedSliderButton.SliderMaximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mRedSliderButton.SliderMinimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mRedSliderButton.SlowDown = new decimal(new int[] {
			5,
			0,
			0,
			65536});
			this.mRedSliderButton.SpeedUp = new decimal(new int[] {
			20,
			0,
			0,
			65536});
			this.mRedSliderButton.ToolTipContent = null;
			this.mRedSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
			this.mRedSliderButton.UseSliderMaximum = false;
			this.mRedSliderButton.UseSliderMinimum = false;
			this.mRedSliderButton.Value = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			// 
			// mGreenSliderButton
			// 
			this.mGreenSliderButton.BindingField = "Green";
			this.mGreenSliderButton.BorderColor = System.Drawing.Color.FromArgb(192, 210, 224);
			this.mGreenSliderButton.DecimalPlaces = 0;
			this.mGreenSliderButton.FreezePainting = false;
			this.mGreenSliderButton.HasImageIcon = false;
			this.mGreenSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mGreenSliderButton.Icon")));
			this.mGreenSliderButton.IconRightSpace = 5;
			this.mGreenSliderButton.Increment = new decimal(new int[] {
			10,
			0,
			0,
			65536});
			this.mGreenSliderButton.Indeterminate = false;
			resources.ApplyResources(this.mGreenSliderButton, "mGreenSliderButton");
			this.mGreenSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
			this.mGreenSliderButton.LocationHintX = -1;
			this.mGreenSliderButton.LocationHintY = -1;
			this.mGreenSliderButton.MarginBottom = 0;
			this.mGreenSliderButton.MarginLeft = 0;
			this.mGreenSliderButton.MarginRight = 0;
			this.mGreenSliderButton.MarginTop = 0;
			this.mGreenSliderButton.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mGreenSliderButton.Minimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mGreenSliderButton.Name = "mGreenSliderButton";
			this.mGreenSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mGreenSliderButton.NumericText = "0";
			this.mGreenSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.mGreenSliderButton.PixelSnap = 1;
			this.mGreenSliderButton.ShowControl = true;
			this.mGreenSliderButton.SizeHint = new System.Drawing.Size(0, 0);
			this.mGreenSliderButton.SizeHintHeight = 0;
			this.mGreenSliderButton.SizeHintWidth = 0;
			this.mGreenSliderButton.SliderMaximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mGreenSliderButton.SliderMinimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mGreenSliderButton.SlowDown = new decimal(new int[] {
			5,
			0,
			0,
			65536});
			this.mGreenSliderButton.SpeedUp = new decimal(new int[] {
			20,
			0,
			0,
			65536});
			this.mGreenSliderButton.ToolTipContent = null;
			this.mGreenSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
			this.mGreenSliderButton.UseSliderMaximum = false;
			this.mGreenSliderButton.UseSliderMinimum = false;
			this.mGreenSliderButton.Value = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			// 
			// mBlueSliderButton
			// 
			this.mBlueSliderButton.BindingField = "Blue";
			this.mBlueSliderButton.BorderColor = System.Drawing.Color.FromArgb(192, 210, 224);
			this.mBlueSliderButton.DecimalPlaces = 0;
			this.mBlueSliderButton.FreezePainting = false;
			this.mBlueSliderButton.HasImageIcon = false;
			this.mBlueSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mBlueSliderButton.Icon")));
			this.mBlueSliderButton.IconRightSpace = 5;
			this.mBlueSliderButton.Increment = new decimal(new int[] {
			10,
			0,
			0,
			65536});
			this.mBlueSliderButton.Indeterminate = false;
			resources.ApplyResources(this.mBlueSliderButton, "mBlueSliderButton");
			this.mBlueSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
			this.mBlueSliderButton.LocationHintX = -1;
			this.mBlueSliderButton.LocationHintY = -1;
			this.mBlueSliderButton.MarginBottom = 0;
			this.mBlueSliderButton.MarginLeft = 0;
			this.mBlueSliderButton.MarginRight = 0;
			this.mBlueSliderButton.MarginTop = 0;
			this.mBlueSliderButton.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mBlueSliderButton.Minimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mBlueSliderButton.Name = "mBlueSliderButton";
			this.mBlueSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.mBlueSliderButton.NumericText = "0";
			this.mBlueSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.mBlueSliderButton.PixelSnap = 1;
			this.mBlueSliderButton.ShowControl = true;
			this.mBlueSliderButton.SizeHint = new System.Drawing.Size(0, 0);
			this.mBlueSliderButton.SizeHintHeight = 0;
			this.mBlueSliderButton.SizeHintWidth = 0;
			this.mBlueSliderButton.SliderMaximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.mBlueSliderButton.SliderMinimum = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			this.mBlueSliderButton.SlowDown = new decimal(new int[] {
			5,
			0,
			0,
			65536});
			this.mBlueSliderButton.SpeedUp = new decimal(new int[] {
			20,
			0,
			0,
			65536});
			this.mBlueSliderButton.ToolTipContent = null;
			this.mBlueSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
			this.mBlueSliderButton.UseSliderMaximum = false;
			this.mBlueSliderButton.UseSliderMinimum = false;
			this.mBlueSliderButton.Value = new decimal(new int[] {
			0,
			0,
			0,
			65536});
			// 
			// mColorBooksControl
			// 
			resources.ApplyResources(this.mColorBooksControl, "mColorBooksControl");
			this.mColorBooksControl.Name = "mColorBooksControl";
			// 
			// mPreviewInCanvasCheckBox
			// 
			resources.ApplyResources(this.mPreviewInCanvasCheckBox, "mPreviewInCanvasCheckBox");
			this.mPreviewInCanvasCheckBox.Name = "mPreviewInCanvasCheckBox";
			this.mPreviewInCanvasCheckBox.UseVisualStyleBackColor = true;
			// 
			// ColorBooksPage
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mPreviewInCanvasCheckBox);
			this.Controls.Add(this.mColorBooksSwatchControl);
			this.Controls.Add(this.mRedSliderButton);
			this.Controls.Add(this.mGreenSliderButton);
			this.Controls.Add(this.mBlueSliderButton);
			this.Controls.Add(this.mColorBooksControl);
			this.Name = "ColorBooksPage";
			((System.ComponentModel.ISupportInitialize)(this.mRedSliderButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mGreenSliderButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mBlueSliderButton)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Exposed so the owning dialog can read or react to the canvas preview option; this page
		/// never reads it itself.
		/// </summary>
		internal CheckBox PreviewInCanvasCheckBox 
		{
			get {return this.mPreviewInCanvasCheckBox;} 
		}
		private void RedSliderButtonValueChanged (object sender,EventArgs e)
		{
			// A change made by typing in the numeric box sets the flag; any other change, such as
			// dragging or a colour set from code, clears it.
			if (this.mRedSliderButton.NumericUpDownFocused)
			{
				mColorBooksControl.IsSliderButtonEditing = true;
			}
			else
			{	
				mColorBooksControl.IsSliderButtonEditing = false;
			}
		}
		/// <summary>
		/// Works like the red handler, so the flag reflects only the most recent change on any
		/// slider. For example, typing in red and then dragging green leaves it false.
		/// </summary>
		private void GreenSliderButtonValueChanged (object sender,EventArgs e)
		{
			if (this.mGreenSliderButton.NumericUpDownFocused)
			{
				mColorBooksControl.IsSliderButtonEditing = true;
			}
			else
			{	
				mColorBooksControl.IsSliderButtonEditing = false;
			}
		}
		private void BlueSliderButtonValueChanged (object sender,EventArgs e)
		{
			if (this.mBlueSliderButton.NumericUpDownFocused)
			{
				mColorBooksControl.IsSliderButtonEditing = true;
			}
			else
			{	
				mColorBooksControl.IsSliderButtonEditing = false;
			}
		}

		/// <summary>
		/// This function will be called by ColorBooksDialog to create new Book.
		/// </summary>
		public bool CreateNewBook() 
		{
			// Returns the books control's success result unchanged.
			return mColorBooksControl.CreateNewColorBook();
		}
		/// <summary>
		/// This function will be called by ColorBooksDialog to add book and color entry.
		/// </summary>
		/// <param name="colorBook"></param>
		/// <param name="colorEntry"></param>
		public void AddColorEntry(ColorBook colorBook, ColorEntry colorEntry)
		{
			// Passes both arguments through without any check.
			mColorBooksControl.AddColorToColorBook(colorBook, colorEntry);
		}
		public void HandleBookTabSelected ()
		{
			mColorBooksControl.ShowMatchColorResult();
		}

		public void HandleSearchEntry()
		{
			mColorBooksControl.ShowSearchColorEntryResult();
		}

		public void CancelColorChange()
		{
			mColorBooksControl.CancelColorChange();
		}

		/// <summary>
		/// The bool from BookStyleChanged is applied unchanged to the Enabled state of the red,
		/// green and blue sliders.
		/// </summary>
		private void ChangeSliderButtonEnable(bool e)
		{
			this.mRedSliderButton.Enabled = e;
			this.mGreenSliderButton.Enabled = e;
			this.mBlueSliderButton.Enabled = e;
		}
	}
}
