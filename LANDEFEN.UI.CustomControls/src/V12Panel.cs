/*
 * A panel that paints its own background and an optional border, and forwards each auto-layout
 * hint, margin and flag member to a private AutoLayoutControl created in the constructor. Its tip
 * text is its Text, and its foreground colour follows Enabled through UIColorManager theme
 * colours. FreezePainting suspends and resumes window redraws with a nesting count, so paired
 * freeze and unfreeze calls can nest.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace LANDEFEN.UI.CustomControls {

public class V12Panel : Panel, IAutoLayoutControl, IMetaTipProvider {
	private Color mBorderColor = Color.Black;
	private int mBorderWidth = 1;

	private AutoLayoutControl mAutoLayoutControl;

	public V12Panel() {
		mAutoLayoutControl = new AutoLayoutControl(this, AutoLayoutControlFlags.None, true);
		MetaTip.AttachMetaTip(this);
	}

	bool mShowBorder = false;
	public bool ShowBorder {
		get { return mShowBorder; }
		set { mShowBorder = value; }
	}

	bool mGradientBackground = false;
	public bool GradientBackground {
		get {
			return mGradientBackground;
		}

		set {
			mGradientBackground = value;
		}
	}

	public virtual string GetTip() {
		return Text;
	}

	/// <summary>
	/// This runs only when Enabled changes, so ForeColor holds its earlier value until the first
	/// toggle.
	/// </summary>
	protected override void OnEnabledChanged(EventArgs ea) {
		base.OnEnabledChanged (ea);
		if (Enabled) {
			ForeColor = UIColorManager.GetColor("UIForeground");
		}
		else {
			ForeColor = UIColorManager.GetColor("DisabledText");
		}
	}

	protected override void OnPaintBackground(PaintEventArgs pea) {
		// With GradientBackground off, the whole area is cleared to BackColor; with it on, no
		// clear happens here and GradientBackgroundBrush.Create is called with this panel.
		if (!mGradientBackground) {
            pea.Graphics.Clear(BackColor);
		}
		else {
			GradientBackgroundBrush.Create(this);
		}
	}

	protected override void OnPaint(PaintEventArgs e) {
		base.OnPaint (e);
		// The border is drawn after the base painting, so it lies on top of it.
		if (mShowBorder) {
			DrawBorder(e);
		}
	}

	[System.ComponentModel.Localizable(true)]
	public int BorderWidth {
		get {
			return mBorderWidth;
		}
		set {
			mBorderWidth = value;
		}
	}

	public Color BorderColor {
		get {
			return mBorderColor;
		}
		set {
			mBorderColor = value;
		}
	}

	protected virtual void DrawBorder(PaintEventArgs e) {
		Pen p = new Pen(mBorderColor, mBorderWidth);
		// Width - 1 and Height - 1 because DrawRectangle covers one pixel more than its size: a
		// 100 px wide panel gets its right edge at x 99. The pen is centred on that path, so for
		// wider borders part of the line falls outside the client area.
		Rectangle r = new Rectangle(0, 0, Width - 1, Height - 1);
		e.Graphics.DrawRectangle(p, r);
		p.Dispose();
	}



#region AutoLayoutControl implementation
	/// <summary>
	/// Each member in this region forwards to mAutoLayoutControl, which holds the values.
	/// </summary>
	public bool ShowControl {
		get {
			return mAutoLayoutControl.ShowControl;
		}
		set {
			mAutoLayoutControl.ShowControl = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public Point LocationHint {
		get {
			return mAutoLayoutControl.LocationHint;
		}
		set {
			mAutoLayoutControl.LocationHint = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public int LocationHintX {
		get {
			return mAutoLayoutControl.LocationHintX;
		}
		set {
			mAutoLayoutControl.LocationHintX = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public int LocationHintY {
		get {
			return mAutoLayoutControl.LocationHintY;
		}
		set {
			mAutoLayoutControl.LocationHintY = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public Size SizeHint {
		get {
			return mAutoLayoutControl.SizeHint;
		}
		set {
			mAutoLayoutControl.SizeHint = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public int SizeHintWidth {
		get {
			return mAutoLayoutControl.SizeHintWidth;
		}
		set {
			mAutoLayoutControl.SizeHintWidth = value;
		}
	}

	[System.ComponentModel.Localizable(true)]
	public int SizeHintHeight {
		get {
			return mAutoLayoutControl.SizeHintHeight;
		}
		set {
			mAutoLayoutControl.SizeHintHeight = value;
		}
	}


	public void SetFlag(AutoLayoutControlFlags flag) {
		mAutoLayoutControl.SetFlag(flag);
	}

	public void ClearFlag(AutoLayoutControlFlags flag) {
		mAutoLayoutControl.ClearFlag(flag);
	}

	public bool TestFlag(AutoLayoutControlFlags flag) {
		return mAutoLayoutControl.TestFlag(flag);
	}

	[System.ComponentModel.Localizable(true)]
	public int MarginLeft {
		get {
			return mAutoLayoutControl.MarginLeft;
		}
		set {
			mAutoLayoutControl.MarginLeft = value;
		}
	}
	[System.ComponentModel.Localizable(true)]
	public int MarginRight  {
		get {
			return mAutoLayoutControl.MarginRight;
		}
		set {
			mAutoLayoutControl.MarginRight = value;
		}
	}
	[System.ComponentModel.Localizable(true)]
	public int MarginTop   {
		get {
			return mAutoLayoutControl.MarginTop;
		}
		set {
			mAutoLayoutControl.MarginTop = value;
		}
	}
	[System.ComponentModel.Localizable(true)]
	public int MarginBottom  {
		get {
			return mAutoLayoutControl.MarginBottom;
		}
		set {
			mAutoLayoutControl.MarginBottom = value;
		}
	}


	/// <summary>
	/// Nesting depth of FreezePainting; redraw stays off while it is above zero.
	/// </summary>
	int mPaintFrozen;
	public bool FreezePainting {
		get { return mPaintFrozen > 0; }
		set {
			// A freeze counts only when the handle exists and the panel is visible; only the first
			// one sends WM_SETREDRAW with 0.
			if (value && IsHandleCreated && Visible) {
				if (mPaintFrozen++ == 0) {
					Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 0, 0);
				}
			}
			if (!value) {
				// An unfreeze at depth zero is ignored. Example: true, true, false leaves depth 1
				// and the panel still frozen; the second false sends WM_SETREDRAW with 1 and
				// invalidates the panel and its children so the skipped drawing is redone.
				if (mPaintFrozen == 0) {
					return;
				}
				if (--mPaintFrozen == 0) {
					Win32.SendMessage(Handle, Win32.WM_SETREDRAW, 1, 0);
					Invalidate(true);
				}	
			}
		}
	}

#endregion

	}

}
