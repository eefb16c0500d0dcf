/*
 * Loads the performance-tuning preferences into six checkboxes, then turns each checkbox change
 * into a write back to those preferences. The count of effect options switched off feeds two
 * derived views: an improvement fraction exposed through PerformanceImprovement, and a 0-to-5
 * ruler. That count is zero unless fast display is checked. The control also listens to the shared
 * preferences so a FastDisplay change made elsewhere shows up here. A flag suppresses the echo of
 * its own writes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using LANDEFEN.AppApi;
using LANDEFEN.UI.CustomControls;

namespace LANDEFEN.UI.UILib.PerformanceTunning
{
	/// <summary>
	/// Settings page for fast screen display and the five style effects it can switch off; every
	/// checkbox writes straight through to the shared performance preferences.
	/// </summary>
	public class OptimizeStyleDisplayContentControl : UserControl, IPerformanceImprovement
	{
		public OptimizeStyleDisplayContentControl()
		{
			this.InitializeComponent();
			this.InitializeControlsFont();
			// The designer tip strings set in InitializeComponent are replaced here by localized
			// ones, so this must run after it.
			this.mPerformanceRuler.MinimumValueTipString = StringTable.GetString("BestVisualDisplayString");
			this.mPerformanceRuler.MaximumValueTipString = StringTable.GetString("BestPerformanceString");
			// The preference object is shared, so this control subscribes to its changes and must
			// unsubscribe in Dispose.
			this.mPreference = (CoreApi.PerformancePreferences)(CoreApi.Core.PreferencesManager["Preferences.Core.PerformanceTuning"]);
			this.mPreference.PropertyValueChanged += new CoreApi.PropertyChangedEventHandler(this.PreferencePropertyValueChangedHandler);
			// Setting Checked raises the CheckedChanged handlers wired in InitializeComponent
			// whenever the value differs from the designer state. Each such handler writes the
			// same value back to its preference and recomputes.
			this.UpdateCheckBoxCheckStates();
			this.UpdateCheckBoxEnableStates();
			// Order matters: the count used by both the improvement and the ruler reads checkbox
			// states, so checks and enable states are set first.
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		/// <summary>
		/// Raised from the PerformanceImprovement setter with null event args.
		/// </summary>
		public event EventHandler PerformanceImprovementChanged;

		/// <summary>
		/// Hidden from the designer because the value is only derived at run time: 1 - count/5, so
		/// it ranges from 1 with no options counted down to 0 with all five.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public float PerformanceImprovement
		{
			get
			{
				return this.mImprovement;
			}
			set
			{
				// Raises PerformanceImprovementChanged only on a real change, so recalculating an
				// unchanged value stays silent.
				if (this.mImprovement != value)
				{
					this.mImprovement = value;
					if (this.PerformanceImprovementChanged != null)
					{
						this.PerformanceImprovementChanged(this, null);
					}
				}
			}
		}

		/// <summary>
		/// Both headings get a bold font at the default UI size; the other labels keep the designer
		/// font.
		/// </summary>
		private void InitializeControlsFont()
		{
			Font font = App.GetUIFont(App.DefaultUIFont.Size, FontStyle.Bold);
			this.mTitleLabel.Font = font;
			this.mFastDisplaySettingLabel.Font = font;
		}

		private void PreferencePropertyValueChangedHandler(object sender, CoreApi.PropertyEventArgs e)
		{
			// Set while this control writes FastDisplay itself, so its own write does not loop
			// back into the checkbox.
			if (this.mIgnorePreferenceValueChange)
			{
				return;
			}
			// Setting the checkbox fires its CheckedChanged handler, which writes the same value
			// back under the ignore flag and refreshes enable states, improvement and ruler.
			if (e.Name == "FastDisplay")
			{
				// Keeps the checkbox in step when FastDisplay is changed elsewhere; the other
				// preferences are not mirrored here.
				this.mEnableFastScreenDisplayCheckBox.Checked = this.mPreference.FastDisplay;
			}
		}

		/// <summary>
		/// Copies each of the six preferences into its checkbox one to one, with no dependency
		/// between them.
		/// </summary>
		private void UpdateCheckBoxCheckStates()
		{
			this.mEnableFastScreenDisplayCheckBox.Checked = this.mPreference.FastDisplay;
			this.mTransparencyCheckBox.Checked = this.mPreference.DisableTransparency;
			this.mShadowEffectCheckBox.Checked = this.mPreference.DisableShadows;
			this.mRoughenEffectCheckBox.Checked = this.mPreference.DisableRoughen;
			this.mDashesCheckBox.Checked = this.mPreference.DisableDashes;
			this.mStrokedAndHatchFillCheckBox.Checked = this.mPreference.DisableStrokeAndHatchFills;
		}

		private void UpdateCheckBoxEnableStates()
		{
			// The five effect options only apply under fast display, so they are greyed out
			// without it, but they keep their checked state.
			bool enabled = this.mEnableFastScreenDisplayCheckBox.Checked;
			this.mTransparencyCheckBox.Enabled = enabled;
			this.mShadowEffectCheckBox.Enabled = enabled;
			this.mRoughenEffectCheckBox.Enabled = enabled;
			this.mDashesCheckBox.Enabled = enabled;
			this.mStrokedAndHatchFillCheckBox.Enabled = enabled;
		}

		/// <summary>
		/// The flag is held only around the preference write. Enable states, improvement and ruler
		/// are refreshed afterwards so they read the new checkbox state.
		/// </summary>
		private void EnableFastScreenDisplayCheckBoxCheckChangedHandler(object sender, EventArgs e)
		{
			this.mIgnorePreferenceValueChange = true;
			this.mPreference.FastDisplay = this.mEnableFastScreenDisplayCheckBox.Checked;
			this.mIgnorePreferenceValueChange = false;
			this.UpdateCheckBoxEnableStates();
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		/// <summary>
		/// Each effect handler writes its single preference, then refreshes both derived values.
		/// While fast display is off the write still happens, but the count stays 0.
		/// </summary>
		private void TransparencyCheckBoxCheckChangedHandler(object sender, EventArgs e)
		{
			this.mPreference.DisableTransparency = this.mTransparencyCheckBox.Checked;
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		private void ShowEffectCheckBoxCheckChangedHandler(object sender, EventArgs e)
		{
			this.mPreference.DisableShadows = this.mShadowEffectCheckBox.Checked;
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		private void RoughenEffectCheckBoxCheckChangedHandler(object sender, EventArgs e)
		{
			this.mPreference.DisableRoughen = this.mRoughenEffectCheckBox.Checked;
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		private void DashesCheckBoxCheckedChangedHandler(object sender, EventArgs e)
		{
			this.mPreference.DisableDashes = this.mDashesCheckBox.Checked;
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		private void StrokedAndHatchFillCheckBoxCheckedChangedHandler(object sender, EventArgs e)
		{
			this.mPreference.DisableStrokeAndHatchFills = this.mStrokedAndHatchFillCheckBox.Checked;
			this.CalculatePerormanceImprovement();
			this.UpdatePerformanceRulerState();
		}

		/// <summary>
		/// The starting value of 0 is always overwritten; only the count decides the result.
		/// </summary>
		private void CalculatePerormanceImprovement()
		{
			float improvement = 0f;
			int checkedItemsCount = this.GetSelectedFastStyleDisplayItemsCount();
			// Five effect options in total. For example, 2 checked gives 1 - 2/5 = 0.6, and all 5
			// checked gives 0.
			improvement = 1f - (float)checkedItemsCount / 5f;
			this.PerformanceImprovement = improvement;
		}

		private void UpdatePerformanceRulerState()
		{
			// The ruler runs from 0 to 5, so it shows the raw count of options switched off.
			this.mPerformanceRuler.CurrentValue = this.GetSelectedFastStyleDisplayItemsCount();
		}

		/// <summary>
		/// Returns 0 to 5, matching the ruler range and the divisor in
		/// CalculatePerormanceImprovement.
		/// </summary>
		private int GetSelectedFastStyleDisplayItemsCount()
		{
			// Counts only while fast display is on, so turning it off drops the count to 0
			// whatever boxes are still checked.
			int count = 0;
			if (this.mEnableFastScreenDisplayCheckBox.Checked)
			{
				if (this.mTransparencyCheckBox.Checked)
				{
					count++;
				}
				if (this.mShadowEffectCheckBox.Checked)
				{
					count++;
				}
				if (this.mRoughenEffectCheckBox.Checked)
				{
					count++;
				}
				if (this.mDashesCheckBox.Checked)
				{
					count++;
				}
				if (this.mStrokedAndHatchFillCheckBox.Checked)
				{
					count++;
				}
			}
			return count;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing from the shared preferences object stops it from holding this
				// control's handler and calling into it after disposal.
				this.mPreference.PropertyValueChanged -= new CoreApi.PropertyChangedEventHandler(this.PreferencePropertyValueChangedHandler);
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The ruler's CurrentValue of 1 and its tip strings set here are placeholders. The
		/// constructor overwrites them with the computed count and localized strings.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(OptimizeStyleDisplayContentControl));
			this.mTitleLabel = new Label();
			this.mContentLabel = new Label();
			this.mFastDisplaySettingLabel = new Label();
			this.mEnableFastScreenDisplayCheckBox = new CheckBox();
			this.mTransparencyCheckBox = new CheckBox();
			this.mShadowEffectCheckBox = new CheckBox();
			this.mRoughenEffectCheckBox = new CheckBox();
			this.mDashesCheckBox = new CheckBox();
			this.mStrokedAndHatchFillCheckBox = new CheckBox();
			this.mPerformanceRuler = new PerformanceRuler();
			((ISupportInitialize)this.mPerformanceRuler).BeginInit();
			base.SuspendLayout();
			resources.ApplyResources(this.mTitleLabel, "mTitleLabel");
			this.mTitleLabel.Name = "mTitleLabel";
			resources.ApplyResources(this.mContentLabel, "mContentLabel");
			this.mContentLabel.Name = "mContentLabel";
			resources.ApplyResources(this.mFastDisplaySettingLabel, "mFastDisplaySettingLabel");
			this.mFastDisplaySettingLabel.Name = "mFastDisplaySettingLabel";
			resources.ApplyResources(this.mEnableFastScreenDisplayCheckBox, "mEnableFastScreenDisplayCheckBox");
			this.mEnableFastScreenDisplayCheckBox.Name = "mEnableFastScreenDisplayCheckBox";
			this.mEnableFastScreenDisplayCheckBox.UseVisualStyleBackColor = true;
			this.mEnableFastScreenDisplayCheckBox.CheckedChanged += new EventHandler(this.EnableFastScreenDisplayCheckBoxCheckChangedHandler);
			resources.ApplyResources(this.mTransparencyCheckBox, "mTransparencyCheckBox");
			this.mTransparencyCheckBox.Name = "mTransparencyCheckBox";
			this.mTransparencyCheckBox.UseVisualStyleBackColor = true;
			this.mTransparencyCheckBox.CheckedChanged += new EventHandler(this.TransparencyCheckBoxCheckChangedHandler);
			resources.ApplyResources(this.mShadowEffectCheckBox, "mShadowEffectCheckBox");
			this.mShadowEffectCheckBox.Name = "mShadowEffectCheckBox";
			this.mShadowEffectCheckBox.UseVisualStyleBackColor = true;
			this.mShadowEffectCheckBox.CheckedChanged += new EventHandler(this.ShowEffectCheckBoxCheckChangedHandler);
			resources.ApplyResources(this.mRoughenEffectCheckBox, "mRoughenEffectCheckBox");
			this.mRoughenEffectCheckBox.Name = "mRoughenEffectCheckBox";
			this.mRoughenEffectCheckBox.UseVisualStyleBackColor = true;
			this.mRoughenEffectCheckBox.CheckedChanged += new EventHandler(this.RoughenEffectCheckBoxCheckChangedHandler);
			resources.ApplyResources(this.mDashesCheckBox, "mDashesCheckBox");
			this.mDashesCheckBox.Name = "mDashesCheckBox";
			this.mDashesCheckBox.UseVisualStyleBackColor = true;
			this.mDashesCheckBox.CheckedChanged += new EventHandler(this.DashesCheckBoxCheckedChangedHandler);
			resources.ApplyResources(this.mStrokedAndHatchFillCheckBox, "mStrokedAndHatchFillCheckBox");
			this.mStrokedAndHatchFillCheckBox.Name = "mStrokedAndHatchFillCheckBox";
			this.mStrokedAndHatchFillCheckBox.UseVisualStyleBackColor = true;
			this.mStrokedAndHatchFillCheckBox.CheckedChanged += new EventHandler(this.StrokedAndHatchFillCheckBoxCheckedChangedHandler);
			this.mPerformanceRuler.CurrentValue = 1;
			this.mPerformanceRuler.CurrentValueTipString = "";
			resources.ApplyResources(this.mPerformanceRuler, "mPerformanceRuler");
			this.mPerformanceRuler.MaximumValue = 5;
			this.mPerformanceRuler.MaximumValueTipString = "Best performance";
			this.mPerformanceRuler.MeterColor = Color.FromArgb(208, 208, 208);
			this.mPerformanceRuler.MinimumValue = 0;
			this.mPerformanceRuler.MinimumValueTipString = "Best visual display";
			this.mPerformanceRuler.Name = "mPerformanceRuler";
			this.mPerformanceRuler.ShowCurrentValueTip = false;
			this.mPerformanceRuler.ShowMaximumValueTip = true;
			this.mPerformanceRuler.ShowMeterTitle = true;
			this.mPerformanceRuler.ShowMinimumValueTip = true;
			this.mPerformanceRuler.TabStop = false;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			base.Controls.Add(this.mPerformanceRuler);
			base.Controls.Add(this.mStrokedAndHatchFillCheckBox);
			base.Controls.Add(this.mDashesCheckBox);
			base.Controls.Add(this.mRoughenEffectCheckBox);
			base.Controls.Add(this.mShadowEffectCheckBox);
			base.Controls.Add(this.mTransparencyCheckBox);
			base.Controls.Add(this.mEnableFastScreenDisplayCheckBox);
			base.Controls.Add(this.mFastDisplaySettingLabel);
			base.Controls.Add(this.mContentLabel);
			base.Controls.Add(this.mTitleLabel);
			base.Name = "OptimizeStyleDisplayContentControl";
			((ISupportInitialize)this.mPerformanceRuler).EndInit();
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Starts at 0, so the constructor's first calculation usually changes it. No outside
		/// handler can be attached yet at that point.
		/// </summary>
		private float mImprovement;

		private CoreApi.PerformancePreferences mPreference;

		/// <summary>
		/// True only during EnableFastScreenDisplayCheckBoxCheckChangedHandler's write to
		/// FastDisplay.
		/// </summary>
		private bool mIgnorePreferenceValueChange;

		private IContainer components;

		private Label mTitleLabel;

		private Label mContentLabel;

		private Label mFastDisplaySettingLabel;

		private CheckBox mEnableFastScreenDisplayCheckBox;

		private CheckBox mTransparencyCheckBox;

		private CheckBox mShadowEffectCheckBox;

		private CheckBox mRoughenEffectCheckBox;

		private CheckBox mDashesCheckBox;

		private CheckBox mStrokedAndHatchFillCheckBox;

		private PerformanceRuler mPerformanceRuler;
	}
}
