/*
 * Wraps a read-only RichTextLabel in a user control that takes the size of the label's rich-text
 * content. The label's ContentsResized event resizes this host. The four properties pass content
 * text, RTF, images and scroll bars straight to the label.
 */
using System.Drawing;
using System.Windows.Forms;
namespace LANDEFEN.UI.CustomControls {
  internal class BottomlessRichText : UserControl {

    RichTextLabel mRichTextLabel; 

    public BottomlessRichText( ) {
      InitializeComponent();
    }

    private void InitializeComponent( ) {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BottomlessRichText));
      this.mRichTextLabel = new LANDEFEN.UI.CustomControls.RichTextLabel();
      this.SuspendLayout();
      // 
      // mRichTextLabel
      // 
      this.mRichTextLabel.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.mRichTextLabel.ContentText = null;
      this.mRichTextLabel.DetectUrls = false;
      resources.ApplyResources(this.mRichTextLabel,"mRichTextLabel");
      this.mRichTextLabel.ImageList = null;
      this.mRichTextLabel.Name = "mRichTextLabel";
      this.mRichTextLabel.ReadOnly = true;
      this.mRichTextLabel.ContentsResized += new System.Windows.Forms.ContentsResizedEventHandler(this.RichTextLabelContentsResized);
      // 
      // BottomlessRichText
      // 
      resources.ApplyResources(this,"$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.mRichTextLabel);
      this.Name = "BottomlessRichText";
      this.ResumeLayout(false);
    }

    // resize the control to fit the text
    private void RichTextLabelContentsResized(object sender,ContentsResizedEventArgs e) {
      // The new size is the content rectangle plus the label's top and bottom margins. For
      // example, a 200x48 content rectangle with a 3-pixel margin on each side gives a 200x54
      // control.
      Size lSize = e.NewRectangle.Size;
      lSize.Height += mRichTextLabel.Margin.Vertical;
        // Assigning only on a real change avoids a resize and layout pass when the content size is
        // unchanged.
        if (this.Size != lSize) {
          this.Size = lSize;
        }
      }

    #region Properties

    public string ContentText {
      get {
        return mRichTextLabel.ContentText;
      }
      set {
        mRichTextLabel.ContentText = value;
      }
    }

    public string RtfText {
      get {
        return mRichTextLabel.Rtf;
      }
      set {
        mRichTextLabel.Rtf = value;
      }
    }

    public ImageList ImageList {
      get {
        return mRichTextLabel.ImageList;
      }
      set {
        mRichTextLabel.ImageList = value;
      }
    }

    public RichTextBoxScrollBars ScrollBars {
      get {
        return mRichTextLabel.ScrollBars;
      }
      set {
        mRichTextLabel.ScrollBars = value;
      }
    }

    #endregion
  }
}
