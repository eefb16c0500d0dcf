using System;

using System.Windows.Forms;
using System.Drawing;

using LANDEFEN.UI.UILib;
using LANDEFEN.CoreApi;
using LANDEFEN.AppApi;
using LANDEFEN.CoreApi.SceneGraph;

namespace LANDEFEN.UI.UILib.OpenImportDialog {
  /// <summary>
  /// A panel for setting hidden-line-removal options.
  /// </summary>
  public partial class HLROptionPanel : System.Windows.Forms.UserControl {
    /// <summary>
    /// Whether to remove hidden lines during generation.
    /// </summary>
    public bool RemoveHiddenLines {
      get { return mHLRCheckBox.Checked; }
      set { mHLRCheckBox.Checked = value; }
    }

    /// <summary>
    /// Whether to display intersecting edges, even when not visible. Only applies to mesh shaded models.
    /// </summary>
    public bool ShowIntersectingEdges {
      // The intersecting-edges option only counts while hidden-line removal is on; a disabled box
      // reads as false whatever its checked state.
      get { return mIntersectingEdgesCheckBox.Enabled && mIntersectingEdgesCheckBox.Checked; }
      // Writes are dropped while the box is disabled, so set RemoveHiddenLines first when
      // restoring both values.
      set { if(mIntersectingEdgesCheckBox.Enabled) { mIntersectingEdgesCheckBox.Checked = value; } }
    }

    /// <summary>
    /// Whether to display contour lines (aka isolines).
    /// </summary>
    public bool DisplayContourLines {
      get { return mContourLinesCheckBox.Checked; }
      set { mContourLinesCheckBox.Checked = value; }
    }

    /// <summary>
    /// The number of contour lines to display.
    /// </summary>
    public int NumberOfLines {
      // Reads 0 while contour lines are off, and writes are ignored then; set DisplayContourLines
      // before NumberOfLines.
      get { return mLinesNumericUpDown.Enabled ? (int)mLinesNumericUpDown.Value : 0; }
      // NumericUpDown.Value throws if the value is outside Minimum..Maximum (here up to 2047).
      set { if(mLinesNumericUpDown.Enabled) { mLinesNumericUpDown.Value = value; } }
    }

    /// <summary>
    /// Creates a new HLROptionPanel.
    /// </summary>
    public HLROptionPanel() {
      InitializeComponent();
      // The designer wiring does not fire these handlers for the initial checked states, so they
      // are called once to bring the dependent controls' Enabled state in line.
      mHLRCheckBox_CheckedChanged(this, new EventArgs());
      mContourLinesCheckBox_CheckedChanged(this, new EventArgs());
    }

    #region Control Subroutines
    /// <summary>
    /// Called when the checked state of the hidden-line removal checkbox changes
    /// </summary>
    private void mHLRCheckBox_CheckedChanged(object sender, EventArgs e) {
      mIntersectingEdgesCheckBox.Enabled = mHLRCheckBox.Checked;
    }

    /// <summary>
    /// Called when the checked state of the contour lines checkbox changes
    /// </summary>
    private void mContourLinesCheckBox_CheckedChanged(object sender, EventArgs e) {
      mNumberOfLinesLabel.Enabled = mLinesNumericUpDown.Enabled = mContourLinesCheckBox.Checked;
    }

    /// <summary>
    /// Called when the value of the lines numeric updown changes
    /// </summary>
    private void mLinesNumericUpDown_ValueChanged(object sender, EventArgs e) {
      // Extra clamp beside the control's own Minimum and Maximum.
      if(mLinesNumericUpDown.Value > 2048) {
        mLinesNumericUpDown.Value = 2048;
      }
      if(mLinesNumericUpDown.Value < 0) {
        mLinesNumericUpDown.Value = 0;
      }
    }

    #endregion

    #region Graphics Subroutines
    /// <summary>
    /// Paints the lower divider line on the HLR label
    /// </summary>
    private void mSeparateLabel_Paint(object sender, PaintEventArgs e) {
      // The line is drawn across the middle of the clip rectangle, so a partial repaint draws it
      // at the middle of the invalidated strip.
      int midY = (e.ClipRectangle.Top + e.ClipRectangle.Bottom) / 2;
      using(Pen pen = new Pen(SystemColors.ActiveBorder, 1)) {
        e.Graphics.DrawLine(pen, e.ClipRectangle.Left, midY, e.ClipRectangle.Right, midY);
      }
    }
    #endregion
  }
}
