/*
 * Three sealed summary entries that wrap the control passed to SummaryEntry and give typed access
 * to it: plain text, RTF through a RichTextLabel, and text with an image through a
 * TextImageControl.
 */
namespace LANDEFEN.UI.CustomControls.Wizard {

using System.Drawing;
using System.Windows.Forms;

public sealed class SimpleTextEntry : SummaryEntry {

	public SimpleTextEntry(Control control) : base (control) {
	}

	public string Text { get { return Control.Text; } set { Control.Text = value; } }

}

/// <summary>
/// Summary component that supports Rtf
/// </summary>
public sealed class RTFTextEntry : SummaryEntry {

	public RTFTextEntry(Control control) : base (control) { }

	public string RTFText { get { return RTFLabel.Rtf; } set { RTFLabel.Rtf = value; } }

	/// <summary>
	/// The cast runs on each access, so a control of another type fails only when RTFText is used.
	/// </summary>
	private RichTextLabel RTFLabel { get { return (RichTextLabel) Control; } }

}

/// <summary>
/// Summary component that supports a label w/image
/// </summary>
public sealed class TextImageEntry : SummaryEntry {

	public TextImageEntry(Control control) : base (control) { }

	public void SetTextImage(string text, Image image) {
		TextImageControl.SetTextImage(text, image);
	}

	private TextImageControl TextImageControl { get { return (TextImageControl) Control; } }

}

}
