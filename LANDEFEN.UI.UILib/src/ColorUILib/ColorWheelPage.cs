/*
 * A colour-editing page that shows six sliders, a colour wheel, a swatch and two buttons.
 * InitializeComponent gives each slider a BindingField naming a document channel (Red, Green,
 * Blue, Hue, Saturation or Luminance). The complement button rewrites the HSL values of
 * ColorForm.Document in one call. The eyedropper button flags the owning ColorForm and closes it.
 * Hovering either button arms one shared timer, and its Tick shows the stored text through one
 * shared ToolTip; leaving the button cancels the timer.
 */
namespace LANDEFEN.UI.UILib.ColorUILib
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	using LANDEFEN.UI.CustomControls;
	using LANDEFEN.CoreApi;
	
	/// <summary>
	/// This page edits the shared ColorForm.Document through bound sliders, the wheel, and two
	/// action buttons. Hover tips appear after V12ToolTip.StandardDelay.
	/// </summary>
	public class ColorWheelPage : UserControl
	{
		/// <summary>
		/// One ToolTip serves both buttons. It stays null until the first ShowTooltip, and
		/// HideToolTip deactivates it rather than disposing it.
		/// </summary>
		private ToolTip mToolTip;
		/// <summary>
		/// Non-null only between StartTipTimer and either its Tick or a mouse leave; its Tag
		/// carries the pending tip text.
		/// </summary>
		private Timer mTimer;
		private ColorSwatchControl mColorWheelSwatchControl;
		private ColorWheelControl mColorWheelControl;
		private Button mSelectComplementButton;
		private Button mEyeDropperButton;
		/// <summary>
		/// InitializeComponent gives the red, green and blue sliders a Maximum and SliderMaximum of
		/// 255.
		/// </summary>
		private ColorSliderButton mRedSliderButton;
		private ColorSliderButton mGreenSliderButton;
		private ColorSliderButton mBlueSliderButton;
		/// <summary>
		/// The hue slider tops out at 360; saturation and luminance top out at 100, matching the
		/// ranges the complement handler assumes.
		/// </summary>
		private ColorSliderButton mHueSliderButton;
		private ColorSliderButton mSatSliderButton;
		private ColorSliderButton mLumSliderButton;
		private CheckBox mPreviewInCanvasCheckBox;
		private System.ComponentModel.IContainer components = null;

	//--------------------------------------------------------------------
		public ColorWheelPage()
		{
			// The order matters: the next two calls dereference controls that InitializeComponent
			// creates, so running them first would throw NullReferenceException.
			InitializeComponent();
			RegisterEventHanders();
			BindSlidersUnit();
		}
	//--------------------------------------------------------------------
		private void BindSlidersUnit()
		{
			// The percent text comes from the resource table, while hue gets a fixed degree sign;
			// the RGB sliders get no unit here.
			string percentUnit = Core.ResourceManager.GetString("Resource.UnitNameTable.PercentUnitString");
			mHueSliderButton.Unit = "°";
			mSatSliderButton.Unit = percentUnit;
			mLumSliderButton.Unit = percentUnit;
		}
	//--------------------------------------------------------------------
		internal CheckBox PreviewInCanvasCheckBox
		{
			// Exposes the checkbox within the assembly so owning code can read or subscribe to it.
			get
			{
				return this.mPreviewInCanvasCheckBox;
			}
		}
	//--------------------------------------------------------------------
		private void RegisterEventHanders()
		{
			// Only mouse clicks run these handlers, because keyboard activation of a Button raises
			// Click but not MouseClick.
			this.mSelectComplementButton.MouseClick += new MouseEventHandler(OnSelectComplementButtonClicked);
			// MouseHover fires after the system hover time, and StartTipTimer then waits
			// StandardDelay on top of it.
			this.mSelectComplementButton.MouseHover += new EventHandler(SelectComplementButtonMouseEnter);
			this.mSelectComplementButton.MouseLeave += new EventHandler(SelectComplementButtonMouseLeave);

			this.mEyeDropperButton.MouseClick += new MouseEventHandler(OnEyeDropperButtonClicked);
			this.mEyeDropperButton.MouseHover += new EventHandler(EyeDropperButtonMouseEnter);
			this.mEyeDropperButton.MouseLeave += new EventHandler(EyeDropperButtonMouseLeave);
		}
	//--------------------------------------------------------------------
		private void UnwireEventHandler()
		{
			// The null guards let Dispose call this even when a button field was never assigned.
			if (mSelectComplementButton != null)
			{
				this.mSelectComplementButton.MouseClick -= new MouseEventHandler(OnSelectComplementButtonClicked);
				this.mSelectComplementButton.MouseHover -= new EventHandler(SelectComplementButtonMouseEnter);
				this.mSelectComplementButton.MouseLeave -= new EventHandler(SelectComplementButtonMouseLeave);
			}

			if (mEyeDropperButton != null)
			{
				this.mEyeDropperButton.MouseClick -= new MouseEventHandler(OnEyeDropperButtonClicked);
				this.mEyeDropperButton.MouseHover -= new EventHandler(EyeDropperButtonMouseEnter);
				this.mEyeDropperButton.MouseLeave -= new EventHandler(EyeDropperButtonMouseLeave);
			}
		}
	//--------------------------------------------------------------------
		private void OnSelectComplementButtonClicked(object sender, MouseEventArgs e)
		{
			ColorDocument doc = ColorForm.Document;
			int HUE_RANGE = 360;
			int LUM_RANGE = 100;
			// Hue wraps at 360, so adding half the range gives the opposite side of the wheel. For
			// example, hue 300 becomes (300 + 180) % 360 = 120.
			int newHue = (doc.Hue + HUE_RANGE / 2) % HUE_RANGE;
			// Luminance is mirrored within 0..100, so 30 becomes 70. Saturation passes through
			// unchanged, so a grey stays grey.
			int newLum = LUM_RANGE - doc.Luminance;
			// All three channels are written in a single call. For example, H 0, S 50, L 20
			// becomes H 180, S 50, L 80, and a hue of 360 (the slider maximum) also maps to 180.
			doc.SetHSL(newHue, doc.Saturation, newLum);

		}
	//--------------------------------------------------------------------
		private void OnEyeDropperButtonClicked(object sender, MouseEventArgs e)
		{
			// Precondition: this page must be hosted inside a ColorForm, otherwise the cast fails.
			ColorForm form = (ColorForm)this.FindForm();
			form.IsPickingColor = true;
			// Setting DialogResult closes the modal colour form. IsPickingColor is set first so
			// the closing form can tell an eyedropper request from a real cancel.
			form.DialogResult = DialogResult.Cancel;
		}
	//--------------------------------------------------------------------
		private void SelectComplementButtonMouseEnter(object sender, EventArgs e)
		{
			// The text is parked on the timer and shown only when its Tick fires.
			StartTipTimer(StringTable.SelectComplementTipString);

		}
	//--------------------------------------------------------------------
		private void SelectComplementButtonMouseLeave(object sender, EventArgs e)
		{
			HideToolTip(this.mSelectComplementButton);
		}
	//--------------------------------------------------------------------
		private void EyeDropperButtonMouseEnter(object sender, EventArgs e)
		{
			StartTipTimer(StringTable.EyeDropperTipString);
		}
	//--------------------------------------------------------------------
		private void EyeDropperButtonMouseLeave(object sender, EventArgs e)
		{
			HideToolTip(this.mEyeDropperButton);
		}
	//--------------------------------------------------------------------
		private void ShowTooltip(Control control, string text)
		{
			// The ToolTip is created lazily on the first show and disposed in Dispose.
			if (mToolTip == null)
			{
				// Runs only on the first call; later calls reuse the same instance.
				mToolTip = new ToolTip();
				mToolTip.UseFading = true;
				V12ToolTip.InitializeToolTipStyle(mToolTip);
			}

			if (control != null)
			{
				// ToolTip.Show places the tip relative to the control, so the screen cursor
				// position is converted into that control's client coordinates.
				System.Drawing.Point point = control.PointToClient(Cursor.Position);	
				// Reactivation is needed because HideToolTip leaves Active false.
				this.mToolTip.Active = true;

				// The tip is offset below the pointer by the cursor height minus 10 pixels so it
				// does not sit under the cursor. It closes after 2000 ms.
				this.mToolTip.Show(text, control, new System.Drawing.Point(point.X, point.Y + this.Cursor.Size.Height - 10), 2000);
			}
		}
	//--------------------------------------------------------------------
		private void HideToolTip(Control control)
		{
			// Leaving before the delay expires stops the pending tip, so a late Tick cannot pop a
			// tooltip over a control the mouse has left.
			if (mTimer != null)
			{
				this.mTimer.Stop();
				this.mTimer = null;
			}
			// The tooltip can still be null here if the mouse leaves before any tip was ever
			// shown.
			if (control != null && this.mToolTip != null)
			{
				this.mToolTip.Hide(control);
				this.mToolTip.Active = false;
			}
		}
	//--------------------------------------------------------------------
		private void StartTipTimer(string text)
		{
			// If a timer is already pending, it is reused and only its Tag text is replaced.
			if (this.mTimer == null)
			{
				this.mTimer = new Timer();
				this.mTimer.Interval = V12ToolTip.StandardDelay;
				this.mTimer.Tick += new EventHandler(TipTimerTickHander);
			}
			// Start runs before Tag is set. Both happen on the UI thread, so Tick cannot read a
			// stale Tag in between.
			this.mTimer.Start();
			this.mTimer.Tag = text;
		}
	//--------------------------------------------------------------------
		private void TipTimerTickHander(object sender, EventArgs e)
		{
			// Stop the timer before showing the tip so the tip is shown only once per hover.
			this.mTimer.Stop();

			// GetChildAtPoint expects this page's client coordinates, so the cursor is converted
			// before the lookup.
			System.Drawing.Point mousePoint = this.PointToClient(Cursor.Position);
			// The tip goes to whichever child is under the cursor when the timer fires. If the
			// pointer is over no child, this is null and ShowTooltip shows nothing.
			System.Windows.Forms.Control childControl = this.GetChildAtPoint(mousePoint);
			
			// The text arrives through the Tag that StartTipTimer set.
			ShowTooltip(childControl, this.mTimer.Tag as string);

			// Dropping the timer lets the next hover build a fresh one. The old Tick handler stays
			// attached to the discarded instance.
			this.mTimer = null;
		}


	//--------------------------------------------------------------------
		protected override void Dispose( bool disposing )
		{
			// Managed members are released only on an explicit Dispose; the finalizer path skips
			// to the base call.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				// Handlers are detached here with new delegate instances. Removal still works
				// because delegates compare by target and method.
				UnwireEventHandler();

				if (this.mToolTip != null)
				{
					this.mToolTip.Dispose();
				}

				// A timer still pending at disposal is stopped, so its Tick cannot reach a
				// disposed page.
				if (this.mTimer != null)
				{
					this.mTimer.Stop();
					this.mTimer.Dispose();
					this.mTimer = null;
				}
			}
			// The base call disposes the child controls added in InitializeComponent.
			base.Dispose( disposing );
		}
	//--------------------------------------------------------------------
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LANDEFEN.UI.UILib.ColorUILib.ColorWheelPage));
            this.mSelectComplementButton = new System.Windows.Forms.Button();
            this.mEyeDropperButton = new System.Windows.Forms.Button();
            this.mColorWheelSwatchControl = new LANDEFEN.UI.UILib.ColorUILib.ColorSwatchControl();
            this.mGreenSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mColorWheelControl = new LANDEFEN.UI.UILib.ColorUILib.ColorWheelControl();
            this.mBlueSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mRedSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mSatSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mHueSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mLumSliderButton = new LANDEFEN.UI.UILib.ColorUILib.ColorSliderButton();
            this.mPreviewInCanvasCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.mGreenSliderButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBlueSliderButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRedSliderButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSatSliderButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHueSliderButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLumSliderButton)).BeginInit();
            this.SuspendLayout();
            // 
            // mSelectComplementButton
            // 
            resources.ApplyResources(this.mSelectComplementButton, "mSelectComplementButton");
            this.mSelectComplementButton.Name = "mSelectComplementButton";
            // 
            // mEyeDropperButton
            // 
            resources.ApplyResources(this.mEyeDropperButton, "mEyeDropperButton");
            this.mEyeDropperButton.Name = "mEyeDropperButton";
            // 
            // mColorWheelSwatchControl
            // 
            this.mColorWheelSwatchControl.CurrentColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.mColorWheelSwatchControl, "mColorWheelSwatchControl");
            this.mColorWheelSwatchControl.Name = "mColorWheelSwatchControl";
            this.mColorWheelSwatchControl.OriginalColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.mColorWheelSwatchControl.TabStop = false;
            // 
            // mGreenSliderButton
            // 
            this.mGreenSliderButton.BindingField = "Green";
            this.mGreenSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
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
            // mColorWheelControl
            // 
            resources.ApplyResources(this.mColorWheelControl, "mColorWheelControl");
            this.mColorWheelControl.Name = "mColorWheelControl";
            // 
            // mBlueSliderButton
            // 
            this.mBlueSliderButton.BindingField = "Blue";
            this.mBlueSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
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
            // mRedSliderButton
            // 
            this.mRedSliderButton.BindingField = "Red";
            this.mRedSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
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
            // mSatSliderButton
            // 
            this.mSatSliderButton.BindingField = "Saturation";
            this.mSatSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
            this.mSatSliderButton.DecimalPlaces = 0;
            this.mSatSliderButton.FreezePainting = false;
            this.mSatSliderButton.HasImageIcon = false;
            this.mSatSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mSatSliderButton.Icon")));
            this.mSatSliderButton.IconRightSpace = 5;
            this.mSatSliderButton.Increment = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.mSatSliderButton.Indeterminate = false;
            resources.ApplyResources(this.mSatSliderButton, "mSatSliderButton");
            this.mSatSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mSatSliderButton.LocationHintX = -1;
            this.mSatSliderButton.LocationHintY = -1;
            this.mSatSliderButton.MarginBottom = 0;
            this.mSatSliderButton.MarginLeft = 0;
            this.mSatSliderButton.MarginRight = 0;
            this.mSatSliderButton.MarginTop = 0;
            this.mSatSliderButton.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mSatSliderButton.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mSatSliderButton.Name = "mSatSliderButton";
            this.mSatSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mSatSliderButton.NumericText = "0";
            this.mSatSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.mSatSliderButton.PixelSnap = 1;
            this.mSatSliderButton.ShowControl = true;
            this.mSatSliderButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mSatSliderButton.SizeHintHeight = 0;
            this.mSatSliderButton.SizeHintWidth = 0;
            this.mSatSliderButton.SliderMaximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mSatSliderButton.SliderMinimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mSatSliderButton.SlowDown = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.mSatSliderButton.SpeedUp = new decimal(new int[] {
            20,
            0,
            0,
            65536});
            this.mSatSliderButton.ToolTipContent = null;
            this.mSatSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.mSatSliderButton.UseSliderMaximum = false;
            this.mSatSliderButton.UseSliderMinimum = false;
            this.mSatSliderButton.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // mHueSliderButton
            // 
            this.mHueSliderButton.BindingField = "Hue";
            this.mHueSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
            this.mHueSliderButton.DecimalPlaces = 0;
            this.mHueSliderButton.FreezePainting = false;
            this.mHueSliderButton.HasImageIcon = false;
            this.mHueSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mHueSliderButton.Icon")));
            this.mHueSliderButton.IconRightSpace = 5;
            this.mHueSliderButton.Increment = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.mHueSliderButton.Indeterminate = false;
            resources.ApplyResources(this.mHueSliderButton, "mHueSliderButton");
            this.mHueSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mHueSliderButton.LocationHintX = -1;
            this.mHueSliderButton.LocationHintY = -1;
            this.mHueSliderButton.MarginBottom = 0;
            this.mHueSliderButton.MarginLeft = 0;
            this.mHueSliderButton.MarginRight = 0;
            this.mHueSliderButton.MarginTop = 0;
            this.mHueSliderButton.Maximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.mHueSliderButton.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mHueSliderButton.Name = "mHueSliderButton";
            this.mHueSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mHueSliderButton.NumericText = "0";
            this.mHueSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.mHueSliderButton.PixelSnap = 1;
            this.mHueSliderButton.ShowControl = true;
            this.mHueSliderButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mHueSliderButton.SizeHintHeight = 0;
            this.mHueSliderButton.SizeHintWidth = 0;
            this.mHueSliderButton.SliderMaximum = new decimal(new int[] {
            360,
            0,
            0,
            0});
            this.mHueSliderButton.SliderMinimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mHueSliderButton.SlowDown = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.mHueSliderButton.SpeedUp = new decimal(new int[] {
            20,
            0,
            0,
            65536});
            this.mHueSliderButton.ToolTipContent = null;
            this.mHueSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.mHueSliderButton.UseSliderMaximum = false;
            this.mHueSliderButton.UseSliderMinimum = false;
            this.mHueSliderButton.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // mLumSliderButton
            // 
            this.mLumSliderButton.BindingField = "Luminance";
            this.mLumSliderButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(210)))), ((int)(((byte)(224)))));
            this.mLumSliderButton.DecimalPlaces = 0;
            this.mLumSliderButton.FreezePainting = false;
            this.mLumSliderButton.HasImageIcon = false;
            this.mLumSliderButton.Icon = ((System.Drawing.Bitmap)(resources.GetObject("mLumSliderButton.Icon")));
            this.mLumSliderButton.IconRightSpace = 5;
            this.mLumSliderButton.Increment = new decimal(new int[] {
            10,
            0,
            0,
            65536});
            this.mLumSliderButton.Indeterminate = false;
            resources.ApplyResources(this.mLumSliderButton, "mLumSliderButton");
            this.mLumSliderButton.LocationHint = new System.Drawing.Point(-1, -1);
            this.mLumSliderButton.LocationHintX = -1;
            this.mLumSliderButton.LocationHintY = -1;
            this.mLumSliderButton.MarginBottom = 0;
            this.mLumSliderButton.MarginLeft = 0;
            this.mLumSliderButton.MarginRight = 0;
            this.mLumSliderButton.MarginTop = 0;
            this.mLumSliderButton.Maximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mLumSliderButton.Minimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mLumSliderButton.Name = "mLumSliderButton";
            this.mLumSliderButton.NameLabelTextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.mLumSliderButton.NumericText = "0";
            this.mLumSliderButton.NumericUpDownTextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.mLumSliderButton.PixelSnap = 1;
            this.mLumSliderButton.ShowControl = true;
            this.mLumSliderButton.SizeHint = new System.Drawing.Size(0, 0);
            this.mLumSliderButton.SizeHintHeight = 0;
            this.mLumSliderButton.SizeHintWidth = 0;
            this.mLumSliderButton.SliderMaximum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.mLumSliderButton.SliderMinimum = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            this.mLumSliderButton.SlowDown = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            this.mLumSliderButton.SpeedUp = new decimal(new int[] {
            20,
            0,
            0,
            65536});
            this.mLumSliderButton.ToolTipContent = null;
            this.mLumSliderButton.UpDownAlign = System.Windows.Forms.LeftRightAlignment.Left;
            this.mLumSliderButton.UseSliderMaximum = false;
            this.mLumSliderButton.UseSliderMinimum = false;
            this.mLumSliderButton.Value = new decimal(new int[] {
            0,
            0,
            0,
            65536});
            // 
            // mPreviewInCanvasCheckBox
            // 
            resources.ApplyResources(this.mPreviewInCanvasCheckBox, "mPreviewInCanvasCheckBox");
            this.mPreviewInCanvasCheckBox.Name = "mPreviewInCanvasCheckBox";
            this.mPreviewInCanvasCheckBox.UseVisualStyleBackColor = true;
            // 
            // ColorWheelPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.mPreviewInCanvasCheckBox);
            this.Controls.Add(this.mColorWheelSwatchControl);
            this.Controls.Add(this.mGreenSliderButton);
            this.Controls.Add(this.mColorWheelControl);
            this.Controls.Add(this.mBlueSliderButton);
            this.Controls.Add(this.mRedSliderButton);
            this.Controls.Add(this.mSelectComplementButton);
            this.Controls.Add(this.mEyeDropperButton);
            this.Controls.Add(this.mSatSliderButton);
            this.Controls.Add(this.mLumSliderButton);
            this.Controls.Add(this.mHueSliderButton);
            this.Name = "ColorWheelPage";
            this.Load += new System.EventHandler(this.ColorWheelPageLoad);
            ((System.ComponentModel.ISupportInitialize)(this.mGreenSliderButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mBlueSliderButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mRedSliderButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mSatSliderButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mHueSliderButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mLumSliderButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
	//--------------------------------------------------------------------
		void ColorWheelPageLoad(object sender, EventArgs e)
		{
			// The icons are loaded only at run time, so the designer never tries to resolve the
			// image resources.
			if (this.DesignMode)
			{
				return;
			}

			this.mEyeDropperButton.Image = new V12Icon("eyedropper.PNG", 0, 16, 16).Bitmap;
			this.mSelectComplementButton.Image = new V12Icon("complement.PNG", 0, 16, 16).Bitmap;

		}
	//--------------------------------------------------------------------

	}
}
