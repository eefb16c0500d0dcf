/*
 * Turns a RichTextBox into a non-interactive label. It cannot be selected, has no scroll bars or
 * border, is read-only, and drops click messages. What it shows is rebuilt from ContentText and
 * ImageList by UpdateTextValue. Plain text is shown as is, and text with "<img" tags goes through
 * RtfConverter to embed the images. ChangeRtfFormat then reapplies the control's font and colours
 * to all the text whenever those change or RTF is assigned. With InheritParentStyle on, the
 * parent's font and colours are copied when the parent or its style changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
namespace LANDEFEN.UI.CustomControls {
  public class RichTextLabel : RichTextBox {

    private string mContentText = null;
    private ImageList mImageList = null;
    private bool mInheritParentStyle;

    public RichTextLabel( ) {
      this.SetStyle(ControlStyles.Selectable,false);      
      this.ScrollBars = RichTextBoxScrollBars.None;
      this.BorderStyle = BorderStyle.None;
      this.ReadOnly = true;
    }

    public ImageList ImageList {
      get {
        return mImageList;
      }
      set {
        mImageList = value;
        // Every assignment rebuilds the displayed text, so the new images take effect at once.
        UpdateTextValue();
      }
    }

    [Localizable(true)]
    public string ContentText {
      get {
        return mContentText;
      }
      set {
        mContentText = value;
        // Every assignment rebuilds the displayed text from the new value.
        UpdateTextValue();
      }
    }

    [Browsable(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public new string Rtf {
      get {
        return base.Rtf;
      }
      set {
        base.Rtf = value;
        // The control's font and colours are applied over the whole of the assigned RTF.
        ChangeRtfFormat();
      }
    }

    [DefaultValue(false)]
    public bool InheritParentStyle {
      get {
        return mInheritParentStyle;
      }
      set {
        mInheritParentStyle = value;
      }
    }

    protected override void OnVisibleChanged(EventArgs e) {
      base.OnVisibleChanged(e);
      // The text is rebuilt each time the label becomes visible, so content set while hidden is
      // brought up to date.
      if (this.Visible) {
        UpdateTextValue();
      }
    }

    protected override void Dispose(bool disposing) {
      base.Dispose(disposing);
      // The label disposes any assigned ImageList together with itself, including a list that
      // other controls share.
      if (mImageList != null) {
        mImageList.Dispose();
      }
    }

    protected override void OnMouseEnter(EventArgs e) {
      base.OnMouseEnter(e);
      // Resets the cursor to the arrow on entry, so the rich edit's text cursor does not appear
      // over the label.
      this.Cursor = Cursors.Default;
    }

    protected override void OnParentBackColorChanged(EventArgs e) {
      base.OnParentBackColorChanged(e);
      // These parent-style handlers act only while InheritParentStyle is true. Setting the flag
      // copies nothing by itself; the copy happens on the next parent change or parent style
      // change.
      if (mInheritParentStyle && this.Parent != null) {
        this.BackColor = this.Parent.BackColor;
      }
    }

    protected override void OnParentForeColorChanged(EventArgs e) {
      base.OnParentForeColorChanged(e);
      if (mInheritParentStyle && this.Parent != null) {
        this.ForeColor = this.Parent.ForeColor;
      }
    }

    protected override void OnParentFontChanged(EventArgs e) {
      base.OnParentFontChanged(e);
      if (mInheritParentStyle && this.Parent != null) {
        this.Font = Parent.Font;
      }
    }

    protected override void OnParentChanged(EventArgs e) {
      base.OnParentChanged(e);
      if (mInheritParentStyle && this.Parent != null) {
        this.Font = Parent.Font;
        this.ForeColor = Parent.ForeColor;
        this.BackColor = Parent.BackColor;
      }
    }

    protected override void OnFontChanged(EventArgs e) {
      base.OnFontChanged(e);
      // A font or colour change is reapplied to all existing text through the select-all step in
      // ChangeRtfFormat.
      ChangeRtfFormat();	
    }

    protected override void OnBackColorChanged(EventArgs e) {
      base.OnBackColorChanged(e);
      ChangeRtfFormat();	
    }

    protected override void OnForeColorChanged(EventArgs e) {
      base.OnForeColorChanged(e);
      ChangeRtfFormat();	
    }

    protected override void WndProc(ref Message m) {

      // Filter the mouse messages as we don't want to send them to the control
      if(m.Msg == Win32.WM_LBUTTONDOWN ||
         m.Msg == Win32.WM_LBUTTONDBLCLK ||
         m.Msg == Win32.WM_RBUTTONDOWN ||
         m.Msg == Win32.WM_RBUTTONDBLCLK ||
         m.Msg == Win32.WM_RBUTTONUP) {
           // Do nothing...
      }
      else
        base.WndProc(ref m);
    }

    /// <summary>
    /// Four outcomes. Empty text with a non-empty image list shows every image in list order. Empty
    /// text with no images leaves the current content alone. Text containing "&lt;img" with images
    /// becomes RTF where &lt;imgN&gt; is replaced by image N, so "Done &lt;img0&gt;" with one image
    /// shows the text then the picture. Text with "&lt;img" but no images changes nothing. Any
    /// other text is shown as plain text and then formatted.
    /// </summary>
    private void UpdateTextValue( ) {
      if (string.IsNullOrEmpty(mContentText)) {
        if(mImageList != null && !mImageList.Images.Empty) {
          Image[] lImages = GetImageArrayFromImageList();
          this.Rtf = RtfConverter.ConvertImagesToRTF(lImages);
        }
        return;
      }

      if (mContentText.Contains("<img")) {
        if (mImageList != null && !mImageList.Images.Empty) {
          Image[] lImages = GetImageArrayFromImageList();
          // The control's current Font and ForeColor are passed in, so converted text matches the
          // label's style.
          string lRtf = RtfConverter.ConvertTextImageToRtf(mContentText,lImages,this.Font,this.ForeColor);
          this.Rtf = lRtf;
          return;
        }
      }
      else {
        this.Text = mContentText;
        ChangeRtfFormat();
      }
    }

    /// <summary>
    /// Copies the images in list order, so array index N matches the &lt;imgN&gt; tag.
    /// </summary>
    private Image[] GetImageArrayFromImageList( ) {
      int count = mImageList.Images.Count;
      Image[] lImages = new Image[count];

      for (int i = 0;i < mImageList.Images.Count;i++) {
        lImages[i] = mImageList.Images[i];
      }
      return lImages;
    }

    private void ChangeRtfFormat( ) {
      // Nothing to format while the control holds no RTF.
      if (string.IsNullOrEmpty(this.Rtf))
        return;

      // The whole text is selected so the selection properties restyle all of it. Select(0,0) then
      // collapses the selection to the start so nothing stays highlighted.
      SelectAll();

      SelectionFont = this.Font;
      SelectionBackColor = this.BackColor;
      SelectionColor = this.ForeColor;
      Select(0,0);
      this.Invalidate();
    }

  }
}
